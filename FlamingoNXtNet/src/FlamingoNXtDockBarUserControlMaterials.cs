using System;
using System.Windows.Forms;

namespace FlamingoNXtNet
{
  /// <summary>
  /// The control panel's materials page: the material browser of the active document. The last
  /// page shown is StaticMaterialBrowser's owner.
  /// </summary>
  public class FlamingoNXtDockBarUserControlMaterials : FlamingoNXtBaseUserControl
  {
    private readonly FlamingoNXtMaterialBrowserUserControl m_browser = new FlamingoNXtMaterialBrowserUserControl();

    /// <summary>The browser of the materials page, null until a page was shown.</summary>
    public static FlamingoNXtMaterialBrowserUserControl StaticMaterialBrowser { get; private set; }

    public FlamingoNXtDockBarUserControlMaterials()
    {
      m_browser.Dock = DockStyle.Fill;
      Controls.Add(m_browser);
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
      base.OnVisibleChanged(e);
      if (Visible)
      {
        StaticMaterialBrowser = m_browser;
        m_browser.LoadMaterials(Util.ActiveDoc());
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && StaticMaterialBrowser == m_browser)
        StaticMaterialBrowser = null;
      base.Dispose(disposing);
    }
  }

  /// <summary>Lists a document's materials by name; each item's Tag is the material's ID.</summary>
  public class FlamingoNXtMaterialBrowserUserControl : FlamingoNXtBaseUserControl
  {
    private readonly ListView m_list = new ListView { Dock = DockStyle.Fill, View = View.List };

    public FlamingoNXtMaterialBrowserUserControl()
    {
      Controls.Add(m_list);
    }

    public ListView.ListViewItemCollection Items { get { return m_list.Items; } }

    public Guid GuidFromListViewItem(ListViewItem lvi)
    {
      return null != lvi && lvi.Tag is Guid ? (Guid)lvi.Tag : Guid.Empty;
    }

    public void LoadMaterials(CFlamingoNXtArDoc doc)
    {
      m_list.Items.Clear();
      for (int i = 0; null != doc && i < doc.Materials.Count; i++)
      {
        CFlamingoNXtArMaterials.ICArMaterial mat = doc.Materials.Material(i);
        m_list.Items.Add(new ListViewItem(mat.Name) { Tag = mat.ID });
      }
    }
  }
}
