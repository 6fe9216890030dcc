using System;
using System.Globalization;
using System.IO;
using ArNxtToolkit;

namespace FlamingoNXtNet
{
  /// <summary>
  /// Converts a plastics library: each "*.csv" file is a colour table, one plastic a line as
  /// "name,red,green,blue" (0..255). Each plastic becomes "&lt;table&gt;\&lt;name&gt;.ArMaterial" in
  /// the destination, a material of the plastic template in that colour.
  /// </summary>
  public class ConvertPlasticsForm : FlamingoNXtConvertMaterialsForm
  {
    public ConvertPlasticsForm() : base("Plastics library folder")
    {
      Text = "Convert Plastics Library";
    }

    protected override int ConvertFiles(string sSource, string sDestination)
    {
      int count = 0;
      foreach (string file in Directory.GetFiles(sSource, "*.csv"))
      {
        foreach (string line in File.ReadAllLines(file))
        {
          string[] f = line.Split(',');
          byte r, g, b;
          if (f.Length < 4 || string.IsNullOrWhiteSpace(f[0]) || !byte.TryParse(f[1].Trim(), out r) || !byte.TryParse(f[2].Trim(), out g) || !byte.TryParse(f[3].Trim(), out b))
            continue;
          CFlamingoNXtArMaterials.CArMaterial mat = new CFlamingoNXtArMaterials.CArMaterial();
          mat.Name = f[0].Trim();
          mat.Template = (int)MArMaterial.kEditorTemplate.kTemplatePlastic;
          mat.HighlightType = (int)MArMaterial.ArHighlightType.kPlastic;
          mat.Color = new ArNxtColor(r / 255f, g / 255f, b / 255f, 1f);
          if (WriteMaterial(mat, Path.Combine(sDestination, Path.GetFileNameWithoutExtension(file), mat.Name + ".ArMaterial")))
            count++;
        }
      }
      return count;
    }
  }
}
