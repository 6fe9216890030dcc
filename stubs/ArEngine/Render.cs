// Stand-in for the native render engine (001's wrappers): the scene document (groups of triangle
// meshes, instances of groups, the sun, background colours), plant mesh generation, and the
// ray-casting render: one ray per pixel, the hit material's colour (with the image of a planar
// decal on the hit face), the background (transparent) elsewhere.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Threading;

namespace ArNxtToolkit
{
    public class ArMesh { public int Group; public float[] V; public int[] F; public float[] Color; public List<ArDecal> Decals; }

    /// <summary>A planar decal on a mesh: corner, width and height vectors, strength, image (rgba, top row first).</summary>
    public class ArDecal { public float[] O, X, Y; public float Strength; public int W, H; public float[] Pixels; }

    public class ArInstanceRef { public int Group, RefGroup; public float[] M; }

    public class ArDocState : IArBagOwner
    {
        public ArBag Bag { get; } = new ArBag();
        public readonly List<ArMesh> Meshes = new List<ArMesh>();
        public readonly List<ArInstanceRef> Instances = new List<ArInstanceRef>();
        public int NextGroup = 1;
        public IntPtr Sun;
    }

    public class ArViewState
    {
        public IArEngineObject Doc;
        public IArRaytraceClient Client;
        public float[] Pixels;
        public int Width, Height;
        public Thread Worker;
        public volatile bool Stop;
    }

    public static unsafe partial class NativeMethods
    {
        public const int kNotifyProgress = 1, kNotifyCompletedPass = 2;

        public static CArObject* ArDoc_ArDoc(CArObject* p)
        {
            var d = ArHeap.Put(p, new ArDocState());
            d.Bag.SetC("BgColor0_0", 0, 0, 0, 1);
            CArObject* sun = (CArObject*)OperatorNew((uint)sizeof(CArObject));
            ArBag s = ArHeap.BagOf(sun);
            s.Set("Latitude", 47.45f); s.Set("Longitude", -122.3f); s.Set("TimeZone", -8f); s.Set("Date", 181); s.Set("Time", 900);
            s.Set("Intensity", 1f); s.Set("On", 1);
            d.Sun = (IntPtr)sun;
            return p;
        }

        public static void ArDoc__ArDoc(CArObject* p)
        {
            ArDocState d = ArHeap.Get<ArDocState>(p);
            if (d != null) OperatorDelete((void*)d.Sun);
        }

        public static ArDocState ArDoc(CArObject* p) { return ArHeap.Get<ArDocState>(p); }

        public static int ArDoc_NewGroup(CArObject* p) { ArDocState d = ArDoc(p); lock (d) return d.NextGroup++; }

        /// <summary>Adds triangles (xyz per vertex, three indices per face) to group; returns the mesh id, or -1.</summary>
        public static int ArDoc_AddMesh(CArObject* p, int iGroup, float[] verts, int[] faces, CArMaterial* mat)
        {
            ArDocState d = ArDoc(p);
            if (verts == null || faces == null || faces.Length % 3 != 0 || iGroup < 0 || iGroup >= d.NextGroup) return -1;
            foreach (int i in faces) if (i < 0 || i * 3 + 2 >= verts.Length) return -1;
            lock (d)
            {
                d.Meshes.Add(new ArMesh { Group = iGroup, V = (float[])verts.Clone(), F = (int[])faces.Clone(), Color = mat == null ? new float[] { 1, 1, 1, 1 } : ArMaterial_DiffuseColor(mat) });
                return d.Meshes.Count - 1;
            }
        }

        /// <summary>Places group iRefGroup inside iGroup with the row-major 4x4 matrix m; 1 when both groups exist.</summary>
        public static int ArDoc_AddInstance(CArObject* p, int iGroup, int iRefGroup, float[] m)
        {
            ArDocState d = ArDoc(p);
            if (d == null || m == null || m.Length != 16 || iGroup < 0 || iRefGroup <= 0 || iGroup == iRefGroup || iGroup >= d.NextGroup || iRefGroup >= d.NextGroup) return 0;
            lock (d) d.Instances.Add(new ArInstanceRef { Group = iGroup, RefGroup = iRefGroup, M = (float[])m.Clone() });
            return 1;
        }

