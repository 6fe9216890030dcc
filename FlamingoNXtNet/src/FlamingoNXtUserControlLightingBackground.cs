using System;
using System.Windows.Forms;

namespace FlamingoNXtNet
{
  /// <summary>
  /// The control panel's lighting page: the parent of the sky page. Each time it is shown it loads
  /// the sky page from the active document.
  /// </summary>
  public class FlamingoNXtUserControlLightingBackground : FlamingoNXtBaseUserControl
  {
    private readonly FlamingoNXtUserControlLightingBackgroundSky m_sky;

    public FlamingoNXtUserControlLightingBackground()
    {
      AutoScroll = true;
      m_sky = new FlamingoNXtUserControlLightingBackgroundSky(this);
      m_sky.Dock = DockStyle.Top;
      Controls.Add(m_sky);
    }

    public FlamingoNXtUserControlLightingBackgroundSky Sky { get { return m_sky; } }

    protected override void OnVisibleChanged(EventArgs e)
    {
      base.OnVisibleChanged(e);
      if (Visible)
        m_sky.InitializeLightingBackground(Util.ActiveDoc(), 0);
    }

    /// <summary>Called by a page after it changed a value of the document.</summary>
    public void PostValueChanged(CFlamingoNXtArDoc doc, bool bModified)
    {
      if (null != doc && bModified)
      {
        doc.SetRhinoDocModifiedFlag(true);
        doc.ModifiedFlags.SetLightFlags(true);
      }
    }
  }
}
