/*
 * The form works on its own copy of the decal, so the caller's decal stays unchanged. The
 * constructor loads the decal's values into the projection list and strength box. ApplyValues
 * writes them into the copy, either when OK is clicked or at the end of GetFromCommandLine. The
 * image is loaded from the decal's Name as a file path and is disposed along with the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ArNxtToolkit;
using MIROZO.Rhino;

namespace FlamingoNXtNet
{
  /// <summary>
  /// A decal's image and values: its projection and strength. On OK (Place for a new decal) the
  /// values go into Decal, a copy of the decal the form was given.
  /// </summary>
  public class FlamingoNXtDecalForm : FlamingoNXtBaseForm
  {
    private readonly MArDecal m_decal = new MArDecal();
    private PictureBox m_picture;
    private ComboBox m_projection;
    private NumericUpDown m_strength;
    private Button m_ok;
    private Button m_cancel;
    private bool m_place;

    public FlamingoNXtDecalForm(ref MArDecal decal, bool bOkayButtonAsPlaceButton)
    {
      InitializeComponent();
      m_decal.CopyFrom(decal);
      OkayButtonAsPlaceButton = bOkayButtonAsPlaceButton;
      // Any failure to load the file is ignored, leaving the picture empty.
      try { m_picture.Image = Image.FromFile(decal.Name); }
      catch (Exception) { }
      // Clamped to the list's indexes: FLM_INVALID_MAPPING (3) opens as index 2, Spherical.
      m_projection.SelectedIndex = Math.Max(0, Math.Min(m_projection.Items.Count - 1, decal.Projection));
      // Strength is a 0..1 fraction shown as a percent: 0.75 shows as 75, and 1.5 is clamped to
      // 100.
      m_strength.Value = (decimal)Math.Max(0.0, Math.Min(100.0, Math.Round(decal.Strength * 100.0)));
    }

    public MArDecal Decal { get { return m_decal; } }

    /// <summary>A new decal is placed after the form closes, so its OK button reads Place.</summary>
    public bool OkayButtonAsPlaceButton
    {
      get { return m_place; }
      set
      {
        m_place = value;
        // Both captions are localized, so the button text depends on the current language.
        m_ok.Text = value ? UI.Localization.LocalizeString("Place", 1296) : UI.Localization.LocalizeString("OK", 1295);
      }
    }

    /// <summary>
    /// The form's values from the command line instead of the window: options Planar, Cylindrical,
    /// Spherical and Strength (percent); Enter takes them, Escape cancels.
    /// </summary>
    public DialogResult GetFromCommandLine()
    {
      MRhinoGetOption go = new MRhinoGetOption();
      go.SetCommandPrompt(UI.Localization.LocalizeString("Decal properties. Press Enter when done", 1297));
      go.AcceptNothing(true);
      // Holds the option index returned for each projection entry, in list order, so Array.IndexOf
      // maps a chosen option back to its list index.
      int[] projection_options = new int[m_projection.Items.Count];
      for (int i = 0; i < projection_options.Length; i++)
        projection_options[i] = go.AddCommandOption(m_projection.Items[i].ToString());
      // Starts at the current strength; choosing the Strength option updates strength.Value within
      // 0..100.
      MRhinoGet.IntegerOption strength = new MRhinoGet.IntegerOption((int)m_strength.Value);
      int strength_option = go.AddCommandOptionInteger(new MRhinoCommandOptionName("Strength", UI.Localization.LocalizeString("Strength", 1298)), strength, UI.Localization.LocalizeString("Strength in percent", 1299), 0, 100);
      for (;;)
      {
        IRhinoGet.result rc = go.GetOption();
        // Enter with no option ends the loop; AcceptNothing(true) makes that a valid answer.
        if (IRhinoGet.result.nothing == rc)
          break;
        // Escape or any other result cancels, and nothing reaches m_decal, although the controls
        // may already show changed values.
        if (IRhinoGet.result.option != rc)
          return DialogResult.Cancel;
        int index = Array.IndexOf(projection_options, go.Option().m_option_index);
        if (index >= 0)
          m_projection.SelectedIndex = index;
        else if (go.Option().m_option_index == strength_option)
          m_strength.Value = strength.Value;
      }
      ApplyValues();
      return DialogResult.OK;
    }

    private void ApplyValues()
    {
      m_decal.Projection = m_projection.SelectedIndex;
      m_decal.Strength = (float)m_strength.Value / 100.0f;
    }

    /// <summary>
    /// Runs before the button's DialogResult closes the form, so the copy holds the values once the
    /// dialog returns OK.
    /// </summary>
    private void OnOkClick(object sender, EventArgs e)
    {
      ApplyValues();
    }

    protected override void Dispose(bool disposing)
    {
      // The picture's image came from Image.FromFile in the constructor, so the form disposes it;
      // PictureBox does not.
      if (disposing && null != m_picture.Image)
        m_picture.Image.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      m_picture = new PictureBox { Location = new Point(12, 12), Size = new Size(200, 150), SizeMode = PictureBoxSizeMode.Zoom, BorderStyle = BorderStyle.FixedSingle };
      Label projection_label = new Label { Text = "Projection", Location = new Point(224, 14), AutoSize = true };
      m_projection = new ComboBox { Location = new Point(224, 32), Width = 130, DropDownStyle = ComboBoxStyle.DropDownList };
      // In the order of FlamingoNXtArDecal.kMapping.
      m_projection.Items.AddRange(new object[] { "Planar", "Cylindrical", "Spherical" });
      Label strength_label = new Label { Text = "Strength (%)", Location = new Point(224, 66), AutoSize = true };
      m_strength = new NumericUpDown { Location = new Point(224, 84), Width = 130, Minimum = 0, Maximum = 100 };
      m_ok = new Button { Text = "OK", Location = new Point(198, 176), DialogResult = DialogResult.OK };
      m_ok.Click += OnOkClick;
      m_cancel = new Button { Text = "Cancel", Location = new Point(279, 176), DialogResult = DialogResult.Cancel };

      Text = "Decal";
      ClientSize = new Size(366, 211);
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      MinimizeBox = false;
      StartPosition = FormStartPosition.CenterParent;
      AcceptButton = m_ok;
      CancelButton = m_cancel;
      Controls.AddRange(new Control[] { m_picture, projection_label, m_projection, strength_label, m_strength, m_ok, m_cancel });
    }
  }
}
