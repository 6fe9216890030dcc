/*
 * Dialog with only OK and Cancel buttons docked to its bottom edge; either one closes it with its
 * own result, and the form reads no options.
 */
using System;
using System.Windows.Forms;

namespace FlamingoNXtNet
{
  /// <summary>The developer's debug options dialog: OK or Cancel.</summary>
  public class FlamingoNXtDebugOptionsForm : FlamingoNXtBaseForm
  {
    public FlamingoNXtDebugOptionsForm()
    {
      Text = "Debug Options";
      ClientSize = new System.Drawing.Size(240, 60);
      StartPosition = FormStartPosition.CenterParent;
      Button ok = new Button { Name = "m_buttonOK", Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
      Button cancel = new Button { Name = "m_buttonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
      Controls.Add(ok);
      Controls.Add(cancel);
      AcceptButton = ok;
      CancelButton = cancel;
    }
  }
}
