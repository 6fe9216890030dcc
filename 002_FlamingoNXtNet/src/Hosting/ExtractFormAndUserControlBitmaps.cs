using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace FlamingoNXtNet.Hosting
{
  /// <summary>
  /// Draws each form and user control of an assembly that has a resx resource into a PNG file
  /// (named after the class) in OutputFolder, reporting progress and errors through the events.
  /// </summary>
  public class ExtractFormAndUserControlBitmaps
  {
    public delegate void ErrorCreatingClassEvent(string s, Exception e);
    public delegate void GeneralExceptionEvent(Exception e);
    public delegate void ProgressEvent(Type type);

    public event ErrorCreatingClassEvent ErrorCreatingClass;
    public event GeneralExceptionEvent GeneralException;
    public event ProgressEvent Progress;

    public string OutputFolder { get; set; } = Path.Combine(Path.GetTempPath(), "FlamingoNXtForms");

    public void ExtractResxBitmaps(Assembly assembly)
    {
      try
      {
        string[] resources = assembly.GetManifestResourceNames();
        foreach (Type type in assembly.GetTypes())
        {
          if (type.IsAbstract || !(typeof(Form).IsAssignableFrom(type) || typeof(UserControl).IsAssignableFrom(type))
              || null == type.GetConstructor(Type.EmptyTypes) || !resources.Contains(type.FullName + ".resources"))
            continue;
          Progress?.Invoke(type);
          try
          {
            Directory.CreateDirectory(OutputFolder);
            using (Control control = (Control)Activator.CreateInstance(type))
            using (Bitmap bitmap = new Bitmap(Math.Max(1, control.Width), Math.Max(1, control.Height)))
            {
              control.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
              bitmap.Save(Path.Combine(OutputFolder, type.Name + ".png"), ImageFormat.Png);
            }
          }
          catch (Exception e)
          {
            ErrorCreatingClass?.Invoke(type.FullName, e);
          }
        }
      }
      catch (Exception e)
      {
        GeneralException?.Invoke(e);
      }
    }
  }
}
