using System;
using System.Windows.Forms;

namespace FlamingoNXtNet
{
  /// <summary>Developer test form: a tab control with one page.</summary>
  public class TestNewTabForm : FlamingoNXtBaseForm
  {
    public TestNewTabForm()
    {
      Text = "Test";
      ClientSize = new System.Drawing.Size(320, 240);
      TabControl tabs = new TabControl { Name = "m_tabControl", Dock = DockStyle.Fill };
      tabs.TabPages.Add(new TabPage("New Tab"));
      Controls.Add(tabs);
    }
  }
}
