/*
 * Exports each named material of the active Flamingo document to its own .ArMaterial file in a
 * folder the user picks. The chosen folder is kept in a static field, so later runs in the same
 * session start there. Per material, the name is turned into a file name, and an existing file
 * triggers a Yes/No/Cancel prompt before export. The result is nothing when there is no material,
 * cancel when the user aborts, and failure without an active document or on an unexpected
 * folder-dialog result.
 */
using System;

using Rhino;
using ArNxtToolkit;
using MIROZO.Rhino;
using MIROZO.OpenNURBS;

namespace FlamingoNXtNet
{
	public class CCommandFlamingoNXtExportAllMaterials : MRhinoCommand
	{
		/// <summary>
		/// This field is static, so all instances share it. It starts at the user's personal
		/// documents folder and changes only after an OK in the folder dialog.
		/// </summary>
		static string m_sFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

	  public override System.Guid CommandUUID()
	  {
        return new System.Guid("{62532AA1-754E-4bed-A90F-7BE20504E27D}");
	  }

	  public override string EnglishCommandName()
	  {
		return "FlamingoNXtExportAllMaterials";
	  }

	  public override string LocalCommandName()
	  {
		// The localized name is also the caption of the overwrite prompt.
		return Rhino.UI.Localize.RMACOMMANDNAME("FlamingoNXtExportAllMaterials");
	  }

	  public override IRhinoCommand.result RunCommand( IRhinoCommandContext context )
	  {
		CFlamingoNXtArDoc pFlamingoDoc = Util.ActiveDoc();
		if(pFlamingoDoc == null)
		  return IRhinoCommand.result.failure;
        
        // With no materials, the command stops before any dialog opens.
        if(pFlamingoDoc.Materials.Count < 1)
		{
          MIROZO.Rhino.RhUtil.RhinoApp().Print(Rhino.UI.Localize.MIROZOLocalizeString("No materials to export\n", 63));
          return IRhinoCommand.result.nothing;
		}

		System.Windows.Forms.FolderBrowserDialog dlgFolder = new System.Windows.Forms.FolderBrowserDialog();
		dlgFolder.Description = Rhino.UI.Localize.MIROZOLocalizeString("Select folder to export materials into", 64);
		dlgFolder.ShowNewFolderButton = true;
		dlgFolder.SelectedPath = m_sFolder;
		switch(dlgFolder.ShowDialog(RhUtil.RhinoApp().MainWnd()))
		{
		  case System.Windows.Forms.DialogResult.Cancel:
			return IRhinoCommand.result.cancel;
		  case System.Windows.Forms.DialogResult.OK:
		  {
			// The folder is stored only after OK, so a cancelled dialog leaves the previous choice
			// in place.
			m_sFolder = dlgFolder.SelectedPath;
	  
			CFlamingoNXtArMaterials.ICArMaterial pMaterial;

			for(int i=0; i<pFlamingoDoc.Materials.Count; i++)
			{
			  pMaterial = pFlamingoDoc.Materials.Material(i);

			  // Null entries and materials with an empty name are skipped without any message.
			  if(pMaterial != null)
			  {
				if(!string.IsNullOrEmpty(pMaterial.Name))
				{
				  // One file per material, named after it, e.g. folder C:\Out and material Glass
				  // give C:\Out\Glass.ArMaterial; two materials with the same name map to the same
				  // file. Characters a file name cannot hold, "\" and "/" among them, become "_", so
				  // the file stays in the chosen folder.
				  string sName = pMaterial.Name.Replace('\\', '_');
				  foreach(char c in System.IO.Path.GetInvalidFileNameChars())
					sName = sName.Replace(c, '_');
				  string sPath = m_sFolder + @"\" + sName + ".ArMaterial";

				  if(System.IO.File.Exists(sPath))
				  {
					System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(
					  RhUtil.RhinoApp().MainWnd(),
					  string.Format(Rhino.UI.Localize.MIROZOLocalizeString("File {0} exist\n\nDo you want to replace it?", 65), sPath),
					  LocalCommandName(),
					  System.Windows.Forms.MessageBoxButtons.YesNoCancel,
					  System.Windows.Forms.MessageBoxIcon.Question);

				   // Yes, or any other result, falls through and overwrites the file. No skips to
				   // the next material. Cancel stops the remaining exports, but files already
				   // written stay on disk.
				   switch(result)
				   {
					 case System.Windows.Forms.DialogResult.No:
					 continue;

					 case System.Windows.Forms.DialogResult.Cancel:
					   return IRhinoCommand.result.cancel;
				   }
				 }

				 RhUtil.RhinoApp().Print(string.Format(Rhino.UI.Localize.MIROZOLocalizeString("Exporting material {0}\n", 66), sPath));

				 pMaterial.Export(sPath);
			   }
			 }
			}
		  }
		  // The command reports success even when every material was skipped.
		  return IRhinoCommand.result.success;
		}

		// This is reached only when the folder dialog returns neither OK nor Cancel.
		return IRhinoCommand.result.failure;
	  }
	}
}
