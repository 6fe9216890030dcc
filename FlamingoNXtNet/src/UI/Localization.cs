using System;
using MIROZO.Rhino;

namespace FlamingoNXtNet.UI
{
  /// <summary>
  /// The plug-in's string lookups: each goes through Rhino.UI.Localize with this assembly, so the
  /// host's string tables for the plug-in are used.
  /// </summary>
  public static class Localization
  {
    public static string LocalizeString(string english, int contextId)
    {
      return Rhino.UI.Localize.MIROZOLocalizeStringInAssembly(typeof(Localization).Assembly, english, contextId);
    }

    /// <summary>The same lookup, for a string of the caller's object.</summary>
    public static string LocalizeString(string english, object caller, int contextId)
    {
      return LocalizeString(english, contextId);
    }

    public static string LocalizeCommandName(string englishCommandName, MRhinoCommand command)
    {
      return Rhino.UI.Localize.RMACOMMANDNAME(englishCommandName);
    }

    public static MRhinoCommandOptionName LocalizeCommandOptionName(string english, int contextId)
    {
      return Rhino.UI.Localize.MIROZOLocalizeCON(english, contextId);
    }

    public static MRhinoCommandOptionValue LocalizeCommandOptionValue(string english, int contextId)
    {
      return Rhino.UI.Localize.MIROZOLocalizeCOV(english, contextId);
    }
  }

  /// <summary>
  /// Marks English command names; they are never translated, since scripts call commands by them.
  /// </summary>
  public static class LOC
  {
    public static string COMMANDNAME(string englishCommandName)
    {
      return englishCommandName;
    }
  }
}
