using System;
using System.Windows.Forms;
using MIROZO.Rhino;

namespace FlamingoNXtNet
{
  /// <summary>
  /// The document's automated render settings (render script constraints).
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

    /// <summary>Its dialog and the automated render come with the batch render work.</summary>
    public IRhinoCommand.result ShowDialog(IWin32Window owner)
    {
      throw new NotImplementedException("The automated render dialog is not written yet.");
    }

    public IRhinoCommand.result Render(IRhinoCommandContext context)
    {
      throw new NotImplementedException("The automated render is not written yet.");
    }
  }

  /// <summary>Set while the automated renderer runs, so a render it starts is not handed back to it.</summary>
  public static class FlamingoNXtAutomateRenderInAutomation
  {
    public static bool On { get; set; }
  }
}
