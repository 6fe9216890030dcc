/*
 * Objects are kept as FlamingoNXtEditObject and looked up again on every reload, so an object
 * deleted meanwhile simply drops out of the list. Every button follows the same order: read the
 * selection, run its handover, run its command by script, then rebuild the list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using FlamingoNXtNet.Commands;
using MIROZO.Rhino;

namespace FlamingoNXtNet
{
  /// <summary>
  /// The decals page of the host's object properties: lists the decals of the selected objects (a
  /// decal several of them carry once); each button hands the objects and the chosen decal to the
  /// decal command's SetObjectsToEdit and runs the command by script.
  /// </summary>
  public class FlamingoNXtDecalsPropertyPage : FlamingoNXtBaseUserControl
  {
    private readonly List<FlamingoNXtEditObject> m_objects;
    private readonly ListView m_list = new ListView { Name = "m_list", Dock = DockStyle.Fill, View = View.List, MultiSelect = false, HideSelection = false };
    private readonly FlowLayoutPanel m_buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };

    public FlamingoNXtDecalsPropertyPage(List<IRhinoObject> objects)
    {
      m_objects = objects.ConvertAll(o => new FlamingoNXtEditObject(o));
      // Add is the only button made with needs_decal false, so it also runs with no selection and
      // hands over a null decal.
      AddButton("Add", d => CommandFlamingoNXtDecal.SetObjectsToEdit(m_objects, null, true, true), "FlamingoNXtDecal", false);
      AddButton("Edit", d => CommandFlamingoNXtDecal.SetObjectsToEdit(m_objects, d, true, true), "FlamingoNXtDecal");
      AddButton("Delete", d => CommandFlamingoNXtDecalModifyList.SetObjectsToEdit(m_objects, d, CommandFlamingoNXtDecalModifyList.kEditMode.kDelete), "FlamingoNXtDecalModifyList");
      AddButton("Move Up", d => CommandFlamingoNXtDecalModifyList.SetObjectsToEdit(m_objects, d, CommandFlamingoNXtDecalModifyList.kEditMode.kMoveUp), "FlamingoNXtDecalModifyList");
      AddButton("Move Down", d => CommandFlamingoNXtDecalModifyList.SetObjectsToEdit(m_objects, d, CommandFlamingoNXtDecalModifyList.kEditMode.kMoveDown), "FlamingoNXtDecalModifyList");
      Controls.Add(m_list);
      Controls.Add(m_buttons);
      LoadDecals();
    }

    private void AddButton(string text, Action<FlamingoNXtArDecal> hand_over, string command, bool needs_decal = true)
    {
      Button button = new Button { Name = text, Text = text, AutoSize = true };
      button.Click += (s, e) =>
      {
        // The handover gets a new decal built from the item's Tag, not the Tag object itself.
        FlamingoNXtArDecal decal = 0 == m_list.SelectedItems.Count ? null : new FlamingoNXtArDecal((FlamingoNXtArDecal)m_list.SelectedItems[0].Tag);
        if (null == decal && needs_decal)
          return;
        hand_over(decal);
        // The handover runs first, so whatever it sets is in place before the command starts.
        RhUtil.RhinoApp().RunMenuScript("! _" + command);
        LoadDecals();
      };
      m_buttons.Controls.Add(button);
    }

    private void LoadDecals()
    {
      m_list.Items.Clear();
      // A scratch holder used only for its MachingDecalIndex: a decal that matches one already
      // listed is skipped, so only the first object's match appears.
      CFlamingoNXtDecalOnUserData listed = new CFlamingoNXtDecalOnUserData();
      foreach (FlamingoNXtEditObject eo in m_objects)
      {
        // The object is looked up in the active document by its id; a deleted object gives null
        // and is skipped.
        IRhinoObject obj = eo.RhinoObject(RhUtil.RhinoApp().ActiveDoc());
        CFlamingoNXtDecalOnUserData ud = null == obj ? null : FlamingoNXtOnUserData<CFlamingoNXtDecalOnUserData>.GetAttributeUserData(obj);
        if (null == ud)
          continue;
        foreach (FlamingoNXtArDecal decal in ud.Decals)
          if (listed.MachingDecalIndex(decal) < 0)
          {
            listed.Decals.Add(decal);
            // Example: Name "C:\img\wood.png" with Strength 0.456 shows as "wood.png 46%".
            m_list.Items.Add(new ListViewItem(string.Format("{0} {1}%", Path.GetFileName(decal.Name), Math.Round(decal.Strength * 100))) { Tag = decal });
          }
      }
    }
  }
}
