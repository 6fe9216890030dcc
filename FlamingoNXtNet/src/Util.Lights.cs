using System;
using FlamingoNXtNet.Lighting;
using MIROZO.OpenNURBS;
using MIROZO.Rhino;

namespace FlamingoNXtNet
{
  public static partial class Util
  {
    public static double DegreeToRadian(double degrees)
    {
      return degrees * Math.PI / 180.0;
    }

    public static double RadianToDegree(double radians)
    {
      return radians * 180.0 / Math.PI;
    }

    /// <summary>The angle between two vectors in radians (0 to pi); 0 when one is zero.</summary>
    public static double ON_3dVectorAngle(IOn3dVector a, IOn3dVector b)
    {
      double len = new On3dVector(a).Length() * new On3dVector(b).Length();
      if (len <= 0.0)
        return 0.0;
      return Math.Acos(Math.Max(-1.0, Math.Min(1.0, On3dVector.Dot(a, b) / len)));
    }

    /// <summary>The light user data of a tagged object, or null.</summary>
    public static CFlamingoNXtLightUserData GetLightUserData(IRhinoObject obj)
    {
      CFlamingoNXtLightUserData ud = new CFlamingoNXtLightUserData();
      return new CFlamingoNXtParseXMLString().ParseUserData(obj, ud) ? ud : null;
    }

    public static CFlamingoNXtLightUserData GetLightUserData(IRhinoObjRef obj_ref)
    {
      return null == obj_ref ? null : GetLightUserData(obj_ref.Object());
    }

    /// <summary>Writes the user data's XML string under its tag into the object's attributes.</summary>
    public static bool AttachUserData(IRhinoObjRef obj_ref, IFlamingoNXtUserData ud)
    {
      IRhinoObject obj = null == obj_ref ? null : obj_ref.Object();
      if (null == obj || null == ud || null == obj.Document())
        return false;
      MRhinoObjectAttributes attrs = new MRhinoObjectAttributes(obj.Attributes());
      attrs.SetUserString(ud.XMLTag(), ud.XMLString());
      return obj.Document().ModifyObjectAttributes(obj_ref, attrs);
    }

    /// <summary>
    /// A mesh showing a light: a unit octahedron around a point light, a cone of length 1 from a
    /// spot (its spot angle) or directional light (a narrow one) along its direction; null for a
    /// light without a valid location or direction.
    /// </summary>
    public static OnMesh MeshFromOnLight(IOnLight light)
    {
      if (null == light || !light.Location().IsValid())
        return null;
      On3dPoint p = light.Location();
      OnMesh mesh = new OnMesh();
      if (IOn.light_style.point_light == light.Style())
      {
        double[,] v = { { 0.5, 0, 0 }, { -0.5, 0, 0 }, { 0, 0.5, 0 }, { 0, -0.5, 0 }, { 0, 0, 0.5 }, { 0, 0, -0.5 } };
        int[,] f = { { 0, 2, 4 }, { 2, 1, 4 }, { 1, 3, 4 }, { 3, 0, 4 }, { 2, 0, 5 }, { 1, 2, 5 }, { 3, 1, 5 }, { 0, 3, 5 } };
        for (int i = 0; i < 6; i++)
          mesh.SetVertex(i, p.x + v[i, 0], p.y + v[i, 1], p.z + v[i, 2]);
        for (int i = 0; i < 8; i++)
          mesh.SetTriangle(i, f[i, 0], f[i, 1], f[i, 2]);
        return mesh;
      }
      On3dVector dir = light.Direction();
      if (!dir.Unitize())
        return null;
      double radius = IOn.light_style.spot_light == light.Style() ? Math.Tan(Math.Min(light.SpotAngleRadians(), 1.4)) : 0.1;
      OnPlane plane = new OnPlane(p + dir, dir);
      mesh.SetVertex(0, p.x, p.y, p.z);
      mesh.SetVertex(1, plane.origin.x, plane.origin.y, plane.origin.z);
      for (int i = 0; i < 8; i++)
      {
        On3dVector x = plane.xaxis * radius;
        x.Rotate(i * Math.PI / 4.0, dir);
        On3dPoint q = plane.origin + x;
        mesh.SetVertex(i + 2, q.x, q.y, q.z);
      }
      for (int i = 0; i < 8; i++)
      {
        mesh.SetTriangle(2 * i, 0, (i + 1) % 8 + 2, i + 2);
        mesh.SetTriangle(2 * i + 1, 1, i + 2, (i + 1) % 8 + 2);
      }
      return mesh;
    }
  }
}
