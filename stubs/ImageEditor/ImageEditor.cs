// Stand-in for the image editor program that the plug-in starts: it opens the image it is given
// in a window. With -noui it only prints the image's size.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

static class ImageEditor
{
  /// <summary>ImageEditor.exe [-noui] [image file]</summary>
  [STAThread]
  static int Main(string[] args)
  {
    string file = args.FirstOrDefault(a => a != "-noui");
    Image image = string.IsNullOrEmpty(file) ? null : Image.FromFile(file);
    if (args.Contains("-noui"))
    {
      Console.WriteLine(image == null ? "No image" : string.Format("{0}: {1} x {2}", file, image.Width, image.Height));
      return image == null ? 1 : 0;
    }
    Form form = new Form { Text = "Image Editor - " + (file ?? "no image"), ClientSize = image?.Size ?? new Size(400, 300) };
    form.Controls.Add(new PictureBox { Dock = DockStyle.Fill, Image = image, SizeMode = PictureBoxSizeMode.Zoom });
    Application.Run(form);
    return 0;
  }
}
