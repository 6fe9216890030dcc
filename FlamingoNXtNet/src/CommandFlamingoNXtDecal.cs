#if USING_V5_SDK

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

using System.Windows.Forms;
using System.IO;

using MIROZO.OpenNURBS;
using MIROZO.Rhino;

namespace FlamingoNXtNet
{

	public class CommandFlamingoNXtDecal : MRhinoCommand
	{
		public CommandFlamingoNXtDecal() : base (false, true ){}

		// Rhino Command Overrides

		// required
		public override System.Guid CommandUUID()
		{
			// {915B0D8A-26C5-4c0f-9DCD-3C48BC964507}
            return new Guid(0x915b0d8a, 0x26c5, 0x4c0f, 0x9d, 0xcd, 0x3c, 0x48, 0xbc, 0x96, 0x45, 0x7);
		}
		// required
		public override string EnglishCommandName()
		{
		  return "FlamingoNXtDecal";
		}

		public override string LocalCommandName()
			{
				return Rhino.UI.Localize.RMACOMMANDNAME("FlamingoNXtDecal"); // local language command name
			}

		internal class GetDecalObject : MRhinoGetObject
		{
			public GetDecalObject() {}

			public override bool CustomGeometryFilter(IRhinoObject rh_object, IOnGeometry geometry, OnCOMPONENT_INDEX component_index)
			{
				if ( base.CustomGeometryFilter( rh_object, geometry, component_index ) )
				{
					if ( rh_object.IsMeshable( IOn.mesh_type.render_mesh ) )
					{
						return true;
					}
					RhUtil.RhinoApp().Print(Rhino.UI.Localize.MIROZOLocalizeString("Object is not render meshable\n", 29));
				}
				return false;
			}
		}

		protected static List<FlamingoNXtEditObject> m_EditObjectList = null;
        internal static void SetObjectsToEdit(List<FlamingoNXtEditObject> edit_object_list, FlamingoNXtArDecal decal, bool bEditProperties, bool bEditPlacement )
		{
			if ( edit_object_list == null )
			{
				m_EditObjectList = null;
                m_EditDecal = null;
                m_bEditProperties = true;
                m_bEditPlacement = true;
            }
			else
			{
				m_EditObjectList = new List<FlamingoNXtEditObject>(edit_object_list);
                m_EditDecal = decal;
                m_bEditProperties = bEditProperties;
                m_bEditPlacement = bEditPlacement;
            }
		}

