using System;
using System.Windows.Forms;
using FlamingoNXtNet.Commands;
using FlamingoNXtNet.Lighting;
using MIROZO.Rhino;

namespace FlamingoNXtNet
{
  /// <summary>
  /// The control panel's light browser: each time it is shown it lists the objects of the active
  /// document tagged as lights; Point hands the chosen one to the point command, run by script.
  /// </summary>
  public class FlamingoNXtLightBrowser : FlamingoNXtBaseUserControl
  {
    private readonly ListView m_list = new ListView { Name = "m_list", Dock = DockStyle.Fill, View = View.List, MultiSelect = false, HideSelection = false };

    public FlamingoNXtLightBrowser()
    {
      Button point = new Button { Name = "m_point", Text = "Point", Dock = DockStyle.Bottom };
      point.Click += (s, e) =>
      {
        if (0 == m_list.SelectedItems.Count)
          return;
        CCommandFlamingoNXtPointTaggedLights.m_object_serial_number = (uint)m_list.SelectedItems[0].Tag;
        RhUtil.RhinoApp().RunMenuScript("! _FlamingoNXtPointTaggedLights");
      };
      Controls.Add(m_list);
      Controls.Add(point);
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
      base.OnVisibleChanged(e);
      if (!Visible)
        return;
      m_list.Items.Clear();
      foreach (MRhinoObject obj in new MRhinoObjectIterator(RhUtil.RhinoApp().ActiveDoc(), IRhinoObjectIterator.object_state.normal_objects))
      {
        CFlamingoNXtLightUserData ud = Util.GetLightUserData(obj);
        if (null != ud)
          m_list.Items.Add(new ListViewItem(ud.FlamingoNXtArLight?.Name + " " + obj.Id()) { Tag = obj.RuntimeSerialNumber() });
      }
    }
  }
}
