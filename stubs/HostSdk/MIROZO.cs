// Stand-in for the host CAD program's SDK: namespace MIROZO (the exception the toolkit wrappers
// throw on writes through read-only wrappers, and the string lookup the controls library uses).
using System;

namespace MIROZO
{
  /// <summary>Thrown when a setter is called through a read-only (const) wrapper.</summary>
  public class ConstException : Exception
  {
    public ConstException(string className, string methodName)
      : base(className + "." + methodName + " called on a read-only object")
    {
      ClassName = className;
      MethodName = methodName;
    }

    public string ClassName { get; }
    public string MethodName { get; }
  }

  /// <summary>The host's string table lookup: the stand-in has English only.</summary>
  public static class Localize
  {
    public static string MIROZOLocalizeString(string english, int contextId)
    {
      return english;
    }
  }
}