		protected static bool m_bEditProperties = true;
		protected static bool m_bEditPlacement = true;
		protected static FlamingoNXtArDecal m_EditDecal = null;
				 public override IRhinoCommand.result RunCommand( IRhinoCommandContext context )
		{
			// make a local copy in case of re-entrancy.
			// delete the member copy
			bool bEditProperties = m_bEditProperties;
			bool bEditPlacement =  m_bEditPlacement;
			FlamingoNXtArDecal decal = m_EditDecal;
			m_bEditProperties = true;
			m_bEditPlacement =  true;
			m_EditDecal = null; // could have/not have been passed on command line...
			
			CFlamingoNXtDecalOnUserData cur_decal_data = null;

            List<IRhinoObject> attachItems = new List<IRhinoObject>();

			if ( m_EditObjectList != null )
			{

                foreach (FlamingoNXtEditObject edit_object in m_EditObjectList)
                {
                    IRhinoObject rh_object = edit_object.RhinoObject(context.m_doc);
                    if (rh_object != null)
                    {
                        attachItems.Add(rh_object);
                        if ((decal != null) && (cur_decal_data == null))
                        {
                            cur_decal_data = FlamingoNXtOnUserData<CFlamingoNXtDecalOnUserData>.GetAttributeUserData(rh_object); 	// settings come from first decal on first object
                        }
                    }
                }
				m_EditObjectList.Clear();
				m_EditObjectList = null;
			}
			else
			{
                GetDecalObject dm_object = new GetDecalObject();
				dm_object.SetCommandPrompt(Rhino.UI.Localize.MIROZOLocalizeString("Select object to attach decal to", 30));
				dm_object.GetObjects( 1, 0 );
				if ( dm_object.CommandResult() != IRhinoCommand.result.success )
				{
					return dm_object.CommandResult();
				}
				for ( int i = 0; i < dm_object.ObjectCount(); i++ )
				{
					MRhinoObjRef rhinoObjRef = dm_object.Object(i);
					if ( null != rhinoObjRef )
					{
						IRhinoObject rh_object = rhinoObjRef.Object();
						if ( rh_object != null )
						{
                            attachItems.Add(rh_object); 
                            if (cur_decal_data == null)
							{
								cur_decal_data = FlamingoNXtOnUserData<CFlamingoNXtDecalOnUserData>.GetAttributeUserData(rh_object); 	// settings come from first decal on first object
							}
						}
					}				
				}
			}
			if ( attachItems.Count < 1 )
			{
				return IRhinoCommand.result.failure;
			}

			// if there are no settings yet, get some defaults
			// load ahead of time to fix file link...
			bool bLoadBitmapBeforeDialog = true;
			bool bBrandNewEntry = true;

			FlamingoNXtArDecal current_decal = new FlamingoNXtArDecal();
			FlamingoNXtArDecal replace_decal = new FlamingoNXtArDecal();
            if ((current_decal == null) || (replace_decal == null))
			{
				return IRhinoCommand.result.failure;
			}
			if ( decal != null )
			{
				current_decal.CopyFrom( decal );
				bLoadBitmapBeforeDialog = String.IsNullOrEmpty( current_decal.Name );
				bBrandNewEntry = false;
			}
			else if ( cur_decal_data != null && cur_decal_data.Decals.Count > 0 && cur_decal_data.Decals[0] != null )
			{
                current_decal.FlamingoCopyFrom(cur_decal_data.Decals[0]);
				bBrandNewEntry = false;
				bLoadBitmapBeforeDialog = String.IsNullOrEmpty( current_decal.Name );
			}
            replace_decal.CopyFrom(current_decal);

			if ( bLoadBitmapBeforeDialog )
			{
					string bitmap_file_name = "";
					// uses MIROZO.Rhino.MDecalTexturePageForm.OnTextureResetClick as a guideline
					if ( !Util.GetBitmapFileDialog( null, ref bitmap_file_name ) )
					{
						return IRhinoCommand.result.cancel;
					}

					if ( !current_decal.Init(bitmap_file_name)  )
					{
						RhUtil.RhinoApp().Print( String.Format(Rhino.UI.Localize.MIROZOLocalizeString("Error loading decal file: \"{0}\"\n",31), bitmap_file_name) );
						return IRhinoCommand.result.failure;
					}

					// convert 16 bit textures  -- replicated from core RDK
					Bitmap bm = null;
					try
					{
						bm = Image.FromFile(bitmap_file_name) as Bitmap;
						if ( bm != null )
						{
							int pixelFormatSize = Image.GetPixelFormatSize( bm.PixelFormat );
							if( pixelFormatSize < 24 )
							{
								Bitmap new_bitmap = new Bitmap( bm.Width, bm.Height, PixelFormat.Format24bppRgb );
								if ( new_bitmap != null )
								{
									Graphics graphics = Graphics.FromImage(new_bitmap);
									if (graphics != null)
									{
										Rectangle rectangle = new Rectangle( 0, 0, bm.Width, bm.Height);

										graphics.DrawImage(bm, rectangle, rectangle, GraphicsUnit.Pixel);
										graphics.Dispose();
										graphics = null;

										string converted_file_name_root = Rhino.UI.Localize.MIROZOLocalizeString("_ConvertedByFlamingo",1275);

										// A GIF holds at most 256 colours, so the copy of a GIF is written as a
										// PNG; other images keep their format.
										bool gif = ImageFormat.Gif.Equals( bm.RawFormat );
										ImageFormat converted_format = gif ? ImageFormat.Png : bm.RawFormat;
										string converted_extension = gif ? ".png" : Path.GetExtension( bitmap_file_name );

										string converted_file_name = Path.GetDirectoryName(bitmap_file_name) + Path.DirectorySeparatorChar
											+ Path.GetFileNameWithoutExtension( bitmap_file_name )
											+ converted_file_name_root + converted_extension;

										if ( File.Exists( converted_file_name ) )
										{
											bitmap_file_name = converted_file_name;
										}
										else
										{
											try
											{
												new_bitmap.Save( converted_file_name, converted_format );
												bitmap_file_name = converted_file_name;
											}
											catch
											{
												try
												{
													string local = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
														+ Path.DirectorySeparatorChar + "TelteRa";
													if ( !Directory.Exists( local ) )
													{
														Directory.CreateDirectory( local );
													}
													local = local + Path.DirectorySeparatorChar + "Flamingo nXt";
													if ( !Directory.Exists( local ) )
													{
														Directory.CreateDirectory( local );
													}
													local = local + Path.DirectorySeparatorChar + "Bitmaps";
													if ( !Directory.Exists( local ) )
													{
														Directory.CreateDirectory( local );
													}
													converted_file_name = local + Path.DirectorySeparatorChar 
														+ Path.GetFileNameWithoutExtension( bitmap_file_name )
														+ converted_file_name_root + converted_extension;

													new_bitmap.Save( converted_file_name, converted_format );
													bitmap_file_name = converted_file_name;
												}
												catch
												{
												}
											}
										}
									}
									new_bitmap.Dispose();					
									new_bitmap = null;
								}
							}
						}
					}
					catch 
					{}


					if ( bm != null )
					{
						bm.Dispose();
						bm = null;
					}
					if ( string.Compare( current_decal.Name, bitmap_file_name, true ) != 0 && !current_decal.Init( bitmap_file_name ) )
					{
						RhUtil.RhinoApp().Print( String.Format(Rhino.UI.Localize.MIROZOLocalizeString("Error loading decal file: \"{0}\"\n",1276), bitmap_file_name) );
						return IRhinoCommand.result.failure;
					}
				}

			if ( bEditProperties )
			{
				MArDecal mArDecal = current_decal;
				FlamingoNXtDecalForm dlg = new FlamingoNXtDecalForm(ref mArDecal);
				dlg.OkayButtonAsPlaceButton = bBrandNewEntry;
				DialogResult res = dlg.ShowDialog( RhUtil.RhinoApp().MainWnd() );
				if ( res != DialogResult.OK )
				{
					return IRhinoCommand.result.cancel;
				}
				current_decal.CopyFrom( dlg.Decal );
			}

			IRhinoCommand.result iResult = IRhinoCommand.result.failure;

			// place
			if ( bBrandNewEntry )
			{
				switch ( current_decal.Projection )
				{
					case (int)FlamingoNXtArDecal.Projection.EPTCYLINDRICALMAPPING:
						iResult = PlaceSphereOrCylindrical(ref current_decal, false );
						break;
					case (int)FlamingoNXtArDecal.Projection.EPTSPHERICALMAPPING:
						RhUtil.RhinoApp().Print( Rhino.UI.Localize.MIROZOLocalizeString("Spherical mapping is not supported yet\n",32) );
						MessageBox.Show(RhUtil.RhinoApp().MainWnd(), Rhino.UI.Localize.MIROZOLocalizeString("Spherical mapping is not supported yet\n",33), Rhino.UI.Localize.MIROZOLocalizeString("Place Spherical Decal",34),
							MessageBoxButtons.OK, MessageBoxIcon.Information);
						return IRhinoCommand.result.cancel;
					case (int)FlamingoNXtArDecal.Projection.EPTPLANARMAPPING:
						iResult = PlacePlanar(ref current_decal);
						break;
					case (int)FlamingoNXtArDecal.Projection.EPTNONE:
						iResult = IRhinoCommand.result.success;
						break;
					default:
						RhUtil.RhinoApp().Print("Invalid mapping type\n");
						return IRhinoCommand.result.failure;
				}
				if (iResult != IRhinoCommand.result.success)
				{
					return iResult;
				}
			}

			// edit
			if ( bBrandNewEntry || bEditPlacement )
			{
				// here we should modify the position
				switch ( current_decal.Projection )
				{
					case (int)FlamingoNXtArDecal.Projection.EPTCYLINDRICALMAPPING:
						iResult = EditCylinder(ref current_decal);
						break;
					case (int)FlamingoNXtArDecal.Projection.EPTSPHERICALMAPPING:
						RhUtil.RhinoApp().Print( Rhino.UI.Localize.MIROZOLocalizeString("Spherical mapping is not supported yet\n",35) );
						MessageBox.Show(RhUtil.RhinoApp().MainWnd(), Rhino.UI.Localize.MIROZOLocalizeString("Spherical mapping is not supported yet\n",36), Rhino.UI.Localize.MIROZOLocalizeString("Place Spherical Decal",37),
							MessageBoxButtons.OK, MessageBoxIcon.Information);
						return IRhinoCommand.result.cancel;
					case (int)FlamingoNXtArDecal.Projection.EPTPLANARMAPPING:
						iResult = EditPlanar(ref current_decal);
						break;
					case (int)FlamingoNXtArDecal.Projection.EPTNONE:
						iResult = IRhinoCommand.result.success;
						break;
					default:
						RhUtil.RhinoApp().Print("Invalid mapping type\n");
						return IRhinoCommand.result.failure;
				}
				if (iResult != IRhinoCommand.result.success)
				{
					return iResult;
				}

			}
			CFlamingoNXtDecalOnUserData decal_data = new CFlamingoNXtDecalOnUserData();
			if ( decal_data == null )
			{
				return IRhinoCommand.result.failure;
			}
			decal_data.Decals.Add(current_decal);

			// now add this to existing decals - but replace a matching decal
			bool bAtLeastOneChanged = false;

			foreach ( IRhinoObject rh_object in attachItems )
			{
				if ( rh_object != null )
				{
					cur_decal_data = FlamingoNXtOnUserData<CFlamingoNXtDecalOnUserData>.GetAttributeUserData(rh_object);
					if ( cur_decal_data == null )
					{
						cur_decal_data = decal_data.Duplicate();
					}
					else
					{
						cur_decal_data = cur_decal_data.Duplicate();
						if (cur_decal_data != null)
						{
							FlamingoNXtArDecal replaced_decal = cur_decal_data.FindMachingDecal(replace_decal);
							if (replaced_decal == null)
							{
								cur_decal_data.Decals.Add(new FlamingoNXtArDecal(current_decal));
							}
							else
							{
								replaced_decal.CopyFrom(current_decal);
							}
						}
					}
					if ( cur_decal_data!= null && FlamingoNXtOnUserData<CFlamingoNXtDecalOnUserData>.AttachAttributeUserData(rh_object, cur_decal_data) )
					{
						bAtLeastOneChanged = true;
					}
				}
			}
			if ( bAtLeastOneChanged )
			{
                CFlamingoNXtArDoc doc = Util.ActiveDoc();
                if (doc != null)
                    doc.ModifiedFlags.SetMaterialFlags(true);

				return IRhinoCommand.result.success;
			}
			else
			{
				RhUtil.RhinoApp().Print(Rhino.UI.Localize.MIROZOLocalizeString("Unable to attach decal user data to object\n", 38));
			}

			return IRhinoCommand.result.failure;
		}

