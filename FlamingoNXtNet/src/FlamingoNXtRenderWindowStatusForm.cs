using System;
using System.Drawing;
using System.Windows.Forms;
using ArNxtToolkit;
using FlamingoNXtNet.UI;

namespace FlamingoNXtNet
{
  /// <summary>
  /// Shows a running render's pass and time. Stop ends a render into a host view (through its
  /// conduit); for other renders it hides the form, which their render loop takes as a stop.
  /// </summary>
  public class FlamingoNXtRenderWindowStatusForm : Form
  {
    private readonly FlamingoNXtRenderWindowDisplayConduit m_Conduit;
    private readonly Label m_Label = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft };

    public FlamingoNXtRenderWindowStatusForm(FlamingoNXtRenderWindowDisplayConduit conduit, CFlamingoNXtRhinoSdkRenderParams render_params)
    {
      m_Conduit = conduit;
      Text = Localization.LocalizeString("Render", 1302);
      FormBorderStyle = FormBorderStyle.FixedToolWindow;
      ShowInTaskbar = false;
      ClientSize = new Size(260, 56);
      Button stop = new Button { Text = Localization.LocalizeString("Stop", 1303), Dock = DockStyle.Right };
      stop.Click += (s, e) => { if (null != m_Conduit) m_Conduit.StopRendering(false); else Hide(); };
      Controls.Add(m_Label);
      Controls.Add(stop);
      m_Label.Text = Localization.LocalizeString("Rendering...", 1304);
    }

    /// <summary>Shows the notification's pass and time; from any thread.</summary>
    public void RaytraceNotify(MArRaytraceNotify notify)
    {
      string text = string.Format(Localization.LocalizeString("Pass {0}, {1}", 1305), notify.Pass, CFlamingoNXtStringUtils.FomatElapsedTime(notify.Elapsed));
      if (IsHandleCreated && !IsDisposed)
        BeginInvoke((MethodInvoker)delegate { m_Label.Text = text; });
    }

    /// <summary>Closes the form; from any thread.</summary>
    public void CloseStatusForm()
    {
      if (IsDisposed)
        return;
      if (InvokeRequired)
        BeginInvoke((MethodInvoker)Close);
      else
        Close();
    }
  }
}
