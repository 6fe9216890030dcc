/*
 * The material list is filled once, when the dialog is built. SelectedMaterial works out its
 * answer from the list's items each time it is read.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace FlamingoNXtNet
{
  /// <summary>
  /// Dialog listing the active document's materials; SelectedMaterial is the ID of the selected
  /// one (Guid.Empty when none is selected).
  /// </summary>
  public class FlamingoNXtMaterialBrowserForm : FlamingoNXtBaseForm
  {
    private readonly FlamingoNXtMaterialBrowserUserControl m_browser = new FlamingoNXtMaterialBrowserUserControl();

    public FlamingoNXtMaterialBrowserForm()
    {
      Text = "Materials";
      ClientSize = new System.Drawing.Size(300, 320);
      StartPosition = FormStartPosition.CenterParent;
      Button ok = new Button { Name = "m_buttonOK", Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
      Button cancel = new Button { Name = "m_buttonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
      m_browser.Dock = DockStyle.Fill;
      Controls.Add(m_browser);
      Controls.Add(ok);
      Controls.Add(cancel);
      // Enter and Escape click OK and Cancel, which close the dialog with that DialogResult.
      AcceptButton = ok;
      CancelButton = cancel;
      m_browser.LoadMaterials(Util.ActiveDoc());
    }

    public Guid SelectedMaterial
    {
      // FirstOrDefault gives null when nothing is selected, and GuidFromListViewItem turns that
      // into Guid.Empty. With several items selected, the first in list order wins.
      get { return m_browser.GuidFromListViewItem(m_browser.Items.Cast<ListViewItem>().FirstOrDefault(i => i.Selected)); }
    }
  }
}
