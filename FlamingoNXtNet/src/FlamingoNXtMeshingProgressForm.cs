using System;
using System.Drawing;
using System.Windows.Forms;
using FlamingoNXtNet.UI;

namespace FlamingoNXtNet
{
  /// <summary>
  /// Shows the progress of the render mesh generation; closing it cancels. Its window exists from
  /// the start, so the mesh worker can update and close it from its thread at any time.
  /// </summary>
  public class FlamingoNXtMeshingProgressForm : Form
  {
    private readonly Label m_Label = new Label { Dock = DockStyle.Top, Height = 24 };
    private readonly ProgressBar m_Progress = new ProgressBar { Dock = DockStyle.Top, Minimum = 0, Maximum = 100 };

    public FlamingoNXtMeshingProgressForm()
    {
      Text = Localization.LocalizeString("Render meshes", 1301);
      FormBorderStyle = FormBorderStyle.FixedToolWindow;
      StartPosition = FormStartPosition.CenterScreen;
      ShowInTaskbar = false;
      ClientSize = new Size(320, 56);
      Controls.Add(m_Progress);
      Controls.Add(m_Label);
      CreateHandle();
    }

    /// <summary>The message and the percentage done (below 0: none); from any thread.</summary>
    public void SetProgress(string sMessage, int iPercent)
    {
      if (InvokeRequired)
      {
        BeginInvoke((MethodInvoker)delegate { SetProgress(sMessage, iPercent); });
        return;
      }
      m_Label.Text = sMessage;
      m_Progress.Value = Math.Max(0, Math.Min(100, iPercent));
    }
  }
}
