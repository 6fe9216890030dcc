using System;
using System.Drawing;
using System.Windows.Forms;
using MIROZO.Rhino;

namespace FlamingoNXtNet
{
  /// <summary>
  /// The document's automated render settings (render script constraints): when enabled, renders
  /// run as automated renders; in farm mode a scripted or automated render becomes a farm job.
  /// </summary>
  public class FlamingoNXtAutomateRender
  {
    public enum RenderMode
    {
      Local,
      Farm,
    }

    public bool Enabled { get; set; }

    public RenderMode Mode { get; set; }

    /// <summary>The name of the farm jobs (the farm adds a number when it is taken).</summary>
    public string JobName { get; set; } = "Automated Render";

    public int Passes { get; set; } = 10;

    /// <summary>Edits the settings in their dialog: success on OK, else cancel.</summary>
    public IRhinoCommand.result ShowDialog(IWin32Window owner)
    {
      using (FlamingoNXtAutomateRenderForm form = new FlamingoNXtAutomateRenderForm(this))
        return form.ShowDialog(owner) == DialogResult.OK ? IRhinoCommand.result.success : IRhinoCommand.result.cancel;
    }

    /// <summary>
    /// Renders the document of context: in farm mode sends the view as a job that starts now,
    /// else renders it here. A render started meanwhile is not handed back to this object.
    /// </summary>
    public IRhinoCommand.result Render(IRhinoCommandContext context)
    {
      bool bWasOn = FlamingoNXtAutomateRenderInAutomation.On;
      FlamingoNXtAutomateRenderInAutomation.On = true;
      try
      {
        if (RenderMode.Farm != Mode)
        {
          CFlamingoNXtRhinoSdkRenderParams render_params = null;
          return CFlamingoNXtRhinoSdkRender.FlamingoNXtRender(CFlamingoNXtNetApp.PlugIn, context, false, null, Rectangle.Empty, false, ref render_params);
        }
        using (FlamingoRenderFarm farm = new FlamingoRenderFarm())
        {
          if (!farm.Initialize(context.IsInteractive(), false))
          {
            RhUtil.RhinoApp().Print(UI.Localization.LocalizeString("Render Farm not properly initialized", 872) + "\n");
            return IRhinoCommand.result.failure;
          }
          farm.StartMode = FlamingoRenderFarm.StartModeFlag.StartNow;
          farm.Passes = Passes;
          return farm.SliceAndSendJob(context.m_doc, context.IsInteractive(), JobName);
        }
      }
      finally
      {
        FlamingoNXtAutomateRenderInAutomation.On = bWasOn;
      }
    }
  }

  /// <summary>Set while the automated renderer runs, so a render it starts is not handed back to it.</summary>
  public static class FlamingoNXtAutomateRenderInAutomation
  {
    public static bool On { get; set; }
  }
}
