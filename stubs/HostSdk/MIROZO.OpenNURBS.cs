// Stand-in for the host CAD program's SDK: geometry kernel types (namespace MIROZO.OpenNURBS):
// points, vectors, planes, transforms, meshes, materials, lights, user data.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using MIROZO.OpenNURBS.ValueTypes;

namespace MIROZO.OpenNURBS.ValueTypes
{
  /// <summary>A 4x4 matrix by value (row major).</summary>
  public struct Xform
  {
    private double[] m;

    public double this[int row, int col]
    {
      get { return null == m ? 0.0 : m[row * 4 + col]; }
      set { if (null == m) m = new double[16]; m[row * 4 + col] = value; }
    }

    public static Xform Identity
    {
      get
      {
        Xform x = new Xform();
        for (int i = 0; i < 4; i++) x[i, i] = 1.0;
        return x;
      }
    }
  }
}

namespace MIROZO.OpenNURBS
{
  /// <summary>Base of the kernel classes; holds the shared enums.</summary>
  public class IOn
  {
    public enum mesh_type { default_mesh = 0, render_mesh = 1, render = 1, analysis_mesh = 2, preview_mesh = 3, any_mesh = 5 }
    public enum object_type { unknown_object_type = 0, point_object = 1, mesh_object = 32, light_object = 256, instance_reference = 4096 }
    public enum object_material_source { material_from_layer = 0, material_from_object = 1, material_from_parent = 2 }
    public enum light_style { point_light = 0, spot_light = 1, directional_light = 2 }
  }

  public class OnObject : IOn
  {
  }

  public interface IOn3dPoint
  {
    double x { get; }
    double y { get; }
    double z { get; }
  }

  public interface IOn3dVector
  {
    double x { get; }
    double y { get; }
    double z { get; }
  }

  public class On3dPoint : IOn3dPoint
  {
    public double x, y, z;

    public On3dPoint() { }
    public On3dPoint(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
    public On3dPoint(IOn3dPoint p) : this(p.x, p.y, p.z) { }

    double IOn3dPoint.x { get { return x; } }
    double IOn3dPoint.y { get { return y; } }
    double IOn3dPoint.z { get { return z; } }

    public bool IsValid() { return On3dVector.Finite(x, y, z); }

    public static On3dVector operator -(On3dPoint a, IOn3dPoint b) { return new On3dVector(a.x - b.x, a.y - b.y, a.z - b.z); }
    public static On3dPoint operator +(On3dPoint a, On3dVector b) { return new On3dPoint(a.x + b.x, a.y + b.y, a.z + b.z); }

    public override string ToString() { return FormattableString.Invariant($"{x},{y},{z}"); }
  }

  public class On3dVector : IOn3dVector
  {
    public double x, y, z;

