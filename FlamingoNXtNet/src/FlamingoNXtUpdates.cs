/*
 * Fetches the answer from Util.AppSettings.UpdateCheckUrl and compares its first line, read as a
 * version, with this assembly's version. The result goes to the command line. A download error or
 * an unreadable version is printed and ends the check.
 */
using System;
using System.IO;
using System.Net;
using MIROZO.Rhino;
using FlamingoNXtNet.UI;

namespace FlamingoNXtNet
{
  /// <summary>
  /// Checks for a newer release of the plug-in: the update server answers the latest version on
  /// its first line and where to download it on the second.
  /// </summary>
  public static class FlamingoNXtUpdates
  {
    public static void UpdateFlamingoVersion()
    {
      Version installed = typeof(FlamingoNXtUpdates).Assembly.GetName().Version;
      string url = Util.AppSettings.UpdateCheckUrl;
      string[] answer;
      try
      {
        // Splitting on both '\r' and '\n' and dropping empty entries accepts either line ending,
        // so a two-line answer ending in "\r\n" gives a two-element array.
        using (WebClient client = new WebClient())
          answer = client.DownloadString(url).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
      }
      catch (Exception e)
      {
        Util.PrintExceptionMessage(e, string.Format(Localization.LocalizeString("Could not check for updates at {0}", 1150), url));
        return;
      }

      Version latest;
      if (answer.Length == 0 || !Version.TryParse(answer[0].Trim(), out latest))
      {
        RhUtil.RhinoApp().Print(string.Format(Localization.LocalizeString("The update server at {0} gave no version.\n", 1151), url));
        return;
      }

      // Version compares part by part, so 2.10 is newer than 2.9. With no second line, the check's
      // own URL is shown as the download location.
      if (latest > installed)
        RhUtil.RhinoApp().Print(string.Format(Localization.LocalizeString("Version {0} is available (installed: {1}). Download: {2}\n", 1152),
          latest, installed, answer.Length > 1 ? answer[1].Trim() : url));
      else
        RhUtil.RhinoApp().Print(string.Format(Localization.LocalizeString("Version {0} is up to date.\n", 1153), installed));
    }
  }
}
