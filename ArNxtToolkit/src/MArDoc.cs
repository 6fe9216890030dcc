/*
 * Wraps a native scene document. Named render settings and per-slot background values are read and
 * written through the base class's keyed getters and setters. Geometry is added as flattened
 * vertex and index arrays, and the sun is exposed as a cached child wrapper. A document made with
 * the public constructor owns and writes its native object; one made with the internal constructor
 * only reads it, so every setter and edit throws. Dispose runs the native destructor for an owned
 * document before the base class frees the memory.
 */
using System;
using System.Runtime.InteropServices;
using MIROZO;

// Native name   : ArDoc
namespace ArNxtToolkit {
    
    /// <summary>
    /// Managed wrapper over a native scene document: render settings, the sun, backgrounds, and
    /// the scene's geometry in groups (group 0 is the scene; other groups are placed into it by
    /// instances). Setters and edits need m_ptr and throw MIROZO.ConstException without it.
    /// </summary>
    public class MArDoc : MArDisposableObject<CArObject>, IArDoc, IArEngineObject
    {
        /// <summary>
        /// Created on the first Sun read and then returned on each later one.
        /// </summary>
        private MArSun m_sun;

        /// <summary>
        /// The base constructor has already allocated a zeroed, owned block; the native constructor
        /// runs on it, and its result becomes both the writable and the readable pointer.
        /// </summary>
        public unsafe MArDoc() {
            m_ptr = NativeMethods.ArDoc_ArDoc(m_ptr);
            m_cptr = m_ptr;
        }

        /// <summary>
        /// Leaves m_ptr null, so this document is read-only and never deletes the native object.
        /// </summary>
        internal unsafe MArDoc(CArObject* ptr, object owner) : base(ptr, owner) {
        }

        /// <summary>
        /// Uses m_cptr, so read-only documents expose their pointer too.
        /// </summary>
        public unsafe IntPtr InternalPointer {
            get { return new System.IntPtr(m_cptr); }
        }

        /// <summary>
        /// The document's sun; it belongs to the document (writable when the document is).
        /// </summary>
        public unsafe MArSun Sun {
            get {
                if (m_sun == null) {
                    // The sun lives inside the native document; its wrapper never deletes it.
                    CArObject* local_sun = (CArObject*)NativeMethods.ArDoc(m_cptr).Sun;
                    // A read-only document gives a read-only sun; a writable one gives a writable
                    // sun that still does not own its native object.
                    m_sun = m_ptr == null ? new MArSun(local_sun, this) : new MArSun(local_sun, false, this);
                }
                return m_sun;
            }
        }

        /// <summary>
        /// Each property reads and writes one named native value, and booleans travel as 0 or 1
        /// integers. Setters on a read-only document throw, naming set plus the key, such as
        /// setSunOn.
        /// </summary>
        public bool IndirectLightingOn { get { return GetB("IndirectLightingOn"); } set { SetB("IndirectLightingOn", value); } }
        public int NumIndirectBounces { get { return GetI("NumIndirectBounces"); } set { SetI("NumIndirectBounces", value); } }
        public bool SunOn { get { return GetB("SunOn"); } set { SetB("SunOn", value); } }
        public bool SkyOn { get { return GetB("SkyOn"); } set { SetB("SkyOn", value); } }
        public bool SkyStudioOn { get { return GetB("SkyStudioOn"); } set { SetB("SkyStudioOn", value); } }
        public bool LuminairesOn { get { return GetB("LuminairesOn"); } set { SetB("LuminairesOn", value); } }
        public bool SkyVisibilityOn { get { return GetB("SkyVisibilityOn"); } set { SetB("SkyVisibilityOn", value); } }
        public bool SkyReflectedOn { get { return GetB("SkyReflectedOn"); } set { SetB("SkyReflectedOn", value); } }
        public bool SoftShadowsOn { get { return GetB("SoftShadowsOn"); } set { SetB("SoftShadowsOn", value); } }
        public bool BlurryReflectionsOn { get { return GetB("BlurryReflectionsOn"); } set { SetB("BlurryReflectionsOn", value); } }
        public bool ShadowsOff { get { return GetB("ShadowsOff"); } set { SetB("ShadowsOff", value); } }
        public bool CustomVisibleSkyOn { get { return GetB("CustomVisibleSkyOn"); } set { SetB("CustomVisibleSkyOn", value); } }
        public bool CustomReflectedSkyOn { get { return GetB("CustomReflectedSkyOn"); } set { SetB("CustomReflectedSkyOn", value); } }
        public bool CustomRefractedSkyOn { get { return GetB("CustomRefractedSkyOn"); } set { SetB("CustomRefractedSkyOn", value); } }
        public int RefractiveBounces { get { return GetI("RefractiveBounces"); } set { SetI("RefractiveBounces", value); } }
        public int ReflectiveBounces { get { return GetI("ReflectiveBounces"); } set { SetI("ReflectiveBounces", value); } }
        public int LightsPerPass { get { return GetI("LightsPerPass"); } set { SetI("LightsPerPass", value); } }
        public int SkyType { get { return GetI("SkyType"); } set { SetI("SkyType", value); } }
        public string HdrFilename { get { return GetS("HdrFilename"); } set { SetS("HdrFilename", value); } }
        public float HdrRotation { get { return GetF("HdrRotation"); } set { SetF("HdrRotation", value); } }
        public float SkyIntensity { get { return GetF("SkyIntensity"); } set { SetF("SkyIntensity", value); } }
        public float HdrIntensity { get { return GetF("HdrIntensity"); } set { SetF("HdrIntensity", value); } }
        public int AmbientType { get { return GetI("AmbientType"); } set { SetI("AmbientType", value); } }
        public float AmbientMultiplier { get { return GetF("AmbientMultiplier"); } set { SetF("AmbientMultiplier", value); } }
        public int Season { get { return GetI("Season"); } set { SetI("Season", value); } }
        public bool GroundPlaneEnabled { get { return GetB("GroundPlaneEnabled"); } set { SetB("GroundPlaneEnabled", value); } }
        public int GroundPlaneMaterial { get { return GetI("GroundPlaneMaterial"); } set { SetI("GroundPlaneMaterial", value); } }
        public float GroundPlaneElevation { get { return GetF("GroundPlaneElevation"); } set { SetF("GroundPlaneElevation", value); } }
        public bool GroundPlaneAlpha { get { return GetB("GroundPlaneAlpha"); } set { SetB("GroundPlaneAlpha", value); } }
        public int Presets { get { return GetI("Presets"); } set { SetI("Presets", value); } }
        public bool AutoDaylightPortalsOn { get { return GetB("AutoDaylightPortalsOn"); } set { SetB("AutoDaylightPortalsOn", value); } }
        public float ColorBleed { get { return GetF("ColorBleed"); } set { SetF("ColorBleed", value); } }

