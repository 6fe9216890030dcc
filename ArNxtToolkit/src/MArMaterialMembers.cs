/*
 * Exposes a native material's properties as typed .NET members by routing each one through a small
 * set of keyed accessors, with the property name used as the native key. Floats, ints, booleans
 * and colours each have one get/set pair. Reads pass the read pointer straight to the native call,
 * while every write first goes through WritePtr, so a read-only wrapper fails before any native
 * call is made. Image slots and the blend image share one native getter and setter, told apart by
 * index, and hand back owning copies. FinalizeNative releases the native object and clears both
 * pointers, and DisposeNative wraps it for explicit disposal.
 */
using System;
using System.Runtime.InteropServices;
using MIROZO;

// Native name   : ArMaterial
namespace ArNxtToolkit {
    
    /// <summary>
    /// The surface, procedure and image members of MArMaterial. They act on the node at the tree
    /// pointer. Getters read through m_cptr; setters need m_ptr and throw ConstException without it.
    /// </summary>
    public partial class MArMaterial
    {
        /// <summary>
        /// The name argument becomes the member reported by ConstException. Keyed setters pass
        /// "set" plus the key, so SetF("Shininess", v) on a read-only wrapper reports setShininess.
        /// </summary>
        private unsafe CArMaterial* WritePtr(string name) {
            if (null == m_ptr) {
                throw new MIROZO.ConstException("MArMaterial", name);
            }
            return m_ptr;
        }

        /// <summary>
        /// Each keyed accessor passes the property name as the native key, so a property's key is
        /// exactly the string literal written in its accessor.
        /// </summary>
        private unsafe float GetF(string k) { return NativeMethods.ArObj_GetF(m_cptr, k); }
        private unsafe void SetF(string k, float v) { NativeMethods.ArObj_SetF(WritePtr("set" + k), k, v); }
        private unsafe int GetI(string k) { return NativeMethods.ArObj_GetI(m_cptr, k); }
        private unsafe void SetI(string k, int v) { NativeMethods.ArObj_SetI(WritePtr("set" + k), k, v); }
        /// <summary>
        /// Booleans are stored as native ints: any non-zero value reads as true, and a write stores
        /// exactly 1 or 0.
        /// </summary>
        private bool GetB(string k) { return GetI(k) != 0; }
        private void SetB(string k, bool v) { SetI(k, v ? 1 : 0); }

        private unsafe ArNxtColor GetC(string k) {
            // The native call fills four floats, which are copied into the returned colour before
            // the stack buffer goes away at the end of the call.
            float* c = stackalloc float[4];
            NativeMethods.ArObj_GetC(m_cptr, k, c);
            return new ArNxtColor(c[0], c[1], c[2], c[3]);
        }

        private unsafe void SetC(string k, ArNxtColor v) {
            NativeMethods.ArObj_SetC(WritePtr("set" + k), k, v.m_r, v.m_g, v.m_b, v.m_a);
        }

        public unsafe string Name {
            get { return NativeMethods.ArObj_GetS(m_cptr, "Name"); }
            set { NativeMethods.ArObj_SetS(WritePtr("setName"), "Name", value); }
        }

        /// <summary>
        /// A negative native node type marks a leaf, and zero or positive types read as non-leaf.
        /// </summary>
        public unsafe bool IsLeaf {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return NativeMethods.ArMaterial_iGetNodeType(m_cptr) < 0; }
        }

        public int HighlightType { get { return GetI("HighlightType"); } set { SetI("HighlightType", value); } }
        public float HighlightIntensity { get { return GetF("HighlightIntensity"); } set { SetF("HighlightIntensity", value); } }
        public float Shininess { get { return GetF("Shininess"); } set { SetF("Shininess", value); } }
        public float ShininessY { get { return GetF("ShininessY"); } set { SetF("ShininessY", value); } }
        public float Fresnel { get { return GetF("Fresnel"); } set { SetF("Fresnel", value); } }
        public float Transparency { get { return GetF("Transparency"); } set { SetF("Transparency", value); } }
        public float Translucency { get { return GetF("Translucency"); } set { SetF("Translucency", value); } }
        public float Attenuation { get { return GetF("Attenuation"); } set { SetF("Attenuation", value); } }
        public float Dispersion { get { return GetF("Dispersion"); } set { SetF("Dispersion", value); } }
        public float DispSaturation { get { return GetF("DispSaturation"); } set { SetF("DispSaturation", value); } }
        public float Brilliance { get { return GetF("Brilliance"); } set { SetF("Brilliance", value); } }
        public float IndexOfRefraction { get { return GetF("IndexOfRefraction"); } set { SetF("IndexOfRefraction", value); } }
        public bool ShininessYOn { get { return GetB("ShininessYOn"); } set { SetB("ShininessYOn", value); } }
        public ArNxtColor Color { get { return GetC("Color"); } set { SetC("Color", value); } }
        public ArNxtColor HighlightColor { get { return GetC("HighlightColor"); } set { SetC("HighlightColor", value); } }

