using System;
using System.Collections.Generic;
using FlamingoNXtNet.RDK;

namespace PostProcess
{
  /// <summary>
  /// A post-process effect on a render's image. The PPID_* ids name the image's channels; they are
  /// the host render window's channel ids.
  /// </summary>
  public class PostProcessPlugIn
  {
    public static readonly Guid PPID_RED = IRhRdkRenderWindow.Channel.Red;
    public static readonly Guid PPID_GREEN = IRhRdkRenderWindow.Channel.Green;
    public static readonly Guid PPID_BLUE = IRhRdkRenderWindow.Channel.Blue;
    public static readonly Guid PPID_ALPHA_TRANSPARENCY = IRhRdkRenderWindow.Channel.Alpha;
    public static readonly Guid PPID_LUMINANCE_RED = IRhRdkRenderWindow.Channel.LuminanceRed;
    public static readonly Guid PPID_LUMINANCE_GREEN = IRhRdkRenderWindow.Channel.LuminanceGreen;
    public static readonly Guid PPID_LUMINANCE_BLUE = IRhRdkRenderWindow.Channel.LuminanceBlue;
    public static readonly Guid PPID_DISTANCE_FROM_CAMERA = IRhRdkRenderWindow.Channel.DistanceFromCamera;
    public static readonly Guid PPID_MATERIAL_IDS = IRhRdkRenderWindow.Channel.MaterialIds;
    public static readonly Guid PPID_OBJECT_IDS = IRhRdkRenderWindow.Channel.ObjectIds;
    public static readonly Guid PPID_WIREFRAME = IRhRdkRenderWindow.Channel.Wireframe;

    public PostProcessPlugIn() { }

    public PostProcessPlugIn(RDKImage image)
    {
      Image = image;
    }

    /// <summary>The image the effect works on.</summary>
    public RDKImage Image { get; set; }
    public int Width { get { return null == Image ? 0 : Image.Width; } }
    public int Height { get { return null == Image ? 0 : Image.Height; } }

    /// <summary>The largest red, green or blue luminance of the image's pixels.</summary>
    public double GetMaxLuminance()
    {
      Guid[] ids = { PPID_LUMINANCE_RED, PPID_LUMINANCE_GREEN, PPID_LUMINANCE_BLUE };
      float[] v = new float[3];
      double max = 0.0;
      for (int y = 0; y < Height; y++)
      {
        for (int x = 0; x < Width; x++)
        {
          if (Image.GetChannelValues(ref ids, x, y, ref v, 3))
            max = Math.Max(max, Math.Max(v[0], Math.Max(v[1], v[2])));
        }
      }
      return max;
    }

    /// <summary>Applies the effect to Image; the base effect leaves it as it is.</summary>
    public virtual void ProcessImage() { }
  }

  /// <summary>The effects applied, in order, to a render's image.</summary>
  public class PostProcessList : List<PostProcessPlugIn>, IDisposable
  {
    public RDKImage Image { get; set; }

    public void CopyFrom(PostProcessList src)
    {
      Clear();
      if (null != src)
        AddRange(src);
    }

    public void ProcessImage()
    {
      foreach (PostProcessPlugIn p in this)
      {
        p.Image = Image;
        p.ProcessImage();
      }
    }

    public void Dispose()
    {
      if (null != Image)
        Image.Dispose();
      Image = null;
      Clear();
    }
  }

  /// <summary>The document's post-process lists; renders use the current one.</summary>
  public class PostProcessListTable : List<PostProcessList>
  {
    public int CurrentIndex { get; set; }

    public PostProcessList Current
    {
      get { return CurrentIndex >= 0 && CurrentIndex < Count ? this[CurrentIndex] : null; }
    }
  }
}
