/*
 * Exports every named material of the active Flamingo document to its own .ArMaterial file in a
 * folder the user picks, asking before any existing file is overwritten. The chosen folder is kept
 * in a static field, so the next run in the same session starts there.
 */
using System;
using MIROZO.Rhino;
using System.Windows.Forms;

namespace FlamingoNXtNet.Commands
{
  public class CCommandFlamingoNXtExportAllMaterials : FlamingoCommand
  {
    public override Guid CommandUUID()
    {
      return new Guid("{62532AA1-754E-4bed-A90F-7BE20504E27D}");
    }

    public override string EnglishCommandName()
    {
      return UI.LOC.COMMANDNAME("FlamingoNXtExportAllMaterials");
    }

    public override IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context)
    {
      CFlamingoNXtArDoc doc = FlamingoNXtNet.Util.ActiveDoc();
      if ( doc == null )
        return IRhinoCommand.result.failure;

      // An empty material list returns nothing before any dialog is shown.
      if (doc.Materials.Count == 0)
      {
        MIROZO.Rhino.RhUtil.RhinoApp().Print(UI.Localization.LocalizeString("No materials to export\n", 63));
        return IRhinoCommand.result.nothing;
      }

      string folder, path;
      int i;
      using (FolderBrowserDialog dialog = new FolderBrowserDialog())
      {
        dialog.Description = UI.Localization.LocalizeString("Select folder to export materials into", 64);
        dialog.ShowNewFolderButton = true;
        dialog.SelectedPath = m_sFolder; 
        // Any dialog result other than OK or Cancel is treated as failure.
        switch (FlamingoNXtNet.Util.ShowFolderDialog(context, dialog))
        {
          case DialogResult.Cancel:
            return IRhinoCommand.result.cancel;
          case DialogResult.OK:
            folder = m_sFolder = dialog.SelectedPath;
            break;
          default:
            return IRhinoCommand.result.failure;
        }
      }

      for (i = 0; i < doc.Materials.Count; i++)
      {
        CFlamingoNXtArMaterials.ICArMaterial mat = doc.Materials.Material(i);
        // Unnamed entries are skipped because the name becomes the file name.
        if ( mat == null || string.IsNullOrEmpty(mat.Name))
          continue;

        // Characters a file name cannot hold, "\" and "/" among them, become "_", so the file
        // stays in the chosen folder.
        string name = mat.Name.Replace('\\', '_');
        foreach (char c in System.IO.Path.GetInvalidFileNameChars())
          name = name.Replace(c, '_');
        // For example, a material named a:b is written as a_b.ArMaterial in the folder; when two
        // names map to the same file, the second one meets the overwrite prompt.
        path = folder + @"\" + name + @".ArMaterial";
        if (System.IO.File.Exists(path))
        {
          // Yes matches no case and falls through to the export, No skips this material, and
          // Cancel stops the whole run, leaving files already written in place.
          switch (FlamingoNXtNet.Util.ShowMessageBox(context, MIROZO.Rhino.RhUtil.RhinoApp().MainWnd(), 
                  String.Format(UI.Localization.LocalizeString("File {0} exist\n\nDo you want to replace it?", 65), path), LocalCommandName(),
                  MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
          {
            case DialogResult.No:
              continue;
            case DialogResult.Cancel:
              return IRhinoCommand.result.cancel;
          }
        }

        MIROZO.Rhino.RhUtil.RhinoApp().Print(String.Format(UI.Localization.LocalizeString("Exporting material {0}\n", 66), path));
        mat.Export(path);
      }

      return IRhinoCommand.result.success;
    }

    /// <summary>
    /// Starts at the user's documents folder and changes only when the dialog returns OK.
    /// </summary>
    private static string m_sFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
  }
}