        public bool SandpaperOn { get { return GetB("SandpaperOn"); } set { SetB("SandpaperOn", value); } }
        public float SandpaperStrength { get { return GetF("SandpaperStrength"); } set { SetF("SandpaperStrength", value); } }
        public float SandpaperScale { get { return GetF("SandpaperScale"); } set { SetF("SandpaperScale", value); } }
        public bool RubbleOn { get { return GetB("RubbleOn"); } set { SetB("RubbleOn", value); } }
        public float RubbleStrength { get { return GetF("RubbleStrength"); } set { SetF("RubbleStrength", value); } }
        public float RubbleScale { get { return GetF("RubbleScale"); } set { SetF("RubbleScale", value); } }
        public bool WrinkledOn { get { return GetB("WrinkledOn"); } set { SetB("WrinkledOn", value); } }
        public float WrinkledStrength { get { return GetF("WrinkledStrength"); } set { SetF("WrinkledStrength", value); } }
        public float WrinkledScale { get { return GetF("WrinkledScale"); } set { SetF("WrinkledScale", value); } }
        public bool MarbledOn { get { return GetB("MarbledOn"); } set { SetB("MarbledOn", value); } }
        public float MarbledStrength { get { return GetF("MarbledStrength"); } set { SetF("MarbledStrength", value); } }
        public float MarbledScale { get { return GetF("MarbledScale"); } set { SetF("MarbledScale", value); } }
        public bool PyramidOn { get { return GetB("PyramidOn"); } set { SetB("PyramidOn", value); } }
        public float PyramidStrength { get { return GetF("PyramidStrength"); } set { SetF("PyramidStrength", value); } }
        public float PyramidRotation { get { return GetF("PyramidRotation"); } set { SetF("PyramidRotation", value); } }
        public float PyramidScaleX { get { return GetF("PyramidScaleX"); } set { SetF("PyramidScaleX", value); } }
        public float PyramidScaleY { get { return GetF("PyramidScaleY"); } set { SetF("PyramidScaleY", value); } }

        public float Weight { get { return GetF("Weight"); } set { SetF("Weight", value); } }
        public float WeightY { get { return GetF("WeightY"); } set { SetF("WeightY", value); } }
        public float Turbulence { get { return GetF("Turbulence"); } set { SetF("Turbulence", value); } }
        public float Blend { get { return GetF("Blend"); } set { SetF("Blend", value); } }
        public float Scale { get { return GetF("Scale"); } set { SetF("Scale", value); } }
        public float ScaleY { get { return GetF("ScaleY"); } set { SetF("ScaleY", value); } }
        public float Offset { get { return GetF("Offset"); } set { SetF("Offset", value); } }
        public int Veneer { get { return GetI("Veneer"); } set { SetI("Veneer", value); } }
        public ArNxtColor VaryColor { get { return GetC("VaryColor"); } set { SetC("VaryColor", value); } }

        /// <summary>
        /// The origin has no point slot of its own and is kept in a colour slot. Here x, y and z go
        /// into the first three channels, and alpha is written as 0 and dropped on read, so setting
        /// (1, 2, 3) stores (1, 2, 3, 0) and reads back (1, 2, 3).
        /// </summary>
        public ArNxt3fPoint VaryOrigin {
            get { ArNxtColor c = GetC("VaryOrigin"); return new ArNxt3fPoint(c.m_r, c.m_g, c.m_b); }
            set { SetC("VaryOrigin", new ArNxtColor(value.m_x, value.m_y, value.m_z, 0f)); }
        }

        /// <summary>
        /// Numbered angles are separate keys built from the index, so n = 2 reads "Angle2". No
        /// range check is made here, and a write on a read-only wrapper reports setAngle2.
        /// </summary>
        public float Angle(int n) { return GetF("Angle" + n); }
        public void SetAngle(int n, float fAngle) { SetF("Angle" + n, fAngle); }

        public bool BlendUseImage { get { return GetB("BlendUseImage"); } set { SetB("BlendUseImage", value); } }
        public bool BlendUseAlpha { get { return GetB("BlendUseAlpha"); } set { SetB("BlendUseAlpha", value); } }
        public bool BlendReverseImage { get { return GetB("BlendReverseImage"); } set { SetB("BlendReverseImage", value); } }
        public bool BlendMirrorTiles { get { return GetB("BlendMirrorTiles"); } set { SetB("BlendMirrorTiles", value); } }
        public bool Glossy { get { return GetB("Glossy"); } set { SetB("Glossy", value); } }

