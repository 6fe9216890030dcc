#if USING_V5_SDK


using System;
using System.Collections.Generic;


using MIROZO.OpenNURBS;
using MIROZO.Rhino;


namespace FlamingoNXtNet
{
	public class CommandFlamingoNXtDecalModifyList : MRhinoTestCommand
	{
		public CommandFlamingoNXtDecalModifyList() 
:
base(false, true){}

// required
 public override System.Guid CommandUUID()
			{
				// {A3170B13-9DD2-4679-9BBF-820489171864}
				return new Guid( 0xa3170b13, 0x9dd2, 0x4679, 0x9b, 0xbf, 0x82, 0x4, 0x89, 0x17, 0x18, 0x64 );
			}
// required
 public override string EnglishCommandName()
{
  return "FlamingoNXtDecalModifyList";
}

 public override string LocalCommandName()
	{
		return Rhino.UI.Localize.RMACOMMANDNAME("FlamingoNXtDecalModifyList"); // local language command name
	}

		public enum kEditMode
		{
			kDelete,
			kMoveUp,
			kMoveDown,
			kInvalid
		}
		protected static List<FlamingoNXtEditObject> m_EditObjectList = null;
		protected static FlamingoNXtArDecal m_EditDecal = null;
		protected static kEditMode m_EditMode = kEditMode.kInvalid;

		internal static void SetObjectsToEdit(List<FlamingoNXtEditObject> edit_object_list, FlamingoNXtArDecal decal, kEditMode emode)
		{
			if (edit_object_list == null || decal == null)
			{
				m_EditObjectList = null;
				m_EditDecal = null;
				m_EditMode = kEditMode.kInvalid;
			}
			else
			{
				m_EditObjectList = new List<FlamingoNXtEditObject>(edit_object_list);
				m_EditDecal = decal;
				m_EditMode = emode;
			}
		}
			public override IRhinoCommand.result RunCommand( IRhinoCommandContext context )
			{
				// make a local copy in case of re-entrancy.
				// delete the member copy
				FlamingoNXtArDecal decal = m_EditDecal;
				m_EditDecal = null;
			
				List <FlamingoNXtEditObject> edit_object_list = m_EditObjectList;
				m_EditObjectList = null;
				kEditMode emode = m_EditMode;
				m_EditMode = kEditMode.kInvalid;

				if (decal == null || edit_object_list == null || edit_object_list.Count < 1)
				{
					RhUtil.RhinoApp().Print(Rhino.UI.Localize.MIROZOLocalizeString("Command can only be run from the Flamingo nXt Decals property page\n", 28));
					return IRhinoCommand.result.failure;
				}

				bool bAtLeastOneChanged = false;

				if ( edit_object_list != null )
				{
					if (edit_object_list != null)
					{
						foreach (FlamingoNXtEditObject edit_object in edit_object_list)
						{
							IRhinoObject rh_object = edit_object.RhinoObject(context.m_doc);
							if (rh_object != null)
							{	
								CFlamingoNXtDecalOnUserData decal_data = FlamingoNXtOnUserData<CFlamingoNXtDecalOnUserData>.GetAttributeUserData(rh_object);
								if (decal_data != null)
								{
									int decal_index = decal_data.MachingDecalIndex(decal);
									if (decal_index >= 0)
									{
										bool bProceed = true;
										switch (emode)
										{
											case kEditMode.kDelete:
												if ( emode == kEditMode.kDelete && decal_data.Decals.Count == 1 )
												{
													if (FlamingoNXtOnUserData<CFlamingoNXtDecalOnUserData>.RemoveAttributeUserData( rh_object ))
														bAtLeastOneChanged = true;
													bProceed = false;
												}
												break;
											case kEditMode.kMoveUp:
												if (decal_index < 1)
												{
													bProceed = false;
												}	
												break;
											case kEditMode.kMoveDown:
												if (decal_index >= decal_data.Decals.Count - 1)
												{
													bProceed = false;
												}
												break;
										}
										if (bProceed )
										{
											CFlamingoNXtDecalOnUserData edit_decal_data = decal_data.Duplicate();
											FlamingoNXtArDecal flamingoNXtArDecalCopy = (emode == kEditMode.kDelete) ? null : new FlamingoNXtArDecal(edit_decal_data.Decals[decal_index]);
											if (edit_decal_data != null)
											{
												switch (emode)
												{
													case kEditMode.kMoveUp:
														bProceed = (null != flamingoNXtArDecalCopy);
                                                        if ( bProceed )
														{
															edit_decal_data.Decals.Remove( edit_decal_data.Decals[decal_index] );
															edit_decal_data.Decals.Insert( decal_index - 1, flamingoNXtArDecalCopy );
														}
														break;
													case kEditMode.kMoveDown:
														bProceed =(null != flamingoNXtArDecalCopy);
														if ( bProceed  )
														{
															edit_decal_data.Decals.Remove( edit_decal_data.Decals[decal_index]);
															edit_decal_data.Decals.Insert( decal_index + 1, flamingoNXtArDecalCopy );
														}
														break;
													case kEditMode.kDelete:
														edit_decal_data.Decals.Remove( edit_decal_data.Decals[decal_index]);
														break;
													default:
														bProceed = false;
														break;
												}
												if (bProceed && FlamingoNXtOnUserData<CFlamingoNXtDecalOnUserData>.AttachAttributeUserData( rh_object, edit_decal_data ))
													bAtLeastOneChanged = true;
											}
										}
									}
								}
							}
						}
					}
					edit_object_list.Clear();
					edit_object_list = null;
				}
				if (bAtLeastOneChanged)
				{
					CFlamingoNXtArDoc doc = Util.ActiveDoc();
					if (doc != null)
                        doc.ModifiedFlags.SetMaterialFlags(true);
				}
				return IRhinoCommand.result.success;
			}
	}

}
#endif
