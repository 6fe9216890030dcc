using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ArNxtToolkit;
using MIROZO.OpenNURBS;
using MIROZO.Rhino;

namespace FlamingoNXtNet
{
  public static partial class Util
  {
    /// <summary>The transform as the engine's row-major matrix (both act on points as columns).</summary>
    public static ArNxt4x4fMatrix ArNxt4x4fMatrixFromOnXform(IOnXform xform)
    {
      ArNxt4x4fMatrix m = ArNxt4x4fMatrix.Identity();
      for (int row = 0; row < 4; row++)
      {
        for (int col = 0; col < 4; col++)
          m[row, col] = (float)xform[row, col];
      }
      return m;
    }

    public static void GetObjectRenderMeshes(IRhinoObject obj, out IOnMesh[] meshes)
    {
      meshes = null;
      if (null != obj)
        obj.GetMeshes(IOn.mesh_type.render_mesh, out meshes);
    }

    /// <summary>Whether an object without render meshes renders all the same: a plant does, from its definition.</summary>
    public static bool ObjectIsRenderable(IRhinoObject obj)
    {
      return null != obj && null != FlamingoNXtOnUserData<CFlamingoNXtPlantOnUserData>.GetAttributeUserData(obj);
    }

    /// <summary>Saves in the format the file's extension names (PNG for others).</summary>
    public static void SaveBitmap(Bitmap bitmap, string filename)
    {
      ImageFormat format;
      switch (Path.GetExtension(filename).ToLowerInvariant())
      {
        case ".bmp": format = ImageFormat.Bmp; break;
        case ".jpg": case ".jpeg": format = ImageFormat.Jpeg; break;
        case ".tif": case ".tiff": format = ImageFormat.Tiff; break;
        default: format = ImageFormat.Png; break;
      }
      bitmap.Save(filename, format);
    }

    /// <summary>Milliseconds as hours, minutes, seconds and milliseconds.</summary>
    public static void FomatElapsedTime(uint uMilliseconds, out uint hrs, out uint min, out uint sec, out uint msc)
    {
      hrs = uMilliseconds / 3600000;
      min = uMilliseconds / 60000 % 60;
      sec = uMilliseconds / 1000 % 60;
      msc = uMilliseconds % 1000;
    }

    public static void GarbageCollect()
    {
      GarbageCollect(true);
    }
  }
}
