using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ArNxtToolkit;

namespace FlamingoNXtNet
{
  /// <summary>
  /// The conversion forms' common part: a source folder, a destination folder, an overwrite option,
  /// Convert (runs Convert and shows how many files it wrote) and Close.
  /// </summary>
  public abstract class FlamingoNXtConvertMaterialsForm : FlamingoNXtBaseForm
  {
    public readonly TextBox SourceFolder = new TextBox { Width = 360 };
    public readonly TextBox DestinationFolder = new TextBox { Width = 360 };
    public readonly CheckBox OverwriteExisting = new CheckBox { Text = "Overwrite existing files", AutoSize = true };
    public readonly Label Status = new Label { AutoSize = true };
    protected readonly FlowLayoutPanel m_options = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Dock = DockStyle.Fill };

    protected FlamingoNXtConvertMaterialsForm(string sourceLabel)
    {
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MaximizeBox = MinimizeBox = false;
      StartPosition = FormStartPosition.CenterParent;
      AutoSize = true;
      AutoSizeMode = AutoSizeMode.GrowAndShrink;
      Padding = new Padding(8);
      Button convert = new Button { Text = "Convert", AutoSize = true };
      Button close = new Button { Text = "Close", AutoSize = true, DialogResult = DialogResult.Cancel };
      convert.Click += (s, e) => Convert();
      CancelButton = close;
      FlowLayoutPanel buttons = new FlowLayoutPanel { AutoSize = true };
      buttons.Controls.AddRange(new Control[] { convert, close });
      m_options.Controls.AddRange(new Control[] { new Label { Text = sourceLabel, AutoSize = true }, SourceFolder,
        new Label { Text = "Destination folder", AutoSize = true }, DestinationFolder, OverwriteExisting });
      Controls.Add(m_options);
      Controls.Add(new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Dock = DockStyle.Bottom, Controls = { buttons, Status } });
    }

    /// <summary>Writes the material files; returns how many.</summary>
    public int Convert()
    {
      int count = 0;
      if (!Directory.Exists(SourceFolder.Text) || string.IsNullOrEmpty(DestinationFolder.Text))
        Status.Text = "Source or destination folder not found";
      else
        Status.Text = string.Format("{0} material files written", count = ConvertFiles(SourceFolder.Text, DestinationFolder.Text));
      return count;
    }

    protected abstract int ConvertFiles(string sSource, string sDestination);

    /// <summary>Writes mat to sFile (making its folder), unless the file exists and may not be overwritten.</summary>
    protected bool WriteMaterial(CFlamingoNXtArMaterials.CArMaterial mat, string sFile)
    {
      if (File.Exists(sFile) && !OverwriteExisting.Checked)
        return false;
      Directory.CreateDirectory(Path.GetDirectoryName(sFile));
      if (Guid.Empty == mat.ID)
        mat.ID = Guid.NewGuid();
      return mat.Export(sFile);
    }
  }

  /// <summary>
  /// Converts a legacy material library: each "*.mat" file (a material in the toolkit's plain XML,
  /// without ID or preview) becomes an ".ArMaterial" file of the same name, in the same sub folder
  /// of the destination.
  /// </summary>
  public class ConvertLegacyMaterialLibraryForm : FlamingoNXtConvertMaterialsForm
  {
    public readonly CheckBox IncludeSubFolders = new CheckBox { Text = "Include sub folders", AutoSize = true, Checked = true };

    public ConvertLegacyMaterialLibraryForm() : base("Legacy material library folder")
    {
      Text = "Convert Legacy Materials";
      m_options.Controls.Add(IncludeSubFolders);
    }

    protected override int ConvertFiles(string sSource, string sDestination)
    {
      int count = 0;
      SearchOption so = IncludeSubFolders.Checked ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
      foreach (string file in Directory.GetFiles(sSource, "*.mat", so))
      {
        string sub = Path.GetDirectoryName(Path.GetFullPath(file)).Substring(Path.GetFullPath(sSource).TrimEnd(Path.DirectorySeparatorChar).Length).TrimStart(Path.DirectorySeparatorChar);
        CFlamingoNXtArMaterials.CArMaterial mat = new CFlamingoNXtArMaterials.CArMaterial();
        using (MArXmlReader reader = new MArXmlReader())
        {
          if (reader.Init(file) < 1 || mat.Read(reader, null) < 1)
            continue;
        }
        if (string.IsNullOrEmpty(mat.Name))
          mat.Name = Path.GetFileNameWithoutExtension(file);
        if (WriteMaterial(mat, Path.Combine(sDestination, sub, Path.GetFileNameWithoutExtension(file) + ".ArMaterial")))
          count++;
      }
      return count;
    }
  }
}
