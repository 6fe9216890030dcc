using System;
using ArNxtToolkit;
using MIROZO.OpenNURBS;

namespace FlamingoNXtNet
{
  /// <summary>
  /// A decal as the plug-in places it. Planar: Location is the image's lower left corner, XAxis
  /// its width and YAxis its height vector. Cylindrical and spherical: Location is the centre,
  /// XAxis points from it to the image's start (its length is the radius), YAxis is the axis (its
  /// length is the image's height) and ZScale the angle in radians the image spans around it.
  /// </summary>
  public class FlamingoNXtArDecal : MArDecal
  {
    public enum kMapping
    {
      FLM_PLANAR = 0,
      FLM_CYLINDRICAL = 1,
      FLM_SPHERICAL = 2,
      FLM_INVALID_MAPPING = 3
    };

    public FlamingoNXtArDecal()
    {
      Projection = (int)kMapping.FLM_PLANAR;
      Strength = 1.0f;
      XScale = 1.0f;
      YScale = 1.0f;
    }

    public FlamingoNXtArDecal(MArDecal src)
    {
      CopyFrom(src);
    }

    /// <summary>Copies the image, the values and the placement of src.</summary>
    public void FlamingoCopyFrom(MArDecal src)
    {
      CopyFrom(src);
    }

    public void SetPlanarFrame(On3dPoint origin, On3dVector width, On3dVector height)
    {
      Projection = (int)kMapping.FLM_PLANAR;
      Location = ToPoint(origin);
      XAxis = ToVector(width);
      YAxis = ToVector(height);
    }

    public void SetCylinder(On3dPoint center, On3dVector vStart, On3dVector vEnd, double radius, On3dVector vUp)
    {
      SetRound(kMapping.FLM_CYLINDRICAL, center, vStart, vEnd, radius, vUp);
    }

    public void SetSpherical(On3dPoint center, On3dVector vStart, On3dVector vEnd, double radius, On3dVector vUp)
    {
      SetRound(kMapping.FLM_SPHERICAL, center, vStart, vEnd, radius, vUp);
    }

    private void SetRound(kMapping mapping, On3dPoint center, On3dVector vStart, On3dVector vEnd, double radius, On3dVector vUp)
    {
      On3dVector start = new On3dVector(vStart);
      start.Unitize();
      On3dVector axis = new On3dVector(vUp);
      axis.Unitize();
      double angle = Math.Atan2(On3dVector.Dot(On3dVector.Cross(vStart, vEnd), axis), On3dVector.Dot(vStart, vEnd));
      if (angle <= 0.0)
        angle += 2.0 * Math.PI;

      Projection = (int)mapping;
      Location = ToPoint(center);
      XAxis = ToVector(start * radius);
      YAxis = ToVector(vUp);
      ZScale = (float)angle;
    }

    private static ArNxt3fPoint ToPoint(IOn3dPoint p) { return new ArNxt3fPoint((float)p.x, (float)p.y, (float)p.z); }
    private static ArNxt3fVector ToVector(IOn3dVector v) { return new ArNxt3fVector((float)v.x, (float)v.y, (float)v.z); }
  }
}
