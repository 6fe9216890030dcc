using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace FlamingoNXtNet.Hosting
{
  /// <summary>
  /// Creates and shows each form and user control of an assembly and saves its picture as a PNG file
  /// (named after the class) in OutputFolder, reporting progress and errors (e.g. a class that
  /// cannot be created without arguments) through the events.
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
        foreach (Type type in assembly.GetTypes())
        {
          if (type.IsAbstract || !(typeof(Form).IsAssignableFrom(type) || typeof(UserControl).IsAssignableFrom(type)))
            continue;
          Progress?.Invoke(type);
          try
          {
            Directory.CreateDirectory(OutputFolder);
            using (Control control = (Control)Activator.CreateInstance(type))
            using (Form host = control as Form ?? new Form { ClientSize = control.Size })
            using (Bitmap bitmap = new Bitmap(Math.Max(1, control.ClientSize.Width), Math.Max(1, control.ClientSize.Height)))
            {
              // Shown and copied from the screen: Mono's DrawToBitmap leaves the child controls out.
              if (host != control)
              {
                control.Location = Point.Empty;
                host.Controls.Add(control);
              }
              host.StartPosition = FormStartPosition.Manual;
              host.Location = Point.Empty;
              host.ShowInTaskbar = false;
              host.TopMost = true;
              host.Show();
              for (int i = 0; i < 5; i++)
              {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
              }
              using (Graphics g = Graphics.FromImage(bitmap))
                g.CopyFromScreen(control.PointToScreen(Point.Empty), Point.Empty, bitmap.Size);
              host.Close();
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
