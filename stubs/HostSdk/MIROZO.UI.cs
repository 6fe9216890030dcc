// Stand-in for the host CAD program's SDK: user interface helpers (namespace MIROZO.UI): device
// independent bitmaps, a pixel iterator, dock bars.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace MIROZO.UI
{
  /// <summary>Pixel buffer, RGBA bytes; row 0 is the bottom row (as in a bottom-up DIB).</summary>
  public class MRhinoUiDib : IDisposable
  {
    private byte[] m_bits;
    private int m_width, m_height, m_depth;

    public MRhinoUiDib() { }
    public MRhinoUiDib(int width, int height, int depth) { Create(width, height, depth); }

    public bool Create(int width, int height, int depth)
    {
      if (width <= 0 || height <= 0) return false;
      m_width = width; m_height = height; m_depth = depth;
      m_bits = new byte[width * height * 4];
      return true;
    }

    public int Width() { return m_width; }
    public int Height() { return m_height; }
    public int ColorDepth() { return m_depth; }

    private int Offset(int x, int y) { return null == m_bits || x < 0 || y < 0 || x >= m_width || y >= m_height ? -1 : (y * m_width + x) * 4; }

    public bool GetPixel(int x, int y, ref float r, ref float g, ref float b)
    {
      float a = 0;
      return GetPixel(x, y, ref r, ref g, ref b, ref a);
    }

    /// <summary>Channels as 0..1.</summary>
    public bool GetPixel(int x, int y, ref float r, ref float g, ref float b, ref float a)
    {
      int i = Offset(x, y);
      if (i < 0) return false;
      r = m_bits[i] / 255f; g = m_bits[i + 1] / 255f; b = m_bits[i + 2] / 255f; a = m_bits[i + 3] / 255f;
      return true;
    }

    public bool SetPixel(int x, int y, float r, float g, float b, float a)
    {
      int i = Offset(x, y);
      if (i < 0) return false;
      Func<float, byte> c = v => (byte)Math.Round(255 * Math.Max(0f, Math.Min(1f, v)));
      m_bits[i] = c(r); m_bits[i + 1] = c(g); m_bits[i + 2] = c(b); m_bits[i + 3] = c(a);
      return true;
    }

    internal byte[] Bits { get { return m_bits; } }

    /// <summary>The image top-down, alpha dropped for 24-bit buffers.</summary>
    public Bitmap ToBitmap()
    {
      Bitmap bmp = new Bitmap(m_width, m_height, PixelFormat.Format32bppArgb);
      BitmapData data = bmp.LockBits(new Rectangle(0, 0, m_width, m_height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
      byte[] row = new byte[m_width * 4];
      for (int y = 0; y < m_height; y++)
      {
        for (int x = 0; x < m_width; x++)
        {
          int i = Offset(x, m_height - 1 - y);
          row[x * 4] = m_bits[i + 2]; row[x * 4 + 1] = m_bits[i + 1]; row[x * 4 + 2] = m_bits[i];
          row[x * 4 + 3] = m_depth == 32 ? m_bits[i + 3] : (byte)255;
        }
        Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, row.Length);
      }
      bmp.UnlockBits(data);
      return bmp;
    }

    public bool SaveBmp(string path)
    {
      if (null == m_bits) return false;
      using (Bitmap bmp = ToBitmap()) bmp.Save(path, ImageFormat.Bmp);
      return true;
    }

    public void Dispose() { m_bits = null; m_width = m_height = 0; }
  }

  /// <summary>Calls ProcessPixel for every pixel and writes the result back.</summary>
  public class MRhinoUiDibTrueColorIterator
  {
    private readonly MRhinoUiDib m_dib;

    public MRhinoUiDibTrueColorIterator(MRhinoUiDib dib) { m_dib = dib; }

    protected virtual void ProcessPixel(int x, int y, ref byte r, ref byte g, ref byte b, ref byte a) { }

    public void Iterate()
    {
      byte[] bits = m_dib.Bits;
      if (null == bits) return;
      for (int y = 0; y < m_dib.Height(); y++)
        for (int x = 0; x < m_dib.Width(); x++)
        {
          int i = (y * m_dib.Width() + x) * 4;
          ProcessPixel(x, y, ref bits[i], ref bits[i + 1], ref bits[i + 2], ref bits[i + 3]);
        }
    }
  }

  /// <summary>A dockable panel: shown by the manager in a tool window.</summary>
  public class MRhinoUiDockBar
  {
    internal Form m_form;

    public MRhinoUiDockBar(Guid id, string name, Control content) { DockBarID = id; Name = name; Content = content; }

    public Guid DockBarID { get; }
    public string Name { get; }
    public Control Content { get; }

    /// <summary>Moves the bar's window back inside the screen's working area.</summary>
    public void ForceOnScreen()
    {
      if (null == m_form) return;
      Rectangle wa = Screen.FromControl(m_form).WorkingArea, r = m_form.Bounds;
      m_form.Location = new Point(Math.Max(wa.Left, Math.Min(r.Left, wa.Right - r.Width)), Math.Max(wa.Top, Math.Min(r.Top, wa.Bottom - r.Height)));
    }
  }

  public static class MRhinoDockBarManager
  {
    private static readonly Dictionary<Guid, MRhinoUiDockBar> m_bars = new Dictionary<Guid, MRhinoUiDockBar>();

    public static void CreateDockBar(MRhinoUiDockBar bar) { m_bars[bar.DockBarID] = bar; }

    public static MRhinoUiDockBar FindDockBar(Guid id)
    {
      MRhinoUiDockBar bar;
      return m_bars.TryGetValue(id, out bar) ? bar : null;
    }

    /// <summary>Shows the bar's content in a non-modal window (closing it only hides it), or hides it.</summary>
    public static bool ShowDockBar(Guid id, bool bShow, bool bDelay)
    {
      MRhinoUiDockBar bar = FindDockBar(id);
      if (null == bar) return false;
      if (bShow)
      {
        if (null == bar.m_form)
        {
          Form f = new Form { Text = bar.Name, FormBorderStyle = FormBorderStyle.SizableToolWindow, ShowInTaskbar = false };
          if (null != bar.Content)
          {
            bar.Content.Dock = DockStyle.Fill;
            f.Controls.Add(bar.Content);
          }
          f.FormClosing += (s, e) => { if (CloseReason.UserClosing == e.CloseReason) { e.Cancel = true; f.Hide(); } };
          bar.m_form = f;
        }
        bar.m_form.Show();
      }
      else if (null != bar.m_form) bar.m_form.Hide();
      return true;
    }

    public static bool IsDockBarVisible(Guid id)
    {
      MRhinoUiDockBar bar = FindDockBar(id);
      return null != bar && null != bar.m_form && bar.m_form.Visible;
    }

    public static void RecalcLayout() { }
  }
}
