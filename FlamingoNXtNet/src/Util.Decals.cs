using System;
using System.Windows.Forms;
using MIROZO.Rhino;

namespace FlamingoNXtNet
{
  public static partial class Util
  {
    /// <summary>
    /// Asks for an image file: in a file dialog, or on the command line when no user is there.
    /// False when cancelled; file_name is the starting file and gets the chosen one.
    /// </summary>
    public static bool GetBitmapOpenFileDialog(IWin32Window owner, ref string file_name, bool bInteractive = true)
    {
      if (!bInteractive)
      {
        MRhinoGetString gs = new MRhinoGetString();
        gs.SetCommandPrompt(UI.Localization.LocalizeString("Image file", 1300));
        if (gs.GetString() != IRhinoGet.result.@string)
          return false;
        file_name = gs.String();
        return true;
      }

      using (OpenFileDialog dlg = new OpenFileDialog())
      {
        dlg.Title = UI.Localization.LocalizeString("Open Image File", 1301);
        dlg.Filter = UI.Localization.LocalizeString("Image files", 1302) + "|*.bmp;*.gif;*.jpg;*.jpeg;*.png;*.tif;*.tiff|"
                   + UI.Localization.LocalizeString("All files", 1303) + "|*.*";
        dlg.FileName = file_name;
        if (dlg.ShowDialog(owner) != DialogResult.OK)
          return false;
        file_name = dlg.FileName;
        return true;
      }
    }
  }
}
