using System;
using System.IO;
using System.Windows.Forms;
using ArNxtToolkit;
using MIROZO.Rhino;

namespace FlamingoNXtNet
{
  /// <summary>Picking plant files and editing plant definitions.</summary>
  public static class FlamingoNXtPlants
  {
    /// <summary>
    /// The plant or ground cover file to insert; null when cancelled. When the command line holds
    /// input (a script), the file name is read from it instead of a file dialog.
    /// </summary>
    public static string OpenFileDialog(IWin32Window owner, string sDefaultFile)
    {
      if (RhUtil.RhinoApp().CommandLine.Count > 0)
      {
        MRhinoGetString gs = new MRhinoGetString();
        gs.SetCommandPrompt(UI.Localization.LocalizeString("Plant file", 1252));
        gs.SetDefaultString(sDefaultFile);
        gs.AcceptNothing(!string.IsNullOrEmpty(sDefaultFile));
        IRhinoGet.result r = gs.GetString();
        if (IRhinoGet.result.@string == r)
          return gs.String();
        return IRhinoGet.result.nothing == r ? sDefaultFile : null;
      }
      using (OpenFileDialog dlg = new OpenFileDialog())
      {
        dlg.Filter = UI.Localization.LocalizeString("Plant files (*.ArPlant;*.ArGroundCover)|*.ArPlant;*.ArGroundCover", 1253);
        if (!string.IsNullOrEmpty(sDefaultFile))
        {
          dlg.InitialDirectory = Path.GetDirectoryName(sDefaultFile);
          dlg.FileName = Path.GetFileName(sDefaultFile);
        }
        return DialogResult.OK == dlg.ShowDialog(owner) ? dlg.FileName : null;
      }
    }

    /// <summary>
    /// Opens the plant editor on the plant file (none: a new plant); it saves the plant to the file
    /// named in it. Returns -1 when the file cannot be read, 0 when cancelled, 1 when saved (or
    /// opened modeless).
    /// </summary>
    public static int PlantEditor(bool bModeless, string sPlantFile)
    {
      WinForms.PlantEditorForm form = new WinForms.PlantEditorForm();
      if (!form.LoadPlant(sPlantFile))
        return -1;
      if (bModeless)
      {
        form.Show();
        return 1;
      }
      return DialogResult.OK == form.ShowDialog(RhUtil.RhinoApp().MainWnd()) ? 1 : 0;
    }
  }
}

namespace FlamingoNXtNet.WinForms
{
  /// <summary>The plant definition's type, age and sizes, and the file OK saves them to.</summary>
  public class PlantEditorForm : FlamingoNXtBaseForm
  {
    private readonly TextBox m_FileName = new TextBox { Name = "m_FileName", Width = 300 };
    private readonly TextBox m_Type = new TextBox { Name = "m_Type" };
    private readonly NumericUpDown m_Age = Number("m_Age", 0);
    private readonly NumericUpDown m_TrunkHeight = Number("m_TrunkHeight", 2);
    private readonly NumericUpDown m_Thickness = Number("m_Thickness", 2);
    private readonly NumericUpDown m_Fullness = Number("m_Fullness", 2);
    private readonly NumericUpDown m_Scale = Number("m_Scale", 2);
    private MArPlantDef m_def;

    private static NumericUpDown Number(string name, int decimals)
    {
      return new NumericUpDown { Name = name, DecimalPlaces = decimals, Maximum = 10000, Increment = decimals > 0 ? 0.1m : 1m };
    }

