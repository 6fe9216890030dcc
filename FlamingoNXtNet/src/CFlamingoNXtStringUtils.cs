using System;
using System.IO;

namespace FlamingoNXtNet
{
  public static class CFlamingoNXtStringUtils
  {
    /// <summary>Milliseconds as hours:minutes:seconds, e.g. 70000 gives "00:01:10".</summary>
    public static string FomatElapsedTime(UInt32 uMilliseconds)
    {
      TimeSpan t = TimeSpan.FromMilliseconds(uMilliseconds);
      return string.Format("{0:00}:{1:00}:{2:00}", (int)t.TotalHours, t.Minutes, t.Seconds);
    }
  }

  public static class CFlamingoNxtNetDirectoryManager
  {
    /// <summary>The sub folder of the plug-in's folder in the machine's common application data.</summary>
    public static string BuildDefaultCommonAppPath(string sSubFolder)
    {
      string root = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
      return Path.Combine(root, typeof(CFlamingoNxtNetDirectoryManager).Assembly.GetName().Name, sSubFolder);
    }
  }
}
