using System;
using System.Collections.Generic;
using System.IO;
using ArNxtToolkit;
using MIROZO.OpenNURBS;
using MIROZO.Rhino;

namespace FlamingoNXtNet
{
  public static partial class Util
  {
    public static ArNxt3fPoint ArNxt3fPointFromOn3dPoint(IOn3dPoint p)
    {
      return new ArNxt3fPoint((float)p.x, (float)p.y, (float)p.z);
    }

    public static ArNxt3fVector ArNxt3fVectorFromOn3dVector(IOn3dVector v)
    {
      return new ArNxt3fVector((float)v.x, (float)v.y, (float)v.z);
    }

    /// <summary>
    /// Library folders in search order: the version 2 library and search folders, the nXt library
    /// folder, the document's folder, the current folder.
    /// </summary>
    public static List<string> LibrarySearchFolders(MRhinoDoc doc)
    {
      List<string> dirs = new List<string>();
      CFlamingoNXtAppSettings s = AppSettings;
      if (null != s.V2Paths && !string.IsNullOrEmpty(s.V2Paths.LibrariesFolder))
        dirs.Add(s.V2Paths.LibrariesFolder);
      if (null != s.V2Paths && null != s.V2Paths.SearchLibFolders)
        dirs.AddRange(s.V2Paths.SearchLibFolders);
      if (null != s.nXtPaths && !string.IsNullOrEmpty(s.nXtPaths.LibrariesFolder))
        dirs.Add(s.nXtPaths.LibrariesFolder);
      string sPath = null == doc ? null : doc.GetPathName();
      if (!string.IsNullOrEmpty(sPath))
        dirs.Add(Path.GetDirectoryName(sPath));
      dirs.Add(Directory.GetCurrentDirectory());
      return dirs;
    }

    /// <summary>
    /// The file itself when it exists, else the first file of that name in the library search
    /// folders or the material library (and their sub folders); null when none is found.
    /// </summary>
    public static string FindFile(string sFileName)
    {
      if (string.IsNullOrEmpty(sFileName))
        return null;
      if (File.Exists(sFileName))
        return Path.GetFullPath(sFileName);
      string name = Path.GetFileName(sFileName);
      List<string> dirs = LibrarySearchFolders(RhUtil.RhinoApp().ActiveDoc());
      dirs.Add(CFlamingoNxtNetDirectoryManager.BuildDefaultCommonAppPath("Materials"));
      foreach (string dir in dirs)
      {
        if (!Directory.Exists(dir))
          continue;
        string[] found = Directory.GetFiles(dir, name, SearchOption.AllDirectories);
        if (found.Length > 0)
          return found[0];
      }
      return null;
    }
  }

  /// <summary>Where one version of the plug-in keeps its libraries (edited on the options page).</summary>
  [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
  public class CFlamingoNXtPathSettings
  {
    public string LibrariesFolder { get; set; }
    [System.ComponentModel.Editor("System.Windows.Forms.Design.StringCollectionEditor, System.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
    public List<string> SearchLibFolders { get; set; } = new List<string>();
  }
}