        // Background slots: each value is kept per slot (iWhich) under its own name.
        public int GetBackgroundType(int iWhich) { return GetI("BgType" + iWhich); }
        /// <summary>
        /// The type comes first and the slot second, the reverse of the getters' single argument;
        /// slot 1 writes the key BgType1.
        /// </summary>
        public void SetBackgroundType(int iType, int iWhich) { SetI("BgType" + iWhich, iType); }
        public float GetBgMultiplier(int iWhich) { return GetF("BgMultiplier" + iWhich); }
        public int GetBackgroundColorType(int kWhich) { return GetI("BgColorType" + kWhich); }
        /// <summary>
        /// Two-index keys put the slot before the index: Index 2 in slot 1 reads
        /// BgGradientAngle1_2.
        /// </summary>
        public float GetGradientAngle(int Index, int iWhich) { return GetF("BgGradientAngle" + iWhich + "_" + Index); }
        public string GetBackgroundImage(int iWhich) { return GetS("BgImage" + iWhich); }
        public int GetBackgroundProjection(int kWhich) { return GetI("BgProjection" + kWhich); }
        /// <summary>
        /// Same key layout as the gradient angle, with iIndex after the slot.
        /// </summary>
        public float GetBgImageAngle(int iIndex, int iWhich) { return GetF("BgImageAngle" + iWhich + "_" + iIndex); }
        public float GetBgImageRotation(int iWhich) { return GetF("BgImageRotation" + iWhich); }
        public float GetBgImageXScale(int iWhich) { return GetF("BgImageXScale" + iWhich); }
        public float GetBgImageYScale(int iWhich) { return GetF("BgImageYScale" + iWhich); }
        public float GetBgImageXOffset(int iWhich) { return GetF("BgImageXOffset" + iWhich); }
        public float GetBgImageYOffset(int iWhich) { return GetF("BgImageYOffset" + iWhich); }
        public string GetBgHdrFilename(int iWhich) { return GetS("BgHdrFilename" + iWhich); }
        public float GetBgHdrRotation(int iWhich) { return GetF("BgHdrRotation" + iWhich); }
        public float GetBgHdrIntensity(int iWhich) { return GetF("BgHdrIntensity" + iWhich); }
        public float GetBgHdrSaturation(int kWhich) { return GetF("BgHdrSaturation" + kWhich); }

        /// <summary>
        /// Returned as a one-byte value for native callers.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetBgHdrMirrored(int iWhich) { return GetB("BgHdrMirrored" + iWhich); }

        /// <summary>
        /// Colour Index of background slot iWhich; slot 0, colour 0 is what a render shows where
        /// no object is hit.
        /// </summary>
        public void GetBackgroundColor(ref ArNxtColor color, int Index, int iWhich) {
            // Replaces all four channels of color, alpha included.
            color = GetC("BgColor" + iWhich + "_" + Index);
        }

        public unsafe void SetBackgroundColor(ArNxtColor color, int Index, int iWhich) {
            // Passes alpha through, unlike the three-component SetC. For a read-only document, the
            // exception names this method rather than a set key.
            NativeMethods.ArObj_SetC(WritePtr("SetBackgroundColor"), "BgColor" + iWhich + "_" + Index, color.m_r, color.m_g, color.m_b, color.m_a);
        }

