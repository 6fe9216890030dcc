using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using ArNxtToolkit;
using MIROZO.Rhino;

namespace FlamingoNXtNet
{
  /// <summary>
  /// The engine view a render raytraces. It stops the raytrace at the render constraints (the
  /// render window constraints for a render into a host view): a constraint value holds bit 2 for
  /// the time limit (milliseconds) and bit 4 for the pass limit. It gives its image as bitmaps.
  /// </summary>
  public class CFlamingoNXtArView : MArView
  {
    public const int kTimeConstraint = 2;
    public const int kPassConstraint = 4;

    private volatile int m_iPasses;
    private volatile bool m_bConstraintReached;
    private uint m_uElapsed;

    /// <summary>Whether a user follows the render (false in scripts, batch and automated renders).</summary>
    public static bool IsInteractive { get; set; } = true;
    public static int RenderConstraint { get; set; }
    public static uint RenderConstraintTime { get; set; }
    public static uint RenderConstraintPasses { get; set; }
    public static int RenderWindowConstraint { get; set; }
    public static uint RenderWindowConstraintTime { get; set; }
    public static uint RenderWindowConstraintPasses { get; set; }

    public CFlamingoNXtArView(CFlamingoNXtArDoc doc)
      : base(doc)
    {
      RaytraceNotify += CheckConstraints;
    }

    /// <summary>True when the view renders into a host view: the render window constraints apply.</summary>
    public bool RenderWindowView { get; set; }

    /// <summary>Passes completed since the raytrace started.</summary>
    public int Passes { get { return m_iPasses; } }

    /// <summary>Milliseconds since the raytrace started, at its last notification.</summary>
    public uint Elapsed { get { return m_uElapsed; } }

    /// <summary>True once a time or pass limit stopped the raytrace.</summary>
    public bool RenderConstraintReached { get { return m_bConstraintReached; } }

    public new int StartRaytracing(bool bSynchronous)
    {
      m_iPasses = 0;
      m_uElapsed = 0;
      m_bConstraintReached = false;
      return base.StartRaytracing(bSynchronous);
    }

    /// <summary>Counts the passes and stops the raytrace (returns 0) once a constraint is reached.</summary>
    private int CheckConstraints(MArRaytraceNotify notify)
    {
      if ((int)MArRaytraceNotify.EActionType.eCompletedPass == notify.Action)
        m_iPasses++;
      m_uElapsed = notify.Elapsed;
      int constraint = RenderWindowView ? RenderWindowConstraint : RenderConstraint;
      uint time = RenderWindowView ? RenderWindowConstraintTime : RenderConstraintTime;
      uint passes = RenderWindowView ? RenderWindowConstraintPasses : RenderConstraintPasses;
      if ((0 != (constraint & kTimeConstraint) && time > 0 && notify.Elapsed >= time) ||
          (0 != (constraint & kPassConstraint) && passes > 0 && m_iPasses >= passes))
        m_bConstraintReached = true;
      return m_bConstraintReached ? 0 : 1;
    }

    /// <summary>
    /// The image as a new bitmap: 32 bits with the alpha channel when asked, else 24 bits. A
    /// histogram, when given, gets the pixel count of each grey level. Null before an image exists.
    /// </summary>
    public Bitmap MakeBitmapEx(bool bIncludeAlpha, ref long[] histogram)
    {
      int w = 0, h = 0;
      Resolution(ref w, ref h);
      if (w <= 0 || h <= 0)
        return null;
      Bitmap bitmap = new Bitmap(w, h, bIncludeAlpha ? PixelFormat.Format32bppArgb : PixelFormat.Format24bppRgb);
      if (PopulateBitmapEx(ref bitmap, ref histogram))
        return bitmap;
      bitmap.Dispose();
      return null;
    }

    /// <summary>Writes the image into the bitmap (24 or 32 bits, scaled to its size) and counts the histogram.</summary>
    public bool PopulateBitmapEx(ref Bitmap bitmap, ref long[] histogram)
    {
      if (null == bitmap)
        return false;
      int bits = 32 == Image.GetPixelFormatSize(bitmap.PixelFormat) ? 32 : 24, w = bitmap.Width, h = bitmap.Height;
      using (MArDibSection dib = new MArDibSection(w, h, bits))
      {
        if (!DisplayRaytracingInDibSection(dib, true))
          return false;
        if (null != histogram)
          Array.Clear(histogram, 0, histogram.Length);
        BitmapData data = bitmap.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly,
          32 == bits ? PixelFormat.Format32bppArgb : PixelFormat.Format24bppRgb);
        byte[] row = new byte[dib.Linelen];
        for (int y = 0; y < h; y++)
        {
          // The DIB's rows run bottom-up, the bitmap's top-down.
          Marshal.Copy(dib.Bits + (h - 1 - y) * dib.Linelen, row, 0, row.Length);
          Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, Math.Min(row.Length, Math.Abs(data.Stride)));
          for (int x = 0; null != histogram && x < w; x++)
          {
            int i = x * bits / 8;
            histogram[Math.Min(histogram.Length - 1, (int)(0.11f * row[i] + 0.59f * row[i + 1] + 0.30f * row[i + 2]))]++;
          }
        }
        bitmap.UnlockBits(data);
      }
      return true;
    }

    public void GetPixelLuminance(int x, int y, ref ArNxtColor luminance)
    {
      ArNxtColor color = new ArNxtColor();
      GetPixel(x, y, ref color, ref luminance);
    }

    /// <summary>The engine stand-in keeps no depth or material per pixel: always -1 (nothing known).</summary>
    public int PixelDistanceAndMaterial(int x, int y, ref float fDistance, ref int iMaterialId)
    {
      return -1;
    }

    /// <summary>The image in a host bitmap of the view's size (32 or 24 bits).</summary>
    public bool MakeRhinoDib(ref MRhinoDib dib, bool b32BitDib)
    {
      int w = 0, h = 0;
      Resolution(ref w, ref h);
      if (null == dib || !dib.Create(w, h, b32BitDib ? 32 : 24))
        return false;
      ArNxtColor c = new ArNxtColor(), l = new ArNxtColor();
      for (int y = 0; y < h; y++)
      {
        for (int x = 0; x < w && GetPixel(x, y, ref c, ref l); x++)
          dib.SetPixel(x, h - 1 - y, c.m_r, c.m_g, c.m_b, c.m_a);
      }
      return true;
    }
  }
}
