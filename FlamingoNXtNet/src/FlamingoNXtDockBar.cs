using System;
using System.Windows.Forms;
using MIROZO.UI;

namespace FlamingoNXtNet
{
  /// <summary>
  /// The plug-in's control panel: a dock bar holding the lighting, materials and lights pages as
  /// tabs. The plug-in creates it once at load and registers it with the dock bar manager.
  /// </summary>
  public class FlamingoNXtDockBar : MRhinoUiDockBar
  {
    public static Guid ID()
    {
      return new Guid("{5B0C3E0A-7F4D-4C2B-9E61-2D8A4F1C7B93}");
    }

    public FlamingoNXtDockBar()
      : base(ID(), "Flamingo nXt Control Panel", new TabControl { TabPages = {
          Page("Lighting", new FlamingoNXtUserControlLightingBackground()),
          Page("Materials", new FlamingoNXtDockBarUserControlMaterials()),
          Page("Lights", new FlamingoNXtLightBrowser()) } })
    {
    }

    private static TabPage Page(string text, Control page)
    {
      page.Dock = DockStyle.Fill;
      return new TabPage(text) { Controls = { page } };
    }
  }
}