		//----------------------------------------------------------------
		//
		// Place functions
		//
		//------------------------------------------------------------------
		private IRhinoCommand.result PlaceSphereOrCylindrical(ref FlamingoNXtArDecal decal, bool bDrawSphere )
		{
			MRhinoGetPoint getCenter = new MRhinoGetPoint();
			getCenter.SetCommandPrompt( Rhino.UI.Localize.MIROZOLocalizeString("Location",39));
			getCenter.GetPoint();

			if ( getCenter.CommandResult() != IRhinoCommand.result.success )
			{
				return getCenter.CommandResult();
			}
			On3dPoint point = new On3dPoint( getCenter.Point() );

			CPlaceCylinderDecalRadiusGetPoint getRadius = new CPlaceCylinderDecalRadiusGetPoint();

			IRhinoCommand.result rc = getRadius.GetRadius( point, OnUtil.On_xaxis, OnUtil.On_yaxis, OnUtil.On_zaxis, ref decal);
			if ( rc != IRhinoCommand.result.success )
			{
				return rc;
			}

			if ( bDrawSphere )
			{
				decal.SetSpherical( point, getRadius.vStart, getRadius.vEnd, getRadius.vStart.Length(), getRadius.vUp );
			}
			else
			{
				decal.SetCylinder( point, getRadius.vStart, getRadius.vEnd, getRadius.vStart.Length(), getRadius.vUp );
			}
			return IRhinoCommand.result.success;
		}

