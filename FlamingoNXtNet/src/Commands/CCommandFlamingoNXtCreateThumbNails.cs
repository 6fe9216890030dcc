/*
 * Walks one folder of .ArMaterial files and renders a preview thumbnail for each material that
 * lacks one, or for every file when forced, saving the thumbnail back into the file.
 * FlamingoRunCommand asks for the folder, the render time and the force choice and stores them in
 * static fields, so the next run offers them as defaults. It then loops over the files.
 * CreateThumbnail drives a lazily created preview control that is shared across the loop. That
 * control and the escape-key hook are disposed after the loop ends or fails.
 */
using System;
using System.IO;
using System.Windows.Forms;

using MIROZO.Rhino;
using MIROZO.OpenNURBS;

namespace FlamingoNXtNet.Commands
{
	#region CCommandFlamingoNXtCreateThumbNails
	public class CCommandFlamingoNXtCreateThumbNails : FlamingoCommand
	{
		#region Public Methods
		public override Guid CommandUUID()
		{
			return new Guid("{1C8C5BF8-5F5C-4df6-AE31-4C7664B54F96}");
		}

		public override string EnglishCommandName()
		{
			return FlamingoNXtNet.UI.LOC.COMMANDNAME("FlamingoNXtCreateThumbNails");
		}
		
		public override IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context)
		{
			FlamingoNXtEscapeKeyDownHook esc_hook = null;
			bool bUserAbort = false;
			try
			{
				using(FolderBrowserDialog fbd = new FolderBrowserDialog())
				{
					fbd.Description = FlamingoNXtNet.UI.Localization.LocalizeString("Select material file folder to process",16);
					fbd.ShowNewFolderButton = false;
					fbd.SelectedPath = m_sFolder;
					// Only OK continues; cancel returns cancel and any other dialog result is
					// treated as failure.
					switch(Util.ShowFolderDialog(context, fbd))
					{
						case DialogResult.Cancel:
							return IRhinoCommand.result.cancel;
						case DialogResult.OK:
							m_sFolder = fbd.SelectedPath;
						break;
						default:
							return IRhinoCommand.result.failure;
					}
				}


				IRhinoCommand.result rc = RhUtil.RhinoGetInteger(FlamingoNXtNet.UI.Localization.LocalizeString("Seconds to render the preview",17), true, 
																								ref m_iRenderTimeInSeconds, 3); 
				if(rc != IRhinoCommand.result.success)
					return rc;
				
				MRhinoGetOption go_new = new MRhinoGetOption();
				go_new.SetCommandPrompt(FlamingoNXtNet.UI.Localization.LocalizeString("Force preview to update?",18));
				go_new.AcceptNothing(true);
				int i_yes = go_new.AddCommandOption(FlamingoNXtNet.UI.Localization.LocalizeCommandOptionName("Yes",26));
				int i_no = go_new.AddCommandOption(FlamingoNXtNet.UI.Localization.LocalizeCommandOptionName("No",27));
				// The default answer follows the last run's choice; pressing Enter without picking
				// an option leaves m_bForceUpdate unchanged.
				if(m_bForceUpdate)
					go_new.SetDefaultString(FlamingoNXtNet.UI.Localization.LocalizeString("Yes",19));
				else
					go_new.SetDefaultString(FlamingoNXtNet.UI.Localization.LocalizeString("No",20));

				go_new.GetOption();
				if(go_new.CommandResult() != IRhinoCommand.result.success)
					return go_new.CommandResult();

				if(go_new.GetResult() == IRhinoGet.result.option && go_new.Option() != null)
				{
					m_bForceUpdate = (go_new.Option().m_option_index == i_yes) ? true : false;
				}

				esc_hook = new FlamingoNXtEscapeKeyDownHook();
				if (esc_hook != null)
					esc_hook.Enable();

				string[] mat_file_list = Directory.GetFiles(m_sFolder, "*.ArMaterial");
				// Each file is budgeted two seconds beyond the render time; with 5 seconds and 10
				// files the estimate passed on is 7 * 10 * 1000 = 70000 milliseconds.
				int seconds_per_item = m_iRenderTimeInSeconds + 2;
				RhUtil.RhinoApp().SetCommandPrompt(String.Format(FlamingoNXtNet.UI.Localization.LocalizeString("{0} Material files to process at {1} seconds each (includes per item overhead), total estimated time {2}",21), 
																                            mat_file_list.Length, seconds_per_item, CFlamingoNXtStringUtils.FomatElapsedTime((UInt32)(1000*seconds_per_item*mat_file_list.Length))));
				// Only the top folder is searched, not its subfolders. Any exception inside the
				// loop ends it and is printed, and the cleanup below still runs.
				for (int i = 0; i < mat_file_list.Length; i++)
				{
					string sFile = mat_file_list[i];
					
					// This zero wait comes before every check of the escape key and the
					// command-cancel state. Either one ends the loop and makes the command return
					// cancel after cleanup.
					RhUtil.RhinoApp().Wait(0);
					
					//Has the user hit the escape key?
					bUserAbort = esc_hook.EscapeKeyPressed || RhUtil.RhinoApp().CommandCanceled();
					if(bUserAbort)
						break;

					Guid mat_id = Guid.Empty;
					CFlamingoNXtArMaterials.CArMaterial mat = new CFlamingoNXtArMaterials.CArMaterial();
					// Files that fail to import are reported with their zero-based index and
					// skipped.
					if (!mat.Import(sFile, false, null, out mat_id))
					{
						RhUtil.RhinoApp().Print(String.Format(FlamingoNXtNet.UI.Localization.LocalizeString("{0}) Unable to load material file:\"{1}\"\n",22), 
																							i, Path.GetFileName(sFile)));

						continue;
					}

					// An existing thumbnail is kept unless the user chose to force an update.
					if(this.MaterialHasThumbnail(ref mat) && !m_bForceUpdate)
					{
						RhUtil.RhinoApp().Print(String.Format( FlamingoNXtNet.UI.Localization.LocalizeString("{0}) Preview bitmap existed for file:\"{1}\"\n",23),
																							i, Path.GetFileName(sFile)));
						continue;
					}
					
					RhUtil.RhinoApp().Print(String.Format(FlamingoNXtNet.UI.Localization.LocalizeString("{0}) Generating preview image for:\"{1}\"\n",24), 
						i, Path.GetFileName(sFile)));
					if(!this.CreateThumbnail(ref mat, sFile))
					{
						RhUtil.RhinoApp().Print(FlamingoNXtNet.UI.Localization.LocalizeString("\t**error** Generating preview thumbnail\n",25));
					}
				} //End for each file in directory.
			}
			catch(Exception ex)
			{
				Util.PrintExceptionMessage(ex);
			}

			try
			{
				if(m_PreviewControl != null)
				{
					m_PreviewControl.Stop();
					m_PreviewControl.Dispose();
					m_PreviewControl = null;
				}

				if (esc_hook != null)
				{
					esc_hook.Dispose();
					esc_hook = null;
				}
				
				
			}
			catch(Exception ex)
			{
				Util.PrintExceptionMessage(ex);
			}

			Util.GarbageCollect(true);

			if(bUserAbort)
				return IRhinoCommand.result.cancel;
			
			return IRhinoCommand.result.success;
		} //RunCommand