        /// <summary>Puts a planar decal (its image, frame and strength) on mesh iMesh; 1 when added.</summary>
        public static int ArDoc_AddDecal(CArObject* p, int iMesh, CArObject* decal)
        {
            ArDocState d = ArDoc(p);
            ArBag b = ArHeap.BagOf(decal);
            if (d == null || iMesh < 0 || iMesh >= d.Meshes.Count || b.I("Projection") != 0) return 0;
            var dc = new ArDecal { O = b.C("Location"), X = b.C("XAxis"), Y = b.C("YAxis"), Strength = b.F("Strength") };
            try
            {
                using (var bmp = new Bitmap(b.S("Name")))
                {
                    dc.W = bmp.Width; dc.H = bmp.Height; dc.Pixels = new float[dc.W * dc.H * 4];
                    for (int y = 0; y < dc.H; y++)
                        for (int x = 0; x < dc.W; x++)
                        {
                            Color c = bmp.GetPixel(x, y);
                            int i = (y * dc.W + x) * 4;
                            dc.Pixels[i] = c.R / 255f; dc.Pixels[i + 1] = c.G / 255f; dc.Pixels[i + 2] = c.B / 255f; dc.Pixels[i + 3] = c.A / 255f;
                        }
                }
            }
            catch (Exception) { return 0; }
            lock (d) (d.Meshes[iMesh].Decals ?? (d.Meshes[iMesh].Decals = new List<ArDecal>())).Add(dc);
            return 1;
        }

        public static void ArDoc_RemoveAllGeometry(CArObject* p)
        {
            ArDocState d = ArDoc(p);
            lock (d) { d.Meshes.Clear(); d.Instances.Clear(); d.NextGroup = 1; }
        }

        public static int ArDoc_NumFaces(CArObject* p) { int n = 0; foreach (ArMesh m in Flatten(ArDoc(p))) n += m.F.Length / 3; return n; }

        static float[] Mul(float[] a, float[] b)
        {
            var r = new float[16];
            for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) for (int k = 0; k < 4; k++) r[i * 4 + j] += a[i * 4 + k] * b[k * 4 + j];
            return r;
        }

