/*
 * Wraps native plant objects for managed callers. MArPlantDef exposes generation parameters as
 * named properties that pass through the string, integer and float accessors, and it moves itself
 * to and from a plantdef XML element. MArPlant is loaded by Init, which builds a fresh MArPlantDef
 * from XML and takes ownership of it, replacing any earlier one only after the read succeeds.
 * Placement values live on the plant's own native object. Generate and ToXMLString combine the two
 * native objects, and disposing the plant disposes its definition.
 */
using System;
using System.Runtime.InteropServices;
using MIROZO;

// Native name   : ArPlant, ArPlantDef
namespace ArNxtToolkit {
    
    /// <summary>
    /// Managed wrapper over a native plant definition: the growth, texture and leaf parameters a
    /// plant is generated from. Setters need m_ptr and throw MIROZO.ConstException without it.
    /// </summary>
    public class MArPlantDef : MArDisposableObject<CArObject>, IArPlantDef
    {
        /// <summary>
        /// MArPlant.Init creates definitions through this constructor and then fills them with
        /// Read.
        /// </summary>
        public MArPlantDef() {
        }

        internal unsafe MArPlantDef(CArObject* ptr, [MarshalAs(UnmanagedType.U1)] bool handleDelete, object owner)
            : base(ptr, handleDelete, owner) {
        }

        /// <summary>
        /// Built from m_cptr, the pointer Write and ToXMLString use; MArPlant's counterpart is
        /// built from m_ptr instead.
        /// </summary>
        public unsafe IntPtr InternalPointer {
            get { return new System.IntPtr(m_cptr); }
        }

        /// <summary>
        /// Type is a get/set method pair rather than a property, but it still goes through the
        /// string accessors under the key "Type".
        /// </summary>
        public string Type() { return GetS("Type"); }
        public void SetType(string sType) { SetS("Type", sType); }

        /// <summary>
        /// Each property passes its own name as the native key, so the key string, not the property
        /// name, decides which native value is reached.
        /// </summary>
        public string LeafTexture { get { return GetS("LeafTexture"); } set { SetS("LeafTexture", value); } }
        public string ShootTexture { get { return GetS("ShootTexture"); } set { SetS("ShootTexture", value); } }
        public string BarkTexture { get { return GetS("BarkTexture"); } set { SetS("BarkTexture", value); } }
        public string TrunkTexture { get { return GetS("TrunkTexture"); } set { SetS("TrunkTexture", value); } }
        /// <summary>
        /// Age, NumTrunks and NumRoots use the integer accessors; the float parameters that follow
        /// use GetF and SetF.
        /// </summary>
        public int Age { get { return GetI("Age"); } set { SetI("Age", value); } }
        public int NumTrunks { get { return GetI("NumTrunks"); } set { SetI("NumTrunks", value); } }
        public int NumRoots { get { return GetI("NumRoots"); } set { SetI("NumRoots", value); } }
        public float TrunkAngle { get { return GetF("TrunkAngle"); } set { SetF("TrunkAngle", value); } }
        public float TrunkBending { get { return GetF("TrunkBending"); } set { SetF("TrunkBending", value); } }
        public float TrunkHorizontal { get { return GetF("TrunkHorizontal"); } set { SetF("TrunkHorizontal", value); } }
        public float TrunkHeight { get { return GetF("TrunkHeight"); } set { SetF("TrunkHeight", value); } }
        public float TrunkAngle0 { get { return GetF("TrunkAngle0"); } set { SetF("TrunkAngle0", value); } }
        public float TrunkSpread { get { return GetF("TrunkSpread"); } set { SetF("TrunkSpread", value); } }
        public float Bending { get { return GetF("Bending"); } set { SetF("Bending", value); } }
        public float HorzBending { get { return GetF("HorzBending"); } set { SetF("HorzBending", value); } }
        public float Crookedness { get { return GetF("Crookedness"); } set { SetF("Crookedness", value); } }
        public float Angle { get { return GetF("Angle"); } set { SetF("Angle", value); } }
        public float FirstBranch { get { return GetF("FirstBranch"); } set { SetF("FirstBranch", value); } }
        public float Spacing { get { return GetF("Spacing"); } set { SetF("Spacing", value); } }
        public float Taper { get { return GetF("Taper"); } set { SetF("Taper", value); } }
        public float Fullness { get { return GetF("Fullness"); } set { SetF("Fullness", value); } }
        public float Thickness { get { return GetF("Thickness"); } set { SetF("Thickness", value); } }
        public float Scale { get { return GetF("Scale"); } set { SetF("Scale", value); } }
        public float BranchLength { get { return GetF("BranchLength"); } set { SetF("BranchLength", value); } }
        public float Length { get { return GetF("Length"); } set { SetF("Length", value); } }
        public float SubBending { get { return GetF("SubBending"); } set { SetF("SubBending", value); } }
        public float SubHorizontal { get { return GetF("SubHorizontal"); } set { SetF("SubHorizontal", value); } }
        public float SubSpacing { get { return GetF("SubSpacing"); } set { SetF("SubSpacing", value); } }
        public float LeafWidth { get { return GetF("LeafWidth"); } set { SetF("LeafWidth", value); } }
        public float LeafLength { get { return GetF("LeafLength"); } set { SetF("LeafLength", value); } }
        public float LeafSpacing { get { return GetF("LeafSpacing"); } set { SetF("LeafSpacing", value); } }
        /// <summary>
        /// Leaves through Density switch back to the integer accessors.
        /// </summary>
        public int Leaves { get { return GetI("Leaves"); } set { SetI("Leaves", value); } }
        public int LeafWhorl { get { return GetI("LeafWhorl"); } set { SetI("LeafWhorl", value); } }
        public int LeafOrientation { get { return GetI("LeafOrientation"); } set { SetI("LeafOrientation", value); } }
        public int Density { get { return GetI("Density"); } set { SetI("Density", value); } }
        public float Neatness { get { return GetF("Neatness"); } set { SetF("Neatness", value); } }
        public float ShootHorz { get { return GetF("ShootHorz"); } set { SetF("ShootHorz", value); } }