		private IRhinoCommand.result PlacePlanar(ref FlamingoNXtArDecal decal)
		{
			MRhinoGetPoint getStart = new MRhinoGetPoint();
			getStart.SetCommandPrompt( Rhino.UI.Localize.MIROZOLocalizeString("Location",40));
			getStart.GetPoint();

			if ( getStart.CommandResult() != IRhinoCommand.result.success )
			{
				return getStart.CommandResult();
			}

			MRhinoGetPoint getWidth = new MRhinoGetPoint();
			getWidth.SetCommandPrompt( Rhino.UI.Localize.MIROZOLocalizeString("Width",41));
			getWidth.SetBasePoint( getStart.Point() );
			getWidth.DrawLineFromPoint( getStart.Point(), true );
			getWidth.GetPoint();

			if ( getWidth.CommandResult() != IRhinoCommand.result.success )
			{
				return getWidth.CommandResult();
			}
			On3dPoint origin = new On3dPoint( getStart.Point() );
			On3dVector width = new On3dVector( getWidth.Point() - origin );
			if ( !width.IsValid() || width.Length() <=  OnUtil.On_SQRT_EPSILON )
			{
				RhUtil.RhinoApp().Print(Rhino.UI.Localize.MIROZOLocalizeString("Invalid width point\n",42));
				return IRhinoCommand.result.failure;
			}

			double c_w = width.Length();
			double c_h = c_w * ( decal.Height/(float)decal.Width );

			FlamingoNXtGetPlanarDecalHeight getHeight = new FlamingoNXtGetPlanarDecalHeight();
			getHeight.GetHeight( origin, width, c_h, decal.MapName );
			if ( getHeight.CommandResult() != IRhinoCommand.result.success )
			{
				return getHeight.CommandResult();
			}
			On3dVector height = new On3dVector( getHeight.Height );

			if ( null == height || height.IsValid() == false )
			{
				RhUtil.RhinoApp().Print(Rhino.UI.Localize.MIROZOLocalizeString("Error computing height\n",43));
				return IRhinoCommand.result.failure;
			}
			decal.SetPlanarFrame( origin, width, height );
			return IRhinoCommand.result.success;
		}

		private IRhinoCommand.result EditPlanar(ref FlamingoNXtArDecal src_decal)
		{
			FlamingoNXtEditPlanarDecalFrame dm_edit = new FlamingoNXtEditPlanarDecalFrame();
			return dm_edit.Edit( ref src_decal );
		}
		private IRhinoCommand.result EditCylinder(ref FlamingoNXtArDecal src_decal)
		{
			FlamingoNXtEditCylinderDecalFrame dm_edit = new FlamingoNXtEditCylinderDecalFrame( );
			return dm_edit.Edit(ref src_decal);
		}
	}

} // end namespace
#endif