        /// <summary>The scene's meshes in world space: group 0 and, through instances, the groups it places.</summary>
        public static List<ArMesh> Flatten(ArDocState d)
        {
            var list = new List<ArMesh>();
            lock (d) Collect(d, 0, new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 }, list, 0);
            return list;
        }

        static void Collect(ArDocState d, int g, float[] x, List<ArMesh> list, int depth)
        {
            if (depth > 16) return;
            foreach (ArMesh m in d.Meshes)
            {
                if (m.Group != g) continue;
                var v = new float[m.V.Length];
                for (int i = 0; i < v.Length; i += 3)
                    for (int r = 0; r < 3; r++) v[i + r] = x[r * 4] * m.V[i] + x[r * 4 + 1] * m.V[i + 1] + x[r * 4 + 2] * m.V[i + 2] + x[r * 4 + 3];
                list.Add(new ArMesh { Group = g, V = v, F = m.F, Color = m.Color, Decals = m.Decals });
            }
            foreach (ArInstanceRef r in d.Instances) if (r.Group == g) Collect(d, r.RefGroup, Mul(x, r.M), list, depth + 1);
        }

        /// <summary>Plant geometry from a definition: a trunk box and a crown box above it, at origin with axes z (up) and x.</summary>
        public static void ArPlant_Generate(ArBag def, float[] o, float[] z, float[] x, out float[] verts, out int[] faces)
        {
            float scale = def.F("Scale") > 0 ? def.F("Scale") : 1f;
            float h = (def.F("TrunkHeight") > 0 ? def.F("TrunkHeight") : 1f) * scale;
            float t = def.F("Thickness") > 0 ? def.F("Thickness") * scale : h * 0.1f;
            float c = h * (def.F("Fullness") > 0 ? def.F("Fullness") : 0.6f);
            float[] y = { z[1] * x[2] - z[2] * x[1], z[2] * x[0] - z[0] * x[2], z[0] * x[1] - z[1] * x[0] };
            var v = new List<float>();
            var f = new List<int>();
            Box(v, f, o, x, y, z, t / 2, 0, h);
            Box(v, f, o, x, y, z, c / 2, h, h + c);
            verts = v.ToArray();
            faces = f.ToArray();
        }

        static void Box(List<float> v, List<int> f, float[] o, float[] x, float[] y, float[] z, float r, float z0, float z1)
        {
            int b = v.Count / 3;
            for (int i = 0; i < 8; i++)
            {
                float a = (i & 1) != 0 ? r : -r, c = (i & 2) != 0 ? r : -r, e = (i & 4) != 0 ? z1 : z0;
                for (int k = 0; k < 3; k++) v.Add(o[k] + a * x[k] + c * y[k] + e * z[k]);
            }
            int[] q = { 0, 2, 3, 1, 4, 5, 7, 6, 0, 1, 5, 4, 2, 6, 7, 3, 0, 4, 6, 2, 1, 3, 7, 5 };
            for (int i = 0; i < 24; i += 4) f.AddRange(new[] { b + q[i], b + q[i + 1], b + q[i + 2], b + q[i], b + q[i + 2], b + q[i + 3] });
        }

        public static int ArView_StartRaytracing(CNativeArView* p, int bSynchronous)
        {
            ArViewState s = ArHeap.Get<ArViewState>(p);
            CArView* v = &p->m_view;
            if (s == null || v->m_iRaytracing != 0 || s.Doc == null || v->m_iWidth <= 0 || v->m_iHeight <= 0) return 0;
            ArDocState d = ArHeap.Get<ArDocState>((void*)s.Doc.InternalPointer);
            if (d == null) return 0;
            s.Stop = false;
            v->m_iRaytracing = 1;
            IntPtr vp = (IntPtr)p;
            if (bSynchronous != 0) Raytrace((CNativeArView*)vp, s, d);
            else
            {
                s.Worker = new Thread(() => Raytrace((CNativeArView*)vp, s, d)) { IsBackground = true };
                s.Worker.Start();
            }
            return 1;
        }

        public static void ArView_StopRaytracing(CNativeArView* p)
        {
            ArViewState s = ArHeap.Get<ArViewState>(p);
            if (s == null) return;
            s.Stop = true;
            if (s.Worker != null && s.Worker != Thread.CurrentThread) s.Worker.Join();
            s.Worker = null;
        }

        static float[] Sub(float[] a, float[] b) { return new[] { a[0] - b[0], a[1] - b[1], a[2] - b[2] }; }
        static float Dot(float[] a, float[] b) { return a[0] * b[0] + a[1] * b[1] + a[2] * b[2]; }
        static float[] Cross(float[] a, float[] b) { return new[] { a[1] * b[2] - a[2] * b[1], a[2] * b[0] - a[0] * b[2], a[0] * b[1] - a[1] * b[0] }; }
        static float[] Unit(float[] a) { float l = (float)Math.Sqrt(Dot(a, a)); return l > 0 ? new[] { a[0] / l, a[1] / l, a[2] / l } : a; }

        static void Raytrace(CNativeArView* p, ArViewState s, ArDocState d)
        {
            CArView* v = &p->m_view;
            int w = v->m_iWidth, h = v->m_iHeight;
            var px = new float[w * h * 4];
            List<ArMesh> scene = Flatten(d);
            float[] bg = d.Bag.C("BgColor0_0");
            bg[3] = 0;  // where no object is hit, the image is transparent
            float[] eye = { v->m_eyeX, v->m_eyeY, v->m_eyeZ }, dir = Unit(new[] { v->m_dirX, v->m_dirY, v->m_dirZ });
            float[] right = Unit(Cross(dir, new[] { v->m_upX, v->m_upY, v->m_upZ })), up = Cross(right, dir);
            bool ortho = v->m_iProjection == 4;
            float hw = ortho ? v->m_fMagnification : (float)Math.Tan(v->m_fFOV * Math.PI / 360.0);
            var clock = Stopwatch.StartNew();
            bool stopped = false;
            for (int y = 0; y < h && !stopped; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    float sx = (2f * (x + 0.5f) / w - 1f) * hw, sy = (1f - 2f * (y + 0.5f) / h) * hw * h / w;
                    float[] o = eye, r = new float[3];
                    for (int k = 0; k < 3; k++) r[k] = dir[k] + sx * right[k] + sy * up[k];
                    if (ortho) { o = new float[3]; for (int k = 0; k < 3; k++) { o[k] = eye[k] + sx * right[k] + sy * up[k]; r[k] = dir[k]; } }
                    float[] c = Cast(scene, o, r) ?? bg;
                    for (int k = 0; k < 4; k++) px[(y * w + x) * 4 + k] = c[k];
                }
                s.Pixels = px; s.Width = w; s.Height = h;
                if ((y % 16 == 15 || y == h - 1) && Notify(s, kNotifyProgress, clock, y) == 0) stopped = true;
                if (s.Stop) stopped = true;
            }
            v->m_iRaytraceImageExists = 1;
            if (!stopped) Notify(s, kNotifyCompletedPass, clock, h - 1);
            v->m_iRaytracing = 0;
        }

        static int Notify(ArViewState s, int action, Stopwatch clock, int line)
        {
            return s.Client == null ? 1 : s.Client.OnRaytraceNotify(action, (uint)clock.ElapsedMilliseconds, 1, line);
        }

        /// <summary>The colour of the nearest triangle the ray meets, or null.</summary>
        static float[] Cast(List<ArMesh> scene, float[] o, float[] r)
        {
            float best = float.MaxValue;
            ArMesh hit = null;
            foreach (ArMesh m in scene)
            {
                for (int i = 0; i < m.F.Length; i += 3)
                {
                    float[] a = { m.V[m.F[i] * 3], m.V[m.F[i] * 3 + 1], m.V[m.F[i] * 3 + 2] };
                    float[] b = { m.V[m.F[i + 1] * 3], m.V[m.F[i + 1] * 3 + 1], m.V[m.F[i + 1] * 3 + 2] };
                    float[] c = { m.V[m.F[i + 2] * 3], m.V[m.F[i + 2] * 3 + 1], m.V[m.F[i + 2] * 3 + 2] };
                    float[] e1 = Sub(b, a), e2 = Sub(c, a), pv = Cross(r, e2);
                    float det = Dot(e1, pv);
                    if (Math.Abs(det) < 1e-9f) continue;
                    float[] tv = Sub(o, a);
                    float u = Dot(tv, pv) / det;
                    if (u < 0 || u > 1) continue;
                    float[] qv = Cross(tv, e1);
                    float vv = Dot(r, qv) / det, t = Dot(e2, qv) / det;
                    if (vv < 0 || u + vv > 1 || t <= 1e-6f || t >= best) continue;
                    best = t;
                    hit = m;
                }
            }
            return hit == null ? null : DecalColor(hit, new[] { o[0] + best * r[0], o[1] + best * r[1], o[2] + best * r[2] });
        }

        /// <summary>The mesh colour at p, mixed by strength with the image of a decal whose rectangle p lies in.</summary>
        static float[] DecalColor(ArMesh m, float[] p)
        {
            foreach (ArDecal dc in m.Decals ?? new List<ArDecal>())
            {
                float[] q = Sub(p, dc.O), n = Unit(Cross(dc.X, dc.Y));
                float u = Dot(q, dc.X) / Dot(dc.X, dc.X), v = Dot(q, dc.Y) / Dot(dc.Y, dc.Y);
                if (!(u >= 0 && u <= 1 && v >= 0 && v <= 1) || Math.Abs(Dot(q, n)) > 1e-3f * (float)Math.Sqrt(Dot(dc.X, dc.X) + Dot(dc.Y, dc.Y))) continue;
                int i = ((int)((1 - v) * (dc.H - 1)) * dc.W + (int)(u * (dc.W - 1))) * 4;
                var c = (float[])m.Color.Clone();
                for (int k = 0; k < 3; k++) c[k] += (dc.Pixels[i + k] - c[k]) * dc.Strength;
                return c;
            }
            return m.Color;
        }

        /// <summary>Reads the rendered colour (rgba, 0..1) at x, y (0, 0 = top left); 0 when there is none.</summary>
        public static int ArView_GetPixel(CNativeArView* p, int x, int y, float* rgba)
        {
            ArViewState s = ArHeap.Get<ArViewState>(p);
            float[] px = s == null ? null : s.Pixels;
            if (px == null || x < 0 || y < 0 || x >= s.Width || y >= s.Height) return 0;
            for (int k = 0; k < 4; k++) rgba[k] = px[(y * s.Width + x) * 4 + k];
            return 1;
        }

        /// <summary>Copies the image into a bottom-up BGR(A) bitmap of iBits bits per pixel, scaled to its size.</summary>
        public static int ArView_ToDib(CNativeArView* p, byte* bits, int w, int h, int linelen, int iBits)
        {
            ArViewState s = ArHeap.Get<ArViewState>(p);
            float[] px = s == null ? null : s.Pixels;
            if (px == null || bits == null || w <= 0 || h <= 0) return 0;
            int bpp = iBits == 24 ? 3 : 4;
            for (int row = 0; row < h; row++)
            {
                int sy = (h - 1 - row) * s.Height / h;
                for (int x = 0; x < w; x++)
                {
                    int i = (sy * s.Width + x * s.Width / w) * 4;
                    byte* d = bits + row * linelen + x * bpp;
                    d[0] = (byte)(Math.Min(1f, Math.Max(0f, px[i + 2])) * 255f + 0.5f);
                    d[1] = (byte)(Math.Min(1f, Math.Max(0f, px[i + 1])) * 255f + 0.5f);
                    d[2] = (byte)(Math.Min(1f, Math.Max(0f, px[i])) * 255f + 0.5f);
                    if (bpp == 4) d[3] = (byte)(Math.Min(1f, Math.Max(0f, px[i + 3])) * 255f + 0.5f);
                }
            }
            return 1;
        }
    }
}
