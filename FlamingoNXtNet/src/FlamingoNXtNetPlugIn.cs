/*
 * Connects the plug-in to the host. Loading registers the menu, the options and decals pages, the
 * dock bar and the light conduit. Both render entry points check the license before they hand the
 * render to CFlamingoNXtRhinoSdkRender. The options page edits Util.AppSettings through a property
 * grid.
 */
using System;
using System.Windows.Forms;
using MIROZO.Rhino;

namespace FlamingoNXtNet
{
  /// <summary>
  /// The plug-in object the host creates: it starts the application object, adds the menu and
  /// registers the options page and the decals object properties page.
  /// </summary>
  public class FlamingoNXtNetPlugIn : MRhinoRenderPlugIn
  {
    public override int OnLoadPlugIn()
    {
      // The application object holds this plug-in and, further down, the dock bar, so other code
      // reaches both through CFlamingoNXtNetApp once loading has run.
      CFlamingoNXtNetApp.PlugIn = this;
      RhUtil.RhinoApp().AddPlugInMenu(new CFlamingoNXtMenu());
      RhUtil.RhinoApp().RegisterOptionsPage("FlamingoNXt", () => new FlamingoNXtOptionsPage());
      RhUtil.RhinoApp().RegisterObjectPropertiesPage("Decals", objects => new FlamingoNXtDecalsPropertyPage(objects));
      FlamingoNXtDockBar dockBar = new FlamingoNXtDockBar();
      CFlamingoNXtNetApp.DockBar = dockBar;
      MIROZO.UI.MRhinoDockBarManager.CreateDockBar(dockBar);
      FlamingoNXtLightTaggedObjectDisplayConduit.Instance.Enable();
      return 1;
    }

    public override IRhinoCommand.result Render(IRhinoCommandContext context, bool bPreview)
    {
      // A license that fails to initialize cancels the render before any scene work starts.
      if (!Util.FlamingoNXt().LicenseManager.Initialize())
        return IRhinoCommand.result.cancel;
      return CFlamingoNXtRhinoSdkRender.FlamingoNXtRender(this, context, bPreview);
    }

    public override IRhinoCommand.result RenderWindow(IRhinoCommandContext context, bool bPreview, MRhinoView view, System.Drawing.Rectangle rect, bool bInWindow)
    {
      if (!Util.FlamingoNXt().LicenseManager.Initialize())
        return IRhinoCommand.result.cancel;
      return CFlamingoNXtRhinoSdkRender.FlamingoNXtRender(this, context, bPreview, view, rect, bInWindow);
    }
  }

  /// <summary>The plug-in's page of the host's options: the application settings.</summary>
  public class FlamingoNXtOptionsPage : FlamingoNXtBaseUserControl
  {
    public FlamingoNXtOptionsPage()
    {
      Text = "Options";
      Size = new System.Drawing.Size(360, 240);
      // The grid writes each edit straight into Util.AppSettings, because a PropertyGrid has no OK
      // or Cancel step of its own.
      Controls.Add(new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = Util.AppSettings, ToolbarVisible = false });
    }
  }
}