		#endregion

		#region Protected Methods
		/// <summary>
		/// A thumbnail is counted as present when the material reports an index above zero.
		/// </summary>
		protected bool MaterialHasThumbnail(ref CFlamingoNXtArMaterials.CArMaterial mat)
		{
			int thumb_index = 0;
			mat.Thumbnail(ref thumb_index);
			return ((thumb_index>0)?true:false);
		}

		/// <summary>
		/// Renders the material in the shared preview control for the chosen time and stores the
		/// resulting bitmap as the material's thumbnail. It writes the material back to sFileName
		/// only when it then has a thumbnail.
		/// </summary>
		protected bool CreateThumbnail(ref CFlamingoNXtArMaterials.CArMaterial mat, string sFileName)
		{
			if (m_PreviewControl == null)
			{
				m_PreviewControl = new FlamingoNXtNet.FlamingoNXtMaterialPreviewControl();
			}
			if (m_PreviewControl == null)
				return false;
				
			// Each preview is rendered at 200 by 200 pixels.
			m_PreviewControl.Size = new System.Drawing.Size(200, 200);
			
			if (!m_PreviewControl.Init(ref mat))
				return false;
			
			m_PreviewControl.Start(); //Starts the rendering in a new thread
			
			// The wait is never shorter than three seconds: a setting of 1 still waits 3000
			// milliseconds, while a setting of 8 waits 8000.
			RhUtil.RhinoApp().Wait((uint)(Math.Max(3, m_iRenderTimeInSeconds) * 1000));
			
			m_PreviewControl.Stop();

			System.Drawing.Bitmap bmp = m_PreviewControl.GetPreviewBitmap();
			if (bmp != null)
			{
				mat.ThumbnailImage = bmp;
				bmp.Dispose();
				bmp = null;
			}

			bool bHasThumbnail = MaterialHasThumbnail(ref mat);
			if(bHasThumbnail)
			{
				mat.Export(sFileName);
			}

			// Every processed file ends with a full collection and a wait for finalizers, so
			// memory from previews and bitmaps is reclaimed file by file.
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();

			// Returns false when no thumbnail was produced, so the caller reports the error.
			return bHasThumbnail;
		}	
		#endregion

		#region Private Members
		/// <summary>
		/// Static, so the folder, render time and force choice carry over from one run of the
		/// command to the next; the folder starts at the user's documents folder.
		/// </summary>
		static string m_sFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
		static int m_iRenderTimeInSeconds = 5;
		static bool m_bForceUpdate = false;

		/// <summary>
		/// Created on first use by CreateThumbnail and reused for every file, then stopped and
		/// disposed at the end of FlamingoRunCommand.
		/// </summary>
		FlamingoNXtMaterialPreviewControl m_PreviewControl = null;
		#endregion
	} //End class CCommandFlamingoNXtCreateThumbNails
	#endregion
} //End namespace FlamingoNXtNet.Commands
