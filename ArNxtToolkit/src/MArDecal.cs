using System;
using System.Runtime.InteropServices;
using MIROZO;

// Native name   : ArDecal
namespace ArNxtToolkit {
    
    /// <summary>
    /// Managed wrapper over a native decal: an image (Name is its file) projected onto objects from
    /// Location along the X and Y axes, scaled per axis, with its own material.
    /// </summary>
    public class MArDecal : MArDisposableObject<CArObject>, IArDecal
    {
        private MArMaterial m_material = new MArMaterial();

        public unsafe IntPtr InternalPointer {
            get { return new System.IntPtr(m_ptr); }
        }

        /// <summary>
        /// Loads the decal's image file; false when it cannot be read (Name is set either way).
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Init(string path) {
            return NativeMethods.ArImage_Init(m_ptr, path) != 0;
        }

        public string Name { get { return GetS("Name"); } }
        public string MapName { get { return GetS("MapName"); } }
        public int Width { get { return GetI("Width"); } }
        public int Height { get { return GetI("Height"); } }

        public int Projection { get { return GetI("Projection"); } set { SetI("Projection", value); } }
        public int Flags { get { return GetI("Flags"); } set { SetI("Flags", value); } }
        public float Strength { get { return GetF("Strength"); } set { SetF("Strength", value); } }
        public float Bump { get { return GetF("Bump"); } set { SetF("Bump", value); } }
        public float XScale { get { return GetF("XScale"); } set { SetF("XScale", value); } }
        public float YScale { get { return GetF("YScale"); } set { SetF("YScale", value); } }
        public float ZScale { get { return GetF("ZScale"); } set { SetF("ZScale", value); } }

        public ArNxt3fPoint Location {
            get { ArNxtColor c = GetC("Location"); return new ArNxt3fPoint(c.m_r, c.m_g, c.m_b); }
            set { SetC("Location", value.m_x, value.m_y, value.m_z); }
        }

        public ArNxt3fVector XAxis {
            get { ArNxtColor c = GetC("XAxis"); return new ArNxt3fVector(c.m_r, c.m_g, c.m_b); }
            set { SetC("XAxis", value.m_x, value.m_y, value.m_z); }
        }

        public ArNxt3fVector YAxis {
            get { ArNxtColor c = GetC("YAxis"); return new ArNxt3fVector(c.m_r, c.m_g, c.m_b); }
            set { SetC("YAxis", value.m_x, value.m_y, value.m_z); }
        }

        /// <summary>
        /// The decal's own material; it belongs to the decal.
        /// </summary>
        public MArMaterial Material { get { return m_material; } }

        /// <summary>
        /// Copies every setting, the image and the material of src.
        /// </summary>
        public unsafe void CopyFrom(MArDecal src) {
            if (src == null || src == this) {
                return;
            }
            NativeMethods.ArObj_Copy(m_ptr, src.m_ptr);
            MArMaterial copy = new MArMaterial(src.m_material);
            m_material.Dispose();
            m_material = copy;
        }

        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            if (disposing && m_material != null) {
                m_material.Dispose();
            }
            m_material = null;
            base.Dispose(disposing);
        }
    }
}
