/*
 * Pass-through localization helpers: every string function returns its English input unchanged,
 * LocalizeForm does nothing and SetCurrentLanguageID always reports success.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace MIROZO
{
  public class Localization
  {
    public static void LocalizeForm(Control form)
    {
    }

    // These localization functions are for command and form names - DO NOT REMOVE

    public static string RMACOMMANDNAME(string english_command_name)
    {
      return english_command_name;
    }

    public static string RMACON(string english_str)
    {
      return english_str;
    }

    public static string RMACOV(string english_str)
    {
      return english_str;
    }

    /// <summary>
    /// context_id is not used; the input string is returned as is.
    /// </summary>
    public static string MIROZOLocalizeString(string english_str, int context_id)
    {
      return english_str;
    }

    public static string RMASTR(string english_str)
    {
      return english_str;
    }

    public static bool SetCurrentLanguageID(uint language_id)
    {
      return true;
    }
  }
}
