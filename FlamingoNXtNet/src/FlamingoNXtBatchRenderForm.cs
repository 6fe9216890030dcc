using System;
using System.Windows.Forms;
using MIROZO.Rhino;

namespace FlamingoNXtNet
{
  /// <summary>
  /// The active document's batch render list: Add puts in the active view's camera, Remove takes
  /// out the selected item, whose settings the grid edits; OK renders the batch.
  /// </summary>
  public class FlamingoNXtBatchRenderForm : FlamingoNXtBaseForm
  {
    public readonly ListBox Items = new ListBox { Width = 260, Dock = DockStyle.Left };
    public readonly PropertyGrid ItemSettings = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false, HelpVisible = false };
    public readonly Button OK = new Button { Text = "Render", AutoSize = true };
    private readonly FlamingoNXtBatchRender m_Batch = Util.ActiveDoc().BatchRender;

    public FlamingoNXtBatchRenderForm()
    {
      Text = UI.Localization.LocalizeString("Flamingo nXt Batch Render", 951);
      ClientSize = new System.Drawing.Size(600, 280);
      Padding = new Padding(8);
      Button add = new Button { Text = "Add view", AutoSize = true };
      Button remove = new Button { Text = "Remove", AutoSize = true };
      Button cancel = new Button { Text = "Cancel", AutoSize = true, DialogResult = DialogResult.Cancel };
      add.Click += (s, e) => AddView(RhUtil.RhinoApp().ActiveView());
      remove.Click += (s, e) => { if (Items.SelectedItem != null) { m_Batch.Items.Remove((FlamingoNXtBatchRenderItem)Items.SelectedItem); Fill(); } };
      OK.Click += (s, e) => RenderBatch();
      Items.SelectedIndexChanged += (s, e) => ItemSettings.SelectedObject = Items.SelectedItem;
      ItemSettings.PropertyValueChanged += (s, e) => Items.Items[Items.SelectedIndex] = Items.SelectedItem;
      CancelButton = cancel;
      Controls.Add(ItemSettings);
      Controls.Add(Items);
      Controls.Add(new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, Controls = { add, remove, OK, cancel } });
      Fill();
    }

    private void Fill()
    {
      Items.Items.Clear();
      foreach (FlamingoNXtBatchRenderItem item in m_Batch.Items)
        Items.Items.Add(item);
      ItemSettings.SelectedObject = null;
    }

    /// <summary>Adds an item rendering the view's camera, and selects it.</summary>
    public void AddView(MRhinoView view)
    {
      FlamingoNXtBatchRenderItem item = new FlamingoNXtBatchRenderItem(view.ActiveViewport().View());
      m_Batch.Items.Add(item);
      Items.SelectedIndex = Items.Items.Add(item);
    }

    /// <summary>Renders the batch; the form closes with OK when every image was saved.</summary>
    public void RenderBatch()
    {
      if (m_Batch.Render(true, this) == IRhinoCommand.result.success)
        DialogResult = DialogResult.OK;
    }
  }
}
