/*
 * Static localization helpers that hold the current language id, which starts at 1033. Lookups go
 * to LocalizeUtils together with the calling assembly, so each caller's own resources are
 * searched. SetCurrentLanguageID raises LanguageIdChange only when the id actually changes.
 * RMASTR, RMACON and RMACOV do no lookup. The context-id variants look up by English text and id.
 * The option-name and option-value builders fall back to the English text when the lookup comes
 * back empty.
 */
using System.Reflection;
using System.Windows.Forms;

namespace Rhino.UI
{
  internal static class Localize
  {
    public delegate void LocalizeLanguageIdHandler(uint language_id);

    private static uint m_current_language_id;

    static Localize()
    {
      m_current_language_id = 1033;
    }

    public static event LocalizeLanguageIdHandler LanguageIdChange;

    /// <summary>
    /// Always returns true. Subscribers run synchronously with the new id, and only when it differs
    /// from the stored one.
    /// </summary>
    public static bool SetCurrentLanguageID(uint language_id)
    {
      if (m_current_language_id != language_id)
      {
        m_current_language_id = language_id;
        if (null != LanguageIdChange)
          LanguageIdChange(m_current_language_id);
      }
      return true;
    }

    public static uint CurrentLanguageID
    {
      get { return m_current_language_id; }
    }

    public static string RMASTR(string english_str)
    {
      return english_str;
    }

    public static string RMASTR(string english_str, object arg0)
    {
      return string.Format(english_str, arg0);
    }

    public static string MIROZOLocalizeString(string english_str, int context_id)
    {
      // The calling assembly is captured here, in the public entry point, and passed down
      // explicitly, so the InAssembly variant searches the caller's resources.
      return MIROZOLocalizeStringInAssembly(Assembly.GetCallingAssembly(), english_str, context_id);
    }

    public static string MIROZOLocalizeStringInAssembly(Assembly a, string english_str, int context_id)
    {
      return LocalizeUtils.LocalizeString(a, m_current_language_id, english_str, context_id);
    }

    public static string MIROZOLocalizeString(string english_str, int context_id, object arg0)
    {
      return MIROZOLocalizeStringInAssembly(Assembly.GetCallingAssembly(), english_str, context_id, arg0);
    }

    public static string MIROZOLocalizeStringInAssembly(Assembly a, string english_str, int context_id, object arg0)
    {
      // Formatting is applied after the lookup, so a translated string must keep the {0}
      // placeholder.
      string localized = LocalizeUtils.LocalizeString(a, m_current_language_id, english_str, context_id);
      return string.Format(localized, arg0);
    }

    public static string RMACOMMANDNAME(string english_command_name)
    {
      return LocalizeUtils.LocalizeString(Assembly.GetCallingAssembly(), m_current_language_id, english_command_name);
    }

    public static MIROZO.Rhino.MRhinoCommandOptionName RMACON(string english_str)
    {
      // No lookup is done; the localized name is passed as null.
      return new MIROZO.Rhino.MRhinoCommandOptionName(english_str, (string)null);
    }

    public static MIROZO.Rhino.MRhinoCommandOptionName MIROZOLocalizeCON(string english_str, int context_id)
    {
      // This call is made from inside this class, so the lookup runs against the assembly that
      // contains Localize.
      string localized = MIROZOLocalizeString(english_str, context_id);
      // A null or empty lookup falls back to the English text, so the option is never built with
      // an empty local name.
      if (string.IsNullOrEmpty(localized))
        localized = english_str;
      return new MIROZO.Rhino.MRhinoCommandOptionName(english_str, localized);
    }

    public static MIROZO.Rhino.MRhinoCommandOptionValue RMACOV(string english_str)
    {
      return new MIROZO.Rhino.MRhinoCommandOptionValue(english_str, (string)null);
    }

    public static MIROZO.Rhino.MRhinoCommandOptionValue MIROZOLocalizeCOV(string english_str, int context_id)
    {
      // Same fallback as for option names: an empty lookup uses the English text as the local
      // value.
      string localized = MIROZOLocalizeString(english_str, context_id);
      if (string.IsNullOrEmpty(localized))
        localized = english_str;
      return new MIROZO.Rhino.MRhinoCommandOptionValue(english_str, localized);
    }

    public static void LocalizeForm(Control form)
    {
      LocalizeFormInAssembly(Assembly.GetCallingAssembly(), form);
    }

    public static void LocalizeFormInAssembly(Assembly a, Control form)
    {
      LocalizeUtils.LocalizeForm(a, m_current_language_id, form);
    }

    public static void LocalizeToolStripItemCollection(Control parent, ToolStripItemCollection collection)
    {
      LocalizeToolStripItemCollectionInAssembly(Assembly.GetCallingAssembly(), parent, collection);
    }

    public static void LocalizeToolStripItemCollectionInAssembly(Assembly a, Control parent, ToolStripItemCollection collection)
    {
      LocalizeUtils.LocalizeToolStripItemCollection(a, m_current_language_id, parent, collection);
    }
  }
}