    public On3dVector() { }
    public On3dVector(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
    public On3dVector(IOn3dVector v) : this(v.x, v.y, v.z) { }

    double IOn3dVector.x { get { return x; } }
    double IOn3dVector.y { get { return y; } }
    double IOn3dVector.z { get { return z; } }

    internal static bool Finite(double x, double y, double z)
    {
      return !double.IsNaN(x + y + z) && !double.IsInfinity(x + y + z);
    }

    public bool IsValid() { return Finite(x, y, z); }
    public double Length() { return Math.Sqrt(x * x + y * y + z * z); }

    public bool Unitize()
    {
      double l = Length();
      if (l <= 0.0 || !IsValid()) return false;
      x /= l; y /= l; z /= l;
      return true;
    }

    public static double Dot(IOn3dVector a, IOn3dVector b) { return a.x * b.x + a.y * b.y + a.z * b.z; }

    public static On3dVector Cross(IOn3dVector a, IOn3dVector b)
    {
      return new On3dVector(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    }

    /// <summary>Rotates about the axis through the origin (Rodrigues' formula).</summary>
    public bool Rotate(double angle, IOn3dVector axis)
    {
      On3dVector k = new On3dVector(axis);
      if (!k.Unitize()) return false;
      double c = Math.Cos(angle), s = Math.Sin(angle), d = Dot(k, this);
      On3dVector kx = Cross(k, this);
      x = x * c + kx.x * s + k.x * d * (1 - c);
      y = y * c + kx.y * s + k.y * d * (1 - c);
      z = z * c + kx.z * s + k.z * d * (1 - c);
      return true;
    }

    public static On3dVector operator *(On3dVector v, double d) { return new On3dVector(v.x * d, v.y * d, v.z * d); }
    public static On3dVector operator *(double d, On3dVector v) { return v * d; }
    public static On3dVector operator +(On3dVector a, On3dVector b) { return new On3dVector(a.x + b.x, a.y + b.y, a.z + b.z); }
    public static On3dVector operator -(On3dVector a, On3dVector b) { return new On3dVector(a.x - b.x, a.y - b.y, a.z - b.z); }
  }

  public struct On3fPoint
  {
    public float x, y, z;
    public On3fPoint(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
  }

  /// <summary>Growable array with the kernel's Count() method.</summary>
  public class OnArray<T> : IEnumerable<T>
  {
    protected readonly List<T> m_items = new List<T>();

    public int Count() { return m_items.Count; }
    public T this[int i] { get { return m_items[i]; } set { m_items[i] = value; } }
    public void Append(T item) { m_items.Add(item); }
    public void Empty() { m_items.Clear(); }
    public IEnumerator<T> GetEnumerator() { return m_items.GetEnumerator(); }
    IEnumerator IEnumerable.GetEnumerator() { return m_items.GetEnumerator(); }
  }

  public class On3dPointArray : OnArray<On3dPoint> { }
  public class On3fPointArray : OnArray<On3fPoint> { }
  public class OnMeshFaceArray : OnArray<OnMeshFace> { }

  /// <summary>Mesh face: four vertex indexes; a triangle repeats its third index.</summary>
  public class OnMeshFace
  {
    public int[] vi = new int[4];
    public bool IsTriangle() { return vi[2] == vi[3]; }
  }

  public class OnBoundingBox
  {
    public On3dPoint m_min, m_max;

    public OnBoundingBox() { Destroy(); }
    public OnBoundingBox(IOn3dPoint min, IOn3dPoint max) { m_min = new On3dPoint(min); m_max = new On3dPoint(max); }

    public On3dPoint Min() { return new On3dPoint(m_min); }
    public On3dPoint Max() { return new On3dPoint(m_max); }
    public bool IsValid() { return m_min.IsValid() && m_max.IsValid() && m_min.x <= m_max.x && m_min.y <= m_max.y && m_min.z <= m_max.z; }
    public void Destroy() { m_min = new On3dPoint(1, 0, 0); m_max = new On3dPoint(-1, 0, 0); }
    public On3dPoint Center() { return new On3dPoint((m_min.x + m_max.x) / 2, (m_min.y + m_max.y) / 2, (m_min.z + m_max.z) / 2); }
    public On3dVector Diagonal() { return m_max - m_min; }

    public On3dPoint Corner(int x, int y, int z)
    {
      return new On3dPoint(x != 0 ? m_max.x : m_min.x, y != 0 ? m_max.y : m_min.y, z != 0 ? m_max.z : m_min.z);
    }

    public void Set(IOn3dPoint p, bool bGrowBox)
    {
      if (!bGrowBox || !IsValid())
      {
        m_min = new On3dPoint(p); m_max = new On3dPoint(p);
        return;
      }
      m_min = new On3dPoint(Math.Min(m_min.x, p.x), Math.Min(m_min.y, p.y), Math.Min(m_min.z, p.z));
      m_max = new On3dPoint(Math.Max(m_max.x, p.x), Math.Max(m_max.y, p.y), Math.Max(m_max.z, p.z));
    }

    public bool Union(OnBoundingBox b)
    {
      if (null == b || !b.IsValid()) return IsValid();
      bool grow = IsValid();
      Set(b.m_min, grow);
      Set(b.m_max, true);
      return true;
    }
  }

  public interface IOnPlane
  {
    On3dPoint Origin();
    On3dVector Normal();
    On3dPoint ClosestPointTo(IOn3dPoint p);
  }

  public class OnPlane : IOnPlane
  {
    public On3dPoint origin = new On3dPoint();
    public On3dVector xaxis = new On3dVector(1, 0, 0), yaxis = new On3dVector(0, 1, 0), zaxis = new On3dVector(0, 0, 1);

    public OnPlane() { }

    public OnPlane(IOn3dPoint origin, IOn3dVector normal)
    {
      this.origin = new On3dPoint(origin);
      zaxis = new On3dVector(normal);
      zaxis.Unitize();
      On3dVector a = Math.Abs(zaxis.x) < 0.9 ? new On3dVector(1, 0, 0) : new On3dVector(0, 1, 0);
      xaxis = a - zaxis * On3dVector.Dot(a, zaxis);
      xaxis.Unitize();
      yaxis = On3dVector.Cross(zaxis, xaxis);
    }

    public OnPlane(IOnPlane p)
    {
      OnPlane o = (OnPlane)p;
      origin = new On3dPoint(o.origin);
      xaxis = new On3dVector(o.xaxis); yaxis = new On3dVector(o.yaxis); zaxis = new On3dVector(o.zaxis);
    }

    public On3dPoint Origin() { return new On3dPoint(origin); }
    public On3dVector Normal() { return new On3dVector(zaxis); }

    public On3dPoint ClosestPointTo(IOn3dPoint p)
    {
      On3dVector v = new On3dPoint(p) - origin;
      return new On3dPoint(p) + zaxis * -On3dVector.Dot(v, zaxis);
    }
  }

  public class OnCircle
  {
    public OnPlane plane;
    public double radius;

    public OnCircle(IOnPlane plane, double radius) { this.plane = new OnPlane(plane); this.radius = radius; }

    public On3dPoint Center() { return new On3dPoint(plane.origin); }
    public On3dVector Normal() { return new On3dVector(plane.zaxis); }
  }

  public class OnLine
  {
    public On3dPoint from, to;

    public OnLine(IOn3dPoint from, IOn3dPoint to) { this.from = new On3dPoint(from); this.to = new On3dPoint(to); }

    public On3dPoint PointAt(double t) { return from + (to - from) * t; }
  }

  public interface IOnXform
  {
    double this[int row, int col] { get; }
    bool IsValid();
  }

  /// <summary>4x4 transform acting on column vectors (p' = M p).</summary>
  public class OnXform : IOnXform, IDisposable
  {
    public double[,] m_xform = new double[4, 4];

    public OnXform() { for (int i = 0; i < 4; i++) m_xform[i, i] = 1.0; }
    public OnXform(IOnXform x) { for (int i = 0; i < 16; i++) m_xform[i / 4, i % 4] = x[i / 4, i % 4]; }
    public OnXform(Xform x) { for (int i = 0; i < 16; i++) m_xform[i / 4, i % 4] = x[i / 4, i % 4]; }

    public double this[int row, int col] { get { return m_xform[row, col]; } set { m_xform[row, col] = value; } }

    public static OnXform Translation(double dx, double dy, double dz)
    {
      OnXform x = new OnXform();
      x[0, 3] = dx; x[1, 3] = dy; x[2, 3] = dz;
      return x;
    }

    public static OnXform Scale(double s)
    {
      OnXform x = new OnXform();
      x[0, 0] = x[1, 1] = x[2, 2] = s;
      return x;
    }

    public bool IsValid()
    {
      bool nonzero = false;
      foreach (double d in m_xform)
      {
        if (double.IsNaN(d) || double.IsInfinity(d)) return false;
        nonzero |= 0.0 != d;
      }
      return nonzero;
    }

    /// <summary>Gauss-Jordan inverse; a singular matrix gives an all-zero (invalid) transform.</summary>
    public OnXform Inverse()
    {
      double[,] a = (double[,])m_xform.Clone();
      OnXform inv = new OnXform();
      for (int c = 0; c < 4; c++)
      {
        int p = c;
        for (int r = c + 1; r < 4; r++)
          if (Math.Abs(a[r, c]) > Math.Abs(a[p, c])) p = r;
        if (Math.Abs(a[p, c]) < 1e-300) return new OnXform { m_xform = new double[4, 4] };
        for (int k = 0; k < 4; k++)
        {
          double t = a[c, k]; a[c, k] = a[p, k]; a[p, k] = t;
          t = inv[c, k]; inv[c, k] = inv[p, k]; inv[p, k] = t;
        }
        double d = a[c, c];
        for (int k = 0; k < 4; k++) { a[c, k] /= d; inv[c, k] /= d; }
        for (int r = 0; r < 4; r++)
        {
          if (r == c || 0.0 == a[r, c]) continue;
          double f = a[r, c];
          for (int k = 0; k < 4; k++) { a[r, k] -= f * a[c, k]; inv[r, k] -= f * inv[c, k]; }
        }
      }
      return inv;
    }

    public static OnXform operator *(OnXform a, IOnXform b)
    {
      OnXform r = new OnXform();
      for (int i = 0; i < 4; i++)
        for (int j = 0; j < 4; j++)
        {
          double s = 0.0;
          for (int k = 0; k < 4; k++) s += a[i, k] * b[k, j];
          r[i, j] = s;
        }
      return r;
    }

    public static On3dPoint operator *(OnXform m, IOn3dPoint p)
    {
      double w = m[3, 0] * p.x + m[3, 1] * p.y + m[3, 2] * p.z + m[3, 3];
      if (0.0 == w) w = 1.0;
      return new On3dPoint((m[0, 0] * p.x + m[0, 1] * p.y + m[0, 2] * p.z + m[0, 3]) / w,
                           (m[1, 0] * p.x + m[1, 1] * p.y + m[1, 2] * p.z + m[1, 3]) / w,
                           (m[2, 0] * p.x + m[2, 1] * p.y + m[2, 2] * p.z + m[2, 3]) / w);
    }

    public void Dispose() { }
  }

  public static class OnUtil
  {
    public static On3dPoint On_origin { get { return new On3dPoint(0, 0, 0); } }
    public static On3dVector On_xaxis { get { return new On3dVector(1, 0, 0); } }
    public static On3dVector On_yaxis { get { return new On3dVector(0, 1, 0); } }
    public static On3dVector On_zaxis { get { return new On3dVector(0, 0, 1); } }
    public const double On_PI = Math.PI;
    public const double On_SQRT_EPSILON = 1.490116119384765625e-8;

    /// <summary>
    /// Both do nothing here, so no floating point state is saved, masked or restored. In the kernel
    /// they guard the processor's floating point exception state around calls that may raise such
    /// exceptions.
    /// </summary>
    public static void ON_FPU_BeforeSloppyCall() { }
    public static void ON_FPU_AfterSloppyCall() { }

    /// <summary>Line parameter t where the (infinite) line meets the plane; false when parallel.</summary>
    public static bool ON_Intersect(OnLine line, IOnPlane plane, ref double t)
    {
      On3dVector n = plane.Normal(), d = line.to - line.from;
      double den = On3dVector.Dot(n, d);
      if (Math.Abs(den) < On_SQRT_EPSILON) return false;
      t = On3dVector.Dot(n, plane.Origin() - line.from) / den;
      return true;
    }
  }

  /// <summary>Checksum of a file: CRC-32 of its bytes plus its length.</summary>
  public class OnCheckSum
  {
    public uint Crc { get; private set; }
    public long Size { get; private set; }

    /// <summary>
    /// The kernel's file checksum also records the file's modification time and keeps several CRC
    /// values. Here two files with the same bytes always compare equal, whatever their times.
    /// </summary>
    public bool SetFileCheckSum(string filename)
    {
      Crc = 0; Size = 0;
      if (string.IsNullOrEmpty(filename) || !File.Exists(filename)) return false;
      uint crc = 0xFFFFFFFF;
      foreach (byte b in File.ReadAllBytes(filename))
      {
        crc ^= b;
        for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
        Size++;
      }
      Crc = ~crc;
      return true;
    }

    public override bool Equals(object obj) { OnCheckSum o = obj as OnCheckSum; return null != o && o.Crc == Crc && o.Size == Size; }
    public override int GetHashCode() { return (int)Crc ^ Size.GetHashCode(); }
  }

  public class OnColor
  {
    private readonly Color m_color;

    public OnColor(int r, int g, int b) { m_color = Color.FromArgb(r, g, b); }
    public OnColor(Color c) { m_color = c; }

    public int Red() { return m_color.R; }
    public int Green() { return m_color.G; }
    public int Blue() { return m_color.B; }
    public Color ToColor() { return m_color; }
  }

  public class OnCOMPONENT_INDEX
  {
    public int m_type;
    public int m_index = -1;
  }

  /// <summary>User data attached to attributes or geometry, looked up by its class GUID (GetType().GUID).</summary>
  public class OnUserData
  {
    public virtual OnUserData Duplicate() { return (OnUserData)MemberwiseClone(); }
  }

  /// <summary>User data list keyed by runtime type GUID (shared by attributes and geometry).</summary>
  public class OnUserDataList
  {
    private readonly List<OnUserData> m_list = new List<OnUserData>();

    public OnUserData Get(Guid id) { return m_list.Find(u => u.GetType().GUID == id); }

    public bool Attach(OnUserData ud)
    {
      if (null == ud) return false;
      m_list.RemoveAll(u => u.GetType().GUID == ud.GetType().GUID);
      m_list.Add(ud);
      return true;
    }

    public bool Detach(OnUserData ud) { return m_list.Remove(ud); }

    public void CopyFrom(OnUserDataList src)
    {
      m_list.Clear();
      foreach (OnUserData u in src.m_list) m_list.Add(u.Duplicate());
    }
  }

  public interface IOnGeometry
  {
    OnUserData GetUserData(Guid userdata_uuid);
    bool AttachUserData(OnUserData ud);
    bool DetachUserData(OnUserData ud);
    OnBoundingBox BoundingBox();
  }

  public abstract class OnGeometry : OnObject, IOnGeometry
  {
    private readonly OnUserDataList m_user_data = new OnUserDataList();

    public OnUserData GetUserData(Guid userdata_uuid) { return m_user_data.Get(userdata_uuid); }
    public bool AttachUserData(OnUserData ud) { return m_user_data.Attach(ud); }
    public bool DetachUserData(OnUserData ud) { return m_user_data.Detach(ud); }
    public abstract OnBoundingBox BoundingBox();
  }

  public class OnPoint : OnGeometry
  {
    public On3dPoint point;

    public OnPoint(IOn3dPoint p) { point = new On3dPoint(p); }

    public override OnBoundingBox BoundingBox() { return new OnBoundingBox(point, point); }
  }

  public interface IOnMesh : IOnGeometry
  {
    On3fPointArray m_V { get; }
    OnMeshFaceArray m_F { get; }
  }

  public class OnMesh : OnGeometry, IOnMesh
  {
    public On3fPointArray m_V { get; } = new On3fPointArray();
    public OnMeshFaceArray m_F { get; } = new OnMeshFaceArray();

    public int VertexCount() { return m_V.Count(); }
    public int FaceCount() { return m_F.Count(); }

    /// <summary>Sets vertex i; i == VertexCount() appends.</summary>
    public bool SetVertex(int i, double x, double y, double z)
    {
      On3fPoint p = new On3fPoint((float)x, (float)y, (float)z);
      if (i == m_V.Count()) m_V.Append(p);
      else if (i >= 0 && i < m_V.Count()) m_V[i] = p;
      else return false;
      return true;
    }

    public bool SetTriangle(int fi, int a, int b, int c) { return SetQuad(fi, a, b, c, c); }

    /// <summary>Sets face fi; fi == FaceCount() appends.</summary>
    public bool SetQuad(int fi, int a, int b, int c, int d)
    {
      OnMeshFace f = new OnMeshFace();
      f.vi[0] = a; f.vi[1] = b; f.vi[2] = c; f.vi[3] = d;
      if (fi == m_F.Count()) m_F.Append(f);
      else if (fi >= 0 && fi < m_F.Count()) m_F[fi] = f;
      else return false;
      return true;
    }

    /// <summary>Box of six quads from a corner and a size (x, y, z extents).</summary>
    public static OnMesh Box(IOn3dPoint corner, IOn3dVector size)
    {
      OnMesh m = new OnMesh();
      for (int i = 0; i < 8; i++)
        m.SetVertex(i, corner.x + ((i & 1) != 0 ? size.x : 0), corner.y + ((i & 2) != 0 ? size.y : 0), corner.z + ((i & 4) != 0 ? size.z : 0));
      int[,] f = { { 0, 2, 3, 1 }, { 4, 5, 7, 6 }, { 0, 1, 5, 4 }, { 2, 6, 7, 3 }, { 0, 4, 6, 2 }, { 1, 3, 7, 5 } };
      for (int i = 0; i < 6; i++) m.SetQuad(i, f[i, 0], f[i, 1], f[i, 2], f[i, 3]);
      return m;
    }

    public override OnBoundingBox BoundingBox()
    {
      OnBoundingBox bb = new OnBoundingBox();
      foreach (On3fPoint p in m_V) bb.Set(new On3dPoint(p.x, p.y, p.z), true);
      return bb;
    }
  }

  public interface IOnMeshParameters
  {
  }

  public class OnMeshParameters : IOnMeshParameters
  {
    public double m_relative_tolerance;
    public double m_min_edge_length = 0.0001;
  }

  public interface IOn3dmRenderSettings
  {
    bool m_bRenderAnnotation { get; }
    bool m_bRenderCurves { get; }
    bool m_bRenderIsoparams { get; }
    bool m_bRenderMeshEdges { get; }
    bool m_bRenderPoints { get; }
    bool m_bUseHiddenLights { get; }
    int m_image_width { get; }
    int m_image_height { get; }
  }

  public class On3dmRenderSettings : IOn3dmRenderSettings
  {
    public bool m_bRenderAnnotation { get; set; }
    public bool m_bRenderCurves { get; set; }
    public bool m_bRenderIsoparams { get; set; }
    public bool m_bRenderMeshEdges { get; set; }
    public bool m_bRenderPoints { get; set; }
    public bool m_bUseHiddenLights { get; set; }
    public int m_image_width { get; set; } = 640;
    public int m_image_height { get; set; } = 480;
  }

  public interface IOn3dmView
  {
  }

  /// <summary>A view's camera: location, target, up, lens length and projection.</summary>
  public class On3dmView : IOn3dmView
  {
    public On3dPoint m_camera_location = new On3dPoint(0, -10, 5);
    public On3dPoint m_camera_target = new On3dPoint(0, 0, 0);
    public On3dVector m_camera_up = new On3dVector(0, 0, 1);
    public double m_lens_length = 50.0;
    public bool m_bPerspective = true;
    public string m_name = "Perspective";

    public On3dVector CameraDirection() { return m_camera_target - m_camera_location; }

    /// <summary>Half of the smaller view angle for a 35 mm frame (24 mm high).</summary>
    public double CameraAngle() { return Math.Atan(12.0 / m_lens_length); }
  }

  public interface IOnTexture
  {
    enum TYPE { no_texture_type = 0, bitmap_texture = 1, bump_texture = 2, transparency_texture = 3, emap_texture = 86 }

    string m_filename { get; }
    TYPE m_type { get; }
  }

  public class OnTexture : IOnTexture
  {
    public string m_filename { get; set; }
    public IOnTexture.TYPE m_type { get; set; } = IOnTexture.TYPE.bitmap_texture;
  }

  public interface IOnMaterial
  {
    string m_material_name { get; }
    int m_material_index { get; }
    Color Diffuse();
    bool GetUserString(string key, ref string value);
    IList<OnTexture> m_textures { get; }
  }

  public class OnMaterial : IOnMaterial
  {
    private readonly Dictionary<string, string> m_strings = new Dictionary<string, string>();

    public string m_material_name { get; set; } = "";
    public int m_material_index { get; set; } = -1;
    public Color m_diffuse = Color.White;
    public IList<OnTexture> m_textures { get; } = new List<OnTexture>();

    public OnMaterial() { }

    public OnMaterial(IOnMaterial m)
    {
      OnMaterial o = (OnMaterial)m;
      m_material_name = o.m_material_name;
      m_material_index = o.m_material_index;
      m_diffuse = o.m_diffuse;
      foreach (var kv in o.m_strings) m_strings[kv.Key] = kv.Value;
      foreach (OnTexture t in o.m_textures) m_textures.Add(new OnTexture { m_filename = t.m_filename, m_type = t.m_type });
    }

    public Color Diffuse() { return m_diffuse; }
    public void SetDiffuse(Color c) { m_diffuse = c; }
    public bool SetUserString(string key, string value) { m_strings[key] = value; return true; }
    public bool GetUserString(string key, ref string value) { return m_strings.TryGetValue(key, out value); }
  }

  public interface IOnLayer
  {
    string LayerName();
    OnColor Color();
    int RenderMaterialIndex();
  }

  public class OnLayer : IOnLayer
  {
    protected string m_name = "";
    protected OnColor m_color = new OnColor(0, 0, 0);
    public int m_rendering_material_index = -1;

    public OnLayer() { }
    public OnLayer(IOnLayer l) { m_name = l.LayerName(); m_color = l.Color(); m_rendering_material_index = l.RenderMaterialIndex(); }

    public bool SetLayerName(string name) { m_name = name ?? ""; return true; }
    public void SetColor(OnColor c) { m_color = c; }
    public string LayerName() { return m_name; }
    public OnColor Color() { return m_color; }
    public int RenderMaterialIndex() { return m_rendering_material_index; }
  }

  public interface IOnLight
  {
    IOn.light_style Style();
    On3dPoint Location();
    On3dVector Direction();
    Color Diffuse();
    double Intensity();
    double SpotAngleRadians();
  }

  public class OnLight : IOnLight
  {
    public IOn.light_style m_style = IOn.light_style.point_light;
    public On3dPoint m_location = new On3dPoint();
    public On3dVector m_direction = new On3dVector(0, 0, -1);
    public Color m_diffuse = Color.White;
    public double m_intensity = 1.0;
    public double m_spot_angle = 45.0;

    public IOn.light_style Style() { return m_style; }
    public On3dPoint Location() { return new On3dPoint(m_location); }
    public On3dVector Direction() { return new On3dVector(m_direction); }
    public Color Diffuse() { return m_diffuse; }
    public double Intensity() { return m_intensity; }
    /// <summary>m_spot_angle is in degrees.</summary>
    public double SpotAngleRadians() { return m_spot_angle * Math.PI / 180.0; }
  }

  public interface IOn3dmObjectAttributes
  {
    OnUserData GetUserData(Guid userdata_uuid);
  }
}
