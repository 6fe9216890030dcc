/*
 * Dialog that edits a FlamingoNXtAutomateRender object in place. The constructor copies its values
 * into the controls, and Accept copies them back and closes with OK; Cancel closes without
 * touching the object.
 */
using System;
using System.Windows.Forms;

namespace FlamingoNXtNet
{
  /// <summary>The dialog of the automated render settings; OK writes them back.</summary>
  public class FlamingoNXtAutomateRenderForm : FlamingoNXtBaseForm
  {
    /// <summary>
    /// The settings object itself, not a copy; Accept writes straight into it.
    /// </summary>
    private readonly FlamingoNXtAutomateRender m_Settings;
    public readonly CheckBox AutomateRenders = new CheckBox { Text = "Automate renders", AutoSize = true };
    public readonly RadioButton Local = new RadioButton { Text = "Render here", AutoSize = true };
    public readonly RadioButton Farm = new RadioButton { Text = "Send to the render farm", AutoSize = true };
    public readonly TextBox JobName = new TextBox { Width = 260 };
    public readonly NumericUpDown Passes = new NumericUpDown { Minimum = FlamingoRenderFarm.MinimumPasses, Maximum = FlamingoRenderFarm.MaximumPasses };
    public readonly Button OK = new Button { Text = "OK", AutoSize = true };

    public FlamingoNXtAutomateRenderForm(FlamingoNXtAutomateRender settings)
    {
      m_Settings = settings;
      Text = "Render Script Constraints";
      AutoSize = true;
      AutoSizeMode = AutoSizeMode.GrowAndShrink;
      FormBorderStyle = FormBorderStyle.FixedDialog;
      Padding = new Padding(8);
      AutomateRenders.Checked = settings.Enabled;
      Local.Checked = FlamingoNXtAutomateRender.RenderMode.Local == settings.Mode;
      // Farm is checked whenever the mode is not Local, so exactly one of the two buttons starts
      // checked.
      Farm.Checked = !Local.Checked;
      JobName.Text = settings.JobName;
      // Clamped because NumericUpDown.Value throws outside its range; stored passes beyond the
      // farm's limits open at the nearest limit.
      Passes.Value = Math.Max(Passes.Minimum, Math.Min(Passes.Maximum, settings.Passes));
      Button cancel = new Button { Text = "Cancel", AutoSize = true, DialogResult = DialogResult.Cancel };
      // OK has no DialogResult, so the form closes only when Accept sets it.
      OK.Click += (s, e) => Accept();
      AcceptButton = OK;
      CancelButton = cancel;
      Controls.Add(new FlowLayoutPanel
      {
        FlowDirection = FlowDirection.TopDown, AutoSize = true, Dock = DockStyle.Fill,
        Controls = { AutomateRenders, Local, Farm, new Label { Text = "Farm job name", AutoSize = true }, JobName,
          new Label { Text = "Farm passes", AutoSize = true }, Passes,
          new FlowLayoutPanel { AutoSize = true, Controls = { OK, cancel } } }
      });
    }

    public void Accept()
    {
      m_Settings.Enabled = AutomateRenders.Checked;
      m_Settings.Mode = Farm.Checked ? FlamingoNXtAutomateRender.RenderMode.Farm : FlamingoNXtAutomateRender.RenderMode.Local;
      // A blank or all-space job name leaves the previous name in place.
      if (JobName.Text.Trim().Length > 0)
        m_Settings.JobName = JobName.Text.Trim();
      m_Settings.Passes = (int)Passes.Value;
      DialogResult = DialogResult.OK;
    }
  }
}
