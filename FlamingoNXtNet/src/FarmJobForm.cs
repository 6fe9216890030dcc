/*
 * Dialog that names a farm job, picks when it starts and how many passes it renders. The
 * constructor reads the start mode and passes from the static fields, and Accept writes them back
 * only when it succeeds, so a cancelled dialog leaves the values last accepted for the next one.
 * Callers read JobName and StartDateTime after the dialog closes with OK.
 */
using System;
using System.Windows.Forms;

namespace FlamingoNXtNet
{
  /// <summary>
  /// The render farm job: its name, when it starts and its passes. The start mode and the passes
  /// are kept for the session (static), for the next job.
  /// </summary>
  public class FarmJobForm : FlamingoNXtBaseForm
  {
    /// <summary>
    /// Static, so every FarmJobForm shares it; it sets which radio button starts out checked.
    /// </summary>
    public static FlamingoRenderFarm.StartModeFlag StartMode = FlamingoRenderFarm.StartModeFlag.StartNow;
    public static int Passes = 10;

    public readonly TextBox JobNameBox = new TextBox { Width = 260, Text = "Render Job" };
    public readonly RadioButton StartNow = new RadioButton { Text = "Start now", AutoSize = true };
    public readonly RadioButton StartManually = new RadioButton { Text = "Start manually", AutoSize = true };
    public readonly RadioButton StartTimer = new RadioButton { Text = "Start at", AutoSize = true };
    public readonly DateTimePicker StartTime = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "yyyy-MM-dd HH:mm", Width = 160, Margin = new Padding(20, 0, 3, 3) };
    /// <summary>
    /// The pass range comes from the farm's limits, so the value kept in Passes never leaves them.
    /// </summary>
    public readonly NumericUpDown PassesBox = new NumericUpDown { Minimum = FlamingoRenderFarm.MinimumPasses, Maximum = FlamingoRenderFarm.MaximumPasses };
    public readonly Button OK = new Button { Text = "OK", AutoSize = true };

    public FarmJobForm()
    {
      Text = "Render Farm Job";
      AutoSize = true;
      AutoSizeMode = AutoSizeMode.GrowAndShrink;
      FormBorderStyle = FormBorderStyle.FixedDialog;
      Padding = new Padding(8);
      StartNow.Checked = StartMode == FlamingoRenderFarm.StartModeFlag.StartNow;
      StartManually.Checked = StartMode == FlamingoRenderFarm.StartModeFlag.StartManually;
      StartTimer.Checked = StartMode == FlamingoRenderFarm.StartModeFlag.StartTimer;
      // The start time is not kept between dialogs; it always opens at the current time.
      StartTime.Value = DateTime.Now;
      // Clamped because NumericUpDown.Value throws outside Minimum..Maximum; a Passes above
      // Maximum opens as Maximum.
      PassesBox.Value = Math.Max(PassesBox.Minimum, Math.Min(PassesBox.Maximum, Passes));
      Button cancel = new Button { Text = "Cancel", AutoSize = true, DialogResult = DialogResult.Cancel };
      // OK has no DialogResult of its own, so the form stays open until Accept sets one; Cancel
      // closes at once without saving.
      OK.Click += (s, e) => Accept();
      AcceptButton = OK;
      CancelButton = cancel;
      Controls.Add(new FlowLayoutPanel
      {
        FlowDirection = FlowDirection.TopDown, AutoSize = true, Dock = DockStyle.Fill,
        Controls = { new Label { Text = "Job name", AutoSize = true }, JobNameBox, StartNow, StartManually, StartTimer, StartTime,
          new Label { Text = "Passes", AutoSize = true }, PassesBox,
          new FlowLayoutPanel { AutoSize = true, Controls = { OK, cancel } } }
      });
    }

    /// <summary>The job name; the farm makes a folder of that name.</summary>
    public string JobName { get { return JobNameBox.Text.Trim(); } }

    public DateTime StartDateTime { get { return StartTime.Value; } }

    /// <summary>Keeps the start mode and passes and closes with OK; an empty job name is refused.</summary>
    public void Accept()
    {
      // JobName is trimmed, so a name of only spaces is refused too.
      if (JobName.Length == 0)
      {
        MessageBox.Show(this, UI.Localization.LocalizeString("Render Farm job name not specified", 873), Text);
        return;
      }
      // With neither StartTimer nor StartManually checked, the mode falls back to StartNow.
      StartMode = StartTimer.Checked ? FlamingoRenderFarm.StartModeFlag.StartTimer
        : StartManually.Checked ? FlamingoRenderFarm.StartModeFlag.StartManually : FlamingoRenderFarm.StartModeFlag.StartNow;
      Passes = (int)PassesBox.Value;
      // Setting DialogResult closes the modal form.
      DialogResult = DialogResult.OK;
    }
  }
}