        /// <summary>
        /// Plant definitions carry no thumbnail in this engine: zero bytes.
        /// </summary>
        public IntPtr Thumbnail(ref int iLength) {
            // Both outputs report nothing: length 0 and a zero pointer, so callers must check
            // iLength before reading.
            iLength = 0;
            return IntPtr.Zero;
        }

        /// <summary>
        /// Matches Thumbnail, which always reports zero bytes.
        /// </summary>
        public int ThumbnailSize { get { return 0; } }

        /// <summary>
        /// Writes the definition as one plantdef element; returns 1, or 0 without a writer.
        /// </summary>
        public unsafe int Write(MArXmlWriter pWriter) {
            // Unlike Read, no WritePtr call is made; the native write is given m_cptr.
            if (pWriter == null) {
                return 0;
            }
            return NativeMethods.ArObj_Write(m_cptr, pWriter.m_ptr, "plantdef");
        }

        /// <summary>
        /// Reads the first plantdef element below pParent (null = the whole document); 1 on success.
        /// </summary>
        public unsafe int Read(MArXmlReader pReader, MArXmlNode pParent) {
            // WritePtr runs before the null-reader test, so it is reached even when pReader is
            // null and 0 is returned.
            CArObject* local_ptr = WritePtr("Read");
            if (pReader == null) {
                return 0;
            }
            // The element name matches Write and ToXMLString, so their output can be read back
            // here.
            return NativeMethods.ArObj_Read(local_ptr, pReader.m_ptr, pParent == null ? null : pParent.m_ptr, "plantdef");
        }

        public unsafe string ToXMLString([MarshalAs(UnmanagedType.U1)] bool bIncludeHeader) {
            // The bool becomes 1 or 0 for the native call.
            return NativeMethods.ArObj_ToXmlString(m_cptr, "plantdef", bIncludeHeader ? 1 : 0);
        }

        public string ToXMLString() {
            return ToXMLString(true);
        }
    }

    /// <summary>
    /// A placed plant: its definition, location and axes (normal = up, XAxis), age and topiary flag.
    /// </summary>
    public class MArPlant : MArDisposableObject<CArObject>, IArPlant
    {
        /// <summary>
        /// Owned by this plant: null until an Init succeeds, replaced by later successful Inits,
        /// and disposed with the plant.
        /// </summary>
        private MArPlantDef m_def;

        public unsafe IntPtr InternalPointer {
            get { return new System.IntPtr(m_ptr); }
        }

