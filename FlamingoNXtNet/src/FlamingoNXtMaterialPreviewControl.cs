using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using ArNxtToolkit;

namespace FlamingoNXtNet
{
  /// <summary>
  /// Renders a material preview through the engine: the material on a sphere in front of a grey
  /// background, at the control's size. Init sets the scene up, Start renders on the engine's
  /// thread, Stop ends the render (after its first complete pass), GetPreviewBitmap reads it.
  /// </summary>
  public class FlamingoNXtMaterialPreviewControl : UserControl
  {
    private MArDoc m_doc;
    private MArView m_view;
    private readonly ManualResetEvent m_first_pass = new ManualResetEvent(false);

    public bool Init(ref CFlamingoNXtArMaterials.CArMaterial mat)
    {
      Stop();
      DisposeScene();
      if (null == mat || Width <= 0 || Height <= 0)
        return false;
      m_doc = new MArDoc();
      m_doc.SetBackgroundColor(new ArNxtColor(0.5f, 0.5f, 0.5f, 1f), 0, 0);
      List<ArNxt3fPoint> verts;
      List<ArNxt3i> faces;
      Sphere(8, 16, out verts, out faces);
      if (m_doc.AddMesh(0, verts.ToArray(), faces.ToArray(), mat) < 0)
        return false;
      m_view = new MArView(m_doc);
      m_view.Eye = new ArNxt3fPoint(0f, -3.2f, 0f);
      m_view.ViewDirection = new ArNxt3fVector(0f, 1f, 0f);
      m_view.UpVector = new ArNxt3fVector(0f, 0f, 1f);
      m_view.FOV = 45f;
      m_view.SetPixelRes(Width, Height);
      m_view.RaytraceNotify += OnRaytraceNotify;
      return true;
    }

    public void Start()
    {
      m_first_pass.Reset();
      if (null != m_view)
        m_view.StartRaytracing(false);
    }

    public void Stop()
    {
      if (null == m_view || !m_view.IsRaytracing)
        return;
      m_first_pass.WaitOne(10000);
      m_view.StopRaytracing();
    }

    /// <summary>The rendered image at the control's size, or null before a render.</summary>
    public Bitmap GetPreviewBitmap()
    {
      if (null == m_view || !m_view.RaytraceImageExists)
        return null;
      Bitmap bmp = new Bitmap(Width, Height);
      ArNxtColor c = new ArNxtColor(), lum = new ArNxtColor();
      for (int y = 0; y < Height; y++)
      {
        for (int x = 0; x < Width; x++)
        {
          if (m_view.GetPixel(x, y, ref c, ref lum))
            bmp.SetPixel(x, y, Color.FromArgb(Byte(c.m_r), Byte(c.m_g), Byte(c.m_b)));  // opaque: the grey background shows
        }
      }
      return bmp;
    }

    private static int Byte(float f)
    {
      return (int)Math.Round(Math.Max(0f, Math.Min(1f, f)) * 255f);
    }

    private int OnRaytraceNotify(MArRaytraceNotify notify)
    {
      if ((int)MArRaytraceNotify.EActionType.eCompletedPass == notify.Action)
        m_first_pass.Set();
      return 1;
    }

    /// <summary>A unit sphere at the origin from stacks x slices quads, as triangles.</summary>
    private static void Sphere(int stacks, int slices, out List<ArNxt3fPoint> verts, out List<ArNxt3i> faces)
    {
      verts = new List<ArNxt3fPoint>();
      faces = new List<ArNxt3i>();
      for (int i = 0; i <= stacks; i++)
      {
        double a = Math.PI * i / stacks;
        for (int j = 0; j <= slices; j++)
        {
          double b = 2 * Math.PI * j / slices;
          verts.Add(new ArNxt3fPoint((float)(Math.Sin(a) * Math.Cos(b)), (float)(Math.Sin(a) * Math.Sin(b)), (float)Math.Cos(a)));
        }
      }
      for (int i = 0; i < stacks; i++)
      {
        for (int j = 0; j < slices; j++)
        {
          int p = i * (slices + 1) + j, q = p + slices + 1;
          faces.Add(new ArNxt3i(p, q, p + 1));
          faces.Add(new ArNxt3i(p + 1, q, q + 1));
        }
      }
    }

    private void DisposeScene()
    {
      if (null != m_view)
        m_view.Dispose();
      if (null != m_doc)
        m_doc.Dispose();
      m_view = null;
      m_doc = null;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        Stop();
        DisposeScene();
      }
      base.Dispose(disposing);
    }
  }
}