    public PlantEditorForm()
    {
      Text = UI.Localization.LocalizeString("Plant Editor", 1254);
      FormBorderStyle = FormBorderStyle.FixedDialog;
      AutoSize = true;
      AutoSizeMode = AutoSizeMode.GrowAndShrink;
      TableLayoutPanel t = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(8) };
      // A plant file named on the shown form, typed or picked by the browse button, is loaded.
      m_FileName.TextChanged += (s, e) => { if (Visible && File.Exists(m_FileName.Text)) LoadPlant(m_FileName.Text); };
      Button browse = new Button { Name = "m_Browse", Text = "...", Width = 30 };
      browse.Click += (s, e) => m_FileName.Text = FlamingoNXtPlants.OpenFileDialog(this, m_FileName.Text) ?? m_FileName.Text;
      FlowLayoutPanel file = new FlowLayoutPanel { AutoSize = true, WrapContents = false, Margin = Padding.Empty };
      file.Controls.AddRange(new Control[] { m_FileName, browse });
      Control[] rows = { file, m_Type, m_Age, m_TrunkHeight, m_Thickness, m_Fullness, m_Scale };
      string[] labels = { "File", "Type", "Age", "Trunk height", "Thickness", "Fullness", "Scale" };
      for (int i = 0; i < rows.Length; i++)
      {
        t.Controls.Add(new Label { Text = UI.Localization.LocalizeString(labels[i], 1255 + i), AutoSize = true, Anchor = AnchorStyles.Left });
        t.Controls.Add(rows[i]);
      }
      Button ok = new Button { Name = "m_OK", Text = UI.Localization.LocalizeString("OK", 1262) };
      Button cancel = new Button { Name = "m_Cancel", Text = UI.Localization.LocalizeString("Cancel", 1263), DialogResult = DialogResult.Cancel };
      ok.Click += (s, e) => { if (SavePlant()) DialogResult = DialogResult.OK; };
      t.Controls.Add(ok);
      t.Controls.Add(cancel);
      Controls.Add(t);
      AcceptButton = ok;
      CancelButton = cancel;
    }

    /// <summary>Reads the file's plant definition (none: a new one); false when the file holds none.</summary>
    public bool LoadPlant(string sPlantFile)
    {
      m_FileName.Text = sPlantFile ?? "";
      if (string.IsNullOrEmpty(sPlantFile) || !File.Exists(sPlantFile))
      {
        m_def = new MArPlantDef();
        m_def.TrunkHeight = 1f;
        m_def.Scale = 1f;
      }
      else
      {
        MArPlantDef def = new MArPlantDef();
        using (MArXmlReader reader = new MArXmlReader())
          if (reader.Init(sPlantFile) < 1 || def.Read(reader, null) < 1)
            return false;
        m_def = def;
      }
      m_Type.Text = m_def.Type();
      m_Age.Value = Math.Min(m_Age.Maximum, Math.Max(0, m_def.Age));
      m_TrunkHeight.Value = (decimal)m_def.TrunkHeight;
      m_Thickness.Value = (decimal)m_def.Thickness;
      m_Fullness.Value = (decimal)m_def.Fullness;
      m_Scale.Value = (decimal)m_def.Scale;
      return true;
    }

    /// <summary>Writes the values to the file named on the form; false (and a message) when that fails.</summary>
    public bool SavePlant()
    {
      m_def.SetType(m_Type.Text);
      m_def.Age = (int)m_Age.Value;
      m_def.TrunkHeight = (float)m_TrunkHeight.Value;
      m_def.Thickness = (float)m_Thickness.Value;
      m_def.Fullness = (float)m_Fullness.Value;
      m_def.Scale = (float)m_Scale.Value;
      try
      {
        using (MArXmlWriter writer = new MArXmlWriter())
        {
          if (!string.IsNullOrEmpty(m_FileName.Text) && writer.Init(m_FileName.Text) > 0 && m_def.Write(writer) > 0 && writer.Close() > 0)
            return true;
        }
      }
      catch (Exception e)
      {
        Util.PrintExceptionMessage(e);
      }
      RhUtil.RhinoApp().Print(string.Format(UI.Localization.LocalizeString("Plant not saved to \"{0}\"\n", 1264), m_FileName.Text));
      return false;
    }
  }
}