        /// <summary>
        /// Reads the plant definition from the plant file at path; returns 1, or 0 when the file
        /// holds none.
        /// </summary>
        public int Init(string path) {
            // The using block disposes the reader after Init(reader, null) returns; a failed
            // reader.Init returns 0 without touching m_def.
            using (MArXmlReader reader = new MArXmlReader()) {
                return reader.Init(path) > 0 ? Init(reader, null) : 0;
            }
        }

        /// <summary>
        /// Reads the plant definition from XML bytes (as MArXmlWriter.CloseToByteArray gives them).
        /// </summary>
        public int Init(byte[] definition) {
            using (MArXmlReader reader = new MArXmlReader()) {
                // Same flow as the path overload, with the bytes as the source.
                return reader.Init(definition) > 0 ? Init(reader, null) : 0;
            }
        }

        public int Init(MArXmlReader pReader, MArXmlNode pParent) {
            // The read goes into a new definition first, so a failure leaves m_def unchanged: a
            // plant holding definition A that reads a file without a plantdef returns 0 and still
            // holds A.
            MArPlantDef def = new MArPlantDef();
            if (def.Read(pReader, pParent) < 1) {
                def.Dispose();
                return 0;
            }
            // The old definition is disposed only after the new one has been read successfully.
            if (m_def != null) {
                m_def.Dispose();
            }
            m_def = def;
            return 1;
        }

        /// <summary>
        /// The definition read by Init, or null before a successful Init; it belongs to the plant.
        /// </summary>
        public MArPlantDef PlantDef { get { return m_def; } }

        /// <summary>
        /// The plant's own Age, stored on the plant's native object and separate from PlantDef.Age.
        /// </summary>
        public int Age { get { return GetI("Age"); } set { SetI("Age", value); } }

        public bool Topiary {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return GetB("Topiary"); }
            [param: MarshalAs(UnmanagedType.U1)]
            set { SetB("Topiary", value); }
        }

        public ArNxt3fPoint Location {
            // Location is stored through the colour accessors, with r, g and b holding x, y and z:
            // setting (1, 2, 3) calls SetC("Location", 1, 2, 3), and reading it back gives m_r=1,
            // m_g=2, m_b=3, which becomes the point (1, 2, 3).
            get { ArNxtColor c = GetC("Location"); return new ArNxt3fPoint(c.m_r, c.m_g, c.m_b); }
            set { SetC("Location", value.m_x, value.m_y, value.m_z); }
        }

        /// <summary>
        /// The plant grows along normal; xAxis turns it about that axis.
        /// </summary>
        public void SetAxes(ArNxt3fVector normal, ArNxt3fVector xAxis) {
            // Both axes are stored as colour triples in the same way, and they are always set
            // together.
            SetC("Normal", normal.m_x, normal.m_y, normal.m_z);
            SetC("XAxis", xAxis.m_x, xAxis.m_y, xAxis.m_z);
        }

        /// <summary>
        /// The plant's mesh at its location and axes: x, y, z per vertex and three vertex indices per triangle.
        /// </summary>
        public unsafe void Generate(out float[] verts, out int[] faces) {
            // Needs a successful Init first, because m_def is dereferenced here. verts holds three
            // floats per vertex and faces three ints per triangle, so one triangle gives 9 floats
            // and 3 ints.
            NativeMethods.ArPlant_Generate(m_ptr, m_def.m_cptr, out verts, out faces);
        }

        public unsafe string ToXMLString([MarshalAs(UnmanagedType.U1)] bool bIncludeHeader) {
            using (MArXmlWriter local_writer = new MArXmlWriter()) {
                // The writer is initialised before the native write uses its pointer.
                local_writer.Init("");
                // The plant element is written with the definition as its plantdef child; before
                // any successful Init, null is passed in place of the child.
                NativeMethods.ArObj_WriteWithChild(m_ptr, local_writer.m_ptr, "plant", m_def == null ? null : m_def.m_cptr, "plantdef");
                // The string is taken while the writer is still alive, before using disposes it.
                return NativeMethods.ArXmlWriter_ToString(local_writer.m_ptr, bIncludeHeader ? 1 : 0);
            }
        }

        public string ToXMLString() {
            return ToXMLString(true);
        }

        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            // The definition is disposed only on the disposing path. The field is cleared either
            // way, so later calls see null, and the base class is disposed last.
            if (m_def != null && disposing) {
                m_def.Dispose();
            }
            m_def = null;
            base.Dispose(disposing);
        }
    }
}
