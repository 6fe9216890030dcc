using System;
using System.Runtime.InteropServices;

namespace ArNxtToolkit
{
    /// <summary>
    /// Base of the read-only views the toolkit objects expose.
    /// </summary>
    [ComVisibleAttribute(true)]
    public interface IArBase
    {
    }

    /// <summary>
    /// Read-only view of a texture mapping frame.
    /// </summary>
    [ComVisibleAttribute(true)]
    public interface IArMapping : IArBase
    {
        ArNxt3fPoint Origin { get; }
        ArNxt3fVector ZAxis { get; }
        ArNxt3fVector XAxis { get; }
        int Type { get; }
        bool HasMatrix { [return: MarshalAs(UnmanagedType.U1)] get; }
    }

    /// <summary>
    /// A native spinning lock.
    /// </summary>
    [ComVisibleAttribute(true)]
    public interface IArSpinlock : IArBase
    {
        void Acquire(int iSpin, int msSleep);
        void Acquire(int iSpin);
    }

    /// <summary>
    /// Colour with channels 0..1.
    /// </summary>
    public struct ArNxtColor
    {
        public float m_r;
        public float m_g;
        public float m_b;
        public float m_a;

        public ArNxtColor(float r, float g, float b, float a) { m_r = r; m_g = g; m_b = b; m_a = a; }

        public ArNxtColor(byte r, byte g, byte b, byte a) : this(r / 255f, g / 255f, b / 255f, a / 255f) { }

        public ArNxtColor(System.Drawing.Color c) : this(c.R, c.G, c.B, c.A) { }
    }

    public struct ArNxt2i
    {
        public int m_x;
        public int m_y;
    }

    public struct ArNxt3i
    {
        public int m_x;
        public int m_y;
        public int m_z;

        public ArNxt3i(int x, int y, int z) { m_x = x; m_y = y; m_z = z; }
    }

    public struct ArNxt3fPoint
    {
        public float m_x;
        public float m_y;
        public float m_z;

        public ArNxt3fPoint(float x, float y, float z) { m_x = x; m_y = y; m_z = z; }
    }

    public struct ArNxt3fVector
    {
        public float m_x;
        public float m_y;
        public float m_z;

        public ArNxt3fVector(float x, float y, float z) { m_x = x; m_y = y; m_z = z; }
    }

    /// <summary>
    /// Row-major 4x4 transform; a point is transformed as M * (x, y, z, 1).
    /// </summary>
    public struct ArNxt4x4fMatrix
    {
        public float[] m_m;

        public float this[int row, int col] {
            get { return m_m == null ? (row == col ? 1f : 0f) : m_m[row * 4 + col]; }
            set {
                if (m_m == null) { m_m = Identity().m_m; }
                m_m[row * 4 + col] = value;
            }
        }

        public static ArNxt4x4fMatrix Identity()
        {
            return new ArNxt4x4fMatrix { m_m = new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 } };
        }

        internal float[] ToArray() { return m_m == null ? Identity().m_m : (float[])m_m.Clone(); }
    }

    /// <summary>
    /// Bitmap info block of a DIB section: header and colour table pointers.
    /// </summary>
    public struct MAR_DIB_INFO : IAR_DIB_INFO
    {
        internal IntPtr m_header;
        internal IntPtr m_colors;

        public IntPtr Header { get { return m_header; } }

        public IntPtr Colors { get { return m_colors; } }
    }

    /// <summary>
    /// Material template codes, stored in MArMaterial.Template (an int).
    /// </summary>
    public static class eArMaterial_Template
    {
        public const int AR_MATERIAL_TEMPLATE_UNBLENDED_MATERIAL = (int)MArMaterial.kEditorTemplate.kTemplateNone;
    }

    public static class ArNxtUtil
    {
        /// <summary>
        /// Test hook: makes the engine fail as a crash inside it would.
        /// </summary>
        public static void TEST_CRASH_AR_TOOLKIT()
        {
            ArCrash.Crash();
        }
    }
}
