using System;
using System.Windows.Forms;
using MIROZO.Rhino;

namespace FlamingoNXtNet
{
  /// <summary>
  /// The plug-in's application object: its settings, the licence manager and the render plug-in
  /// switch. One object lives for the session; Util.FlamingoNXt() returns it as well.
  /// </summary>
  public class CFlamingoNXtNetApp
  {
    private static CFlamingoNXtNetApp m_app;

    public static CFlamingoNXtNetApp App
    {
      get
      {
        if (null == m_app)
          m_app = new CFlamingoNXtNetApp();
        return m_app;
      }
    }

    public static FlamingoNXtNetPlugIn PlugIn { get; internal set; }

    /// <summary>The control panel's dock bar, once the plug-in has created it.</summary>
    public static object DockBar { get; internal set; }

    private readonly CFlamingoNXtAppSettings m_settings = new CFlamingoNXtAppSettings();
    private readonly CFlamingoNXtLicenseManager m_license = new CFlamingoNXtLicenseManager();

    public CFlamingoNXtAppSettings AppSettings { get { return m_settings; } }

    public CFlamingoNXtLicenseManager LicenseManager { get { return m_license; } }

    /// <summary>The render engine's toolkit: settings and helpers such as the sun's position.</summary>
    public ArNxtToolkit.MArToolkit Toolkit { get; } = new ArNxtToolkit.MArToolkit();

    /// <summary>Set while a render runs without user interface (farm and batch renders).</summary>
    public bool InBatchMode { get; set; }

    public bool IsCurrentRenderPlugIn()
    {
      return null != PlugIn && RhUtil.RhinoApp().CurrentRenderPlugIn == PlugIn;
    }

    /// <summary>
    /// Makes this plug-in the host's current renderer; fails only when the plug-in is not loaded.
    /// </summary>
    public bool MakeFlamingoTheCurrentRenderPlugIn()
    {
      if (null == PlugIn)
        return false;
      RhUtil.RhinoApp().CurrentRenderPlugIn = PlugIn;
      return true;
    }

    /// <summary>Prints the plug-in assembly's name and version and shows them in the About box (not in batch mode).</summary>
    public void About()
    {
      System.Reflection.AssemblyName name = typeof(CFlamingoNXtNetApp).Assembly.GetName();
      string text = string.Format("{0} {1}", name.Name, name.Version);
      RhUtil.RhinoApp().Print(text + "\n");
      if (!InBatchMode)
        MessageBox.Show(RhUtil.RhinoApp().MainWnd(), text, "About");
    }
  }

  /// <summary>
  /// The plug-in's options, shown on its page of the host's options dialog.
  /// </summary>
  public class CFlamingoNXtAppSettings
  {
    public bool DrawLightsOnTaggedLightObject { get; set; } = true;

    /// <summary>
    /// An instance definition referenced at least this often is added to the scene once and
    /// instanced, instead of once per reference.
    /// </summary>
    public int MinInstanceReferenceCount { get; set; } = 2;

    /// <summary>Milliseconds between refreshes of the render window while rendering.</summary>
    public int RenderDisplayRefreshRate { get; set; } = 500;

    /// <summary>Where the update check asks for the latest version.</summary>
    public string UpdateCheckUrl { get; set; } = "http://127.0.0.1:8766/latest-version";

    /// <summary>The online material library: its list is at "materials", uploads go to "upload".</summary>
    public string MaterialLibraryUrl { get; set; } = "http://127.0.0.1:8767/";

    /// <summary>The image editor program; by default the one beside the plug-in.</summary>
    public string ImageEditorPath { get; set; } = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(CFlamingoNXtAppSettings).Assembly.Location), "ImageEditor.exe");

    /// <summary>The farm monitor program; by default the one beside the plug-in.</summary>
    public string FarmMonitorPath { get; set; } = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(CFlamingoNXtAppSettings).Assembly.Location), "FarmMonitor.exe");

    /// <summary>Library folders of version 2 (legacy plants) and of this version (by default the plug-in's Libraries folder).</summary>
    public CFlamingoNXtPathSettings V2Paths { get; set; } = new CFlamingoNXtPathSettings();
    public CFlamingoNXtPathSettings nXtPaths { get; set; } = new CFlamingoNXtPathSettings { LibrariesFolder = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(CFlamingoNXtAppSettings).Assembly.Location), "Libraries") };
  }
}
