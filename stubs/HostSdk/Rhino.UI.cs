// Stand-in for the host CAD program's SDK: string localization helpers (namespace Rhino.UI) and
// the help topic lookup (namespace Rhino.UI.Help).
using System;
using System.Reflection;
using System.Windows.Forms;
using MIROZO.Rhino;

namespace Rhino.UI
{
  /// <summary>The stand-in has English only: strings come back unchanged, forms are left as they are.</summary>
  public static class LocalizeUtils
  {
    public static string LocalizeString(Assembly a, uint languageId, string english) { return english; }
    public static string LocalizeString(Assembly a, uint languageId, string english, int contextId) { return english; }
    public static void LocalizeForm(Assembly a, uint languageId, Control form) { }
    public static void LocalizeToolStripItemCollection(Assembly a, uint languageId, Control parent, ToolStripItemCollection items) { }
  }
}

namespace Rhino.UI.Help
{
  /// <summary>
  /// Help topics on a local help server (environment variable HOST_HELP_URL, default
  /// http://127.0.0.1:8765/help/). The stand-in prints the address instead of opening a browser.
  /// </summary>
  public class HelpDictionary
  {
    public static HelpDictionary Dictionary { get; } = new HelpDictionary();

    /// <summary>The last address DoHelp or DoHelpURL asked for.</summary>
    public static string LastHelpUrl { get; set; }

    public string FormatCommandNameHelpID(string englishName) { return "IDH_" + (englishName ?? "").ToUpperInvariant(); }

    public string GetCommandUrl(string commandId)
    {
      string root = Environment.GetEnvironmentVariable("HOST_HELP_URL");
      if (string.IsNullOrEmpty(root)) root = "http://127.0.0.1:8765/help/";
      return root + commandId;
    }

    public void DoHelp(string topicId)
    {
      LastHelpUrl = GetCommandUrl(topicId);
      RhUtil.RhinoApp().Print("Help: " + LastHelpUrl + "\n");
    }

    public void DoHelpURL(IWin32Window parent, string topic) { DoHelp(topic); }
  }
}
