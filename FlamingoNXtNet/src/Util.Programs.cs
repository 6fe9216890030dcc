using System;
using System.Diagnostics;
using System.IO;
using MIROZO.Rhino;

namespace FlamingoNXtNet
{
  public static partial class Util
  {
    /// <summary>
    /// Starts the image editor on imageFile (may be empty). bNoUI runs it without a window and
    /// waits for it. Returns &lt;0 on error, 0 on cancel, &gt;0 on success.
    /// </summary>
    public static int RunNXtImageEditor(bool bNoUI, string imageFile)
    {
      return RunProgram(AppSettings.ImageEditorPath, string.IsNullOrEmpty(imageFile) ? "" : "\"" + imageFile + "\"", bNoUI);
    }

    /// <summary>
    /// Runs one of the programs that come with the plug-in. Without UI it waits and prints what the
    /// program printed; with UI it only starts it.
    /// </summary>
    private static int RunProgram(string path, string arguments, bool bNoUI)
    {
      if (!File.Exists(path))
      {
        RhUtil.RhinoApp().Print(string.Format(UI.Localization.LocalizeString("Program not found: {0}\n", 1154), path));
        return -1;
      }
      ProcessStartInfo psi = new ProcessStartInfo(path, bNoUI ? "-noui " + arguments : arguments) { UseShellExecute = false, RedirectStandardOutput = bNoUI };
      using (Process p = Process.Start(psi))
      {
        if (!bNoUI)
          return 1;
        RhUtil.RhinoApp().Print(p.StandardOutput.ReadToEnd());
        p.WaitForExit();
        return p.ExitCode == 0 ? 1 : -1;
      }
    }
  }
}