        /// <summary>
        /// Read as a 32-bit native value and widened to long.
        /// </summary>
        public long RaysCast { get { return GetI("RaysCast"); } }

        /// <summary>
        /// Counted on the readable pointer, so it works on read-only documents.
        /// </summary>
        public unsafe int NumMeshes { get { return NativeMethods.ArDoc(m_cptr).Meshes.Count; } }

        /// <summary>
        /// Same count as NumMeshes.
        /// </summary>
        public int NumPrims { get { return NumMeshes; } }

        /// <summary>
        /// Triangles in the scene, counting each placed instance's triangles.
        /// </summary>
        public unsafe int NumFaces { get { return NativeMethods.ArDoc_NumFaces(m_cptr); } }

        /// <summary>
        /// Same value as NumFaces; instanced triangles are already counted there.
        /// </summary>
        public int NumApparentFaces { get { return NumFaces; } }

        /// <summary>
        /// A new empty group for geometry that instances place into the scene.
        /// </summary>
        public unsafe int NewGroup() {
            // Returns the native group id to pass as iGroup to AddMesh or AddPlant.
            return NativeMethods.ArDoc_NewGroup(WritePtr("NewGroup"));
        }

        /// <summary>
        /// Adds a triangle mesh to group iGroup (0 = the scene) shown with material's colour;
        /// returns the mesh id, or -1 when the group or an index is invalid.
        /// </summary>
        public unsafe int AddMesh(int iGroup, ArNxt3fPoint[] verts, ArNxt3i[] faces, MArMaterial material) {
            // The write check comes first, so a read-only document throws even when verts or faces
            // are null.
            CArObject* local_ptr = WritePtr("AddMesh");
            if (verts == null || faces == null) {
                return -1;
            }
            // Vertices are flattened into x, y, z triples: two vertices become six floats.
            float[] v = new float[verts.Length * 3];
            for (int i = 0; i < verts.Length; i++) {
                v[i * 3] = verts[i].m_x;
                v[i * 3 + 1] = verts[i].m_y;
                v[i * 3 + 2] = verts[i].m_z;
            }
            // Each face becomes three vertex indices in the same flat layout; range checks are
            // left to the native call, which returns -1.
            int[] f = new int[faces.Length * 3];
            for (int i = 0; i < faces.Length; i++) {
                f[i * 3] = faces[i].m_x;
                f[i * 3 + 1] = faces[i].m_y;
                f[i * 3 + 2] = faces[i].m_z;
            }
            // A null material is passed as a null pointer; otherwise its readable pointer is used,
            // so a read-only material works.
            return NativeMethods.ArDoc_AddMesh(local_ptr, iGroup, v, f, material == null ? null : material.m_cptr);
        }

        /// <summary>
        /// Generates the plant's mesh from its definition and adds it to group iGroup; returns the
        /// mesh id, or -1.
        /// </summary>
        public unsafe int AddPlant(int iGroup, MArPlant plant, MArMaterial material) {
            // As in AddMesh, a read-only document throws before the null checks.
            CArObject* local_ptr = WritePtr("AddPlant");
            if (plant == null || plant.PlantDef == null) {
                return -1;
            }
            float[] v;
            int[] f;
            // Generate fills v and f in the same flat triple layout that AddMesh builds by hand.
            plant.Generate(out v, out f);
            return NativeMethods.ArDoc_AddMesh(local_ptr, iGroup, v, f, material == null ? null : material.m_cptr);
        }

        /// <summary>
        /// Puts a planar decal on mesh iMesh (an id AddMesh returned): its image shows on the faces
        /// in its rectangle. Returns 1 when added.
        /// </summary>
        public unsafe int AddDecal(int iMesh, MArDecal decal) {
            // A null decal returns 0 without a native call, but only after the write check.
            CArObject* local_ptr = WritePtr("AddDecal");
            return decal == null ? 0 : NativeMethods.ArDoc_AddDecal(local_ptr, iMesh, decal.m_ptr);
        }

        public unsafe void RemoveAllGeometry() {
            // Throws on a read-only document before anything is removed.
            NativeMethods.ArDoc_RemoveAllGeometry(WritePtr("RemoveAllGeometry"));
        }

        public unsafe string ToXMLString([MarshalAs(UnmanagedType.U1)] bool bIncludeHeader) {
            // Serialised from the readable pointer under the root name doc; the header flag goes
            // over as 1 or 0.
            return NativeMethods.ArObj_ToXmlString(m_cptr, "doc", bIncludeHeader ? 1 : 0);
        }

        public string ToXMLString() {
            // Includes the header.
            return ToXMLString(true);
        }

        protected override unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            // Only an owned, writable document runs the native destructor; the base Dispose then
            // frees the block through ReleaseNative, so this order must hold. Both steps also run
            // from the finalizer, when disposing is false.
            if (m_ptr != null && m_bDoDelete) {
                NativeMethods.ArDoc__ArDoc(m_ptr);
            }
            base.Dispose(disposing);
        }
    }
}