        /// <summary>
        /// A copy of image slot iIndex (0..3) that the caller owns, or null for an empty slot.
        /// </summary>
        public unsafe MArMaterialImage GetImage(int iIndex) {
            // The native index is passed through unchecked, and -1 is the blend image (see
            // BlendImage). The wrapper is built with handleDelete true, so the caller must dispose
            // it.
            CArObject* local_ptr = NativeMethods.ArMaterial_GetImage(m_cptr, iIndex);
            if (local_ptr == null) {
                return null;
            }
            return new MArMaterialImage(local_ptr, true, null);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool ImageExists(int iIndex) {
            // A slot counts as present when the native side returns a Name value for it. ImageName
            // returns that same string, which is null for an empty slot.
            return NativeMethods.ArMaterial_ImageValue(m_cptr, iIndex, "Name") != null;
        }

        public unsafe string ImageName(int iIndex) {
            return NativeMethods.ArMaterial_ImageValue(m_cptr, iIndex, "Name");
        }

        /// <summary>
        /// Each call makes and disposes a whole image copy to read one value, and an empty slot
        /// reads as 0 rather than throwing.
        /// </summary>
        public float TileX(int iIndex) { using (MArMaterialImage i = GetImage(iIndex)) return i == null ? 0f : i.TileX; }
        public float TileY(int iIndex) { using (MArMaterialImage i = GetImage(iIndex)) return i == null ? 0f : i.TileY; }

        /// <summary>
        /// An empty slot reads as false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool MirrorTilesOn(int iIndex) { using (MArMaterialImage i = GetImage(iIndex)) return i != null && i.MirrorTilesOn; }

        /// <summary>
        /// Copies image into slot iIndex; null empties the slot.
        /// </summary>
        public unsafe void SetImage(int iIndex, MArMaterialImage image) {
            // The source is read through its read pointer, so a read-only image wrapper can be
            // copied in, while the material's own WritePtr check still applies.
            NativeMethods.ArMaterial_SetImage(WritePtr("SetImage"), iIndex, image == null ? null : image.m_cptr);
        }

        /// <summary>
        /// A copy of the blend image that the caller owns, or null when there is none.
        /// </summary>
        public unsafe MArImageMap BlendImage() {
            // Index -1 selects the blend image through the same native accessor as the numbered
            // slots, and the result is wrapped as an MArImageMap instead of an MArMaterialImage.
            CArObject* local_ptr = NativeMethods.ArMaterial_GetImage(m_cptr, -1);
            if (local_ptr == null) {
                return null;
            }
            return new MArImageMap(local_ptr, true, null);
        }

        public unsafe void SetBlendImage(MArImageMap image) {
            // This is the same native setter as SetImage with index -1, and null clears the blend
            // image.
            NativeMethods.ArMaterial_SetImage(WritePtr("SetBlendImage"), -1, image == null ? null : image.m_cptr);
        }

        /// <summary>
        /// The native thumbnail bytes (owned by the material; copy them) and their count in iLength.
        /// </summary>
        public unsafe IntPtr Thumbnail(ref int iLength) {
            // The length goes through a local because the native call takes a pointer, and a ref
            // parameter cannot be addressed without pinning.
            int local_len = 0;
            IntPtr local_return = NativeMethods.ArMaterial_Thumbnail(m_cptr, &local_len);
            iLength = local_len;
            return local_return;
        }

        public unsafe string ToXMLString([MarshalAs(UnmanagedType.U1)] bool bIncludeHeader) {
            // Init with an empty path keeps the writer in memory. The string must be taken inside
            // the using block, because leaving it disposes the writer.
            using (MArXmlWriter local_writer = new MArXmlWriter()) {
                local_writer.Init("");
                NativeMethods.ArMaterial_Write(m_cptr, local_writer.m_ptr, 1);
                return NativeMethods.ArXmlWriter_ToString(local_writer.m_ptr, bIncludeHeader ? 1 : 0);
            }
        }

        /// <summary>
        /// Releases the native object now and removes this wrapper from finalization, so the
        /// finalizer does not run FinalizeNative a second time.
        /// </summary>
        private unsafe void DisposeNative() {
            FinalizeNative();
            System.GC.SuppressFinalize(this);
        }

        private unsafe void FinalizeNative() {
            CArMaterial* local_dptr;
            // Only a writable, owning wrapper destroys the object, as MArMapping does.
            if (m_ptr != null && m_bDoDelete) {
                // The native destructor runs before the memory is freed, so the material's own
                // cleanup happens before its storage is released.
                local_dptr = m_ptr;
                NativeMethods.ArMaterial__ArMaterial(local_dptr);
                NativeMethods.OperatorDelete(local_dptr);
            }
            // All three fields are reset whether or not anything was deleted, so a repeated call
            // does nothing and later writes throw ConstException.
            m_bDoDelete = false;
            m_ptr = null;
            m_cptr = null;
        }
    }
}
