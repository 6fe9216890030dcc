using System;
using System.Runtime.InteropServices;
using MIROZO;

// Native name   : ArImageMap, ArMaterialImage
namespace ArNxtToolkit {
    
    /// <summary>
    /// Managed wrapper over a native image map (an image file used as a map or mask). m_ptr is the
    /// writable pointer and m_cptr the readable one; setters throw MIROZO.ConstException without
    /// m_ptr. The native object is deleted only when m_bDoDelete is set.
    /// </summary>
    public class MArImageMap : MArDisposableObject<CArObject>, IArImageMap
    {
        public MArImageMap() {
        }

        internal unsafe MArImageMap(CArObject* ptr, object owner) : base(ptr, owner) {
        }

        internal unsafe MArImageMap(CArObject* ptr, [MarshalAs(UnmanagedType.U1)] bool handleDelete, object owner)
            : base(ptr, handleDelete, owner) {
        }

        public unsafe IntPtr InternalPointer {
            get { return new System.IntPtr(m_cptr); }
        }

        /// <summary>
        /// Loads the image file at path: Name becomes the path and MapName its file name. False when
        /// the file cannot be read as an image.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Init(string path) {
            return NativeMethods.ArImage_Init(WritePtr("Init"), path) != 0;
        }

        public bool IsLoaded { get { return GetB("IsLoaded"); } }
        public string Name { get { return GetS("Name"); } }
        public string MapName { get { return GetS("MapName"); } }
        public int Height { get { return GetI("Height"); } }
        public int Width { get { return GetI("Width"); } }

        /// <summary>
        /// Embedded images travel inside the material; linked ones are read from their file.
        /// </summary>
        public bool Embedded { get { return GetB("Embedded"); } set { SetB("Embedded", value); } }
        public bool Linked { get { return GetB("Linked"); } set { SetB("Linked", value); } }

        public int MaskType { get { return GetI("MaskType"); } }
        public bool ReverseMaskOn { get { return GetB("ReverseMaskOn"); } }
        public bool TransparentMaskOn { get { return GetB("TransparentMaskOn"); } }
        public bool NoColorMaskOn { get { return GetB("NoColorMaskOn"); } }
        public float MaskSensitivity { get { return GetF("MaskSensitivity"); } }
        public float MaskBlur { get { return GetF("MaskBlur"); } }
        public float AlphaMin { get { return GetF("AlphaMin"); } }
        public float AlphaMax { get { return GetF("AlphaMax"); } }

        public ArNxtColor MaskColor { get { return GetC("MaskColor"); } }

        public unsafe float PixelMask(int x, int y) {
            return NativeMethods.ArImage_PixelMask(m_cptr, x, y);
        }
    }

    /// <summary>
    /// An image in one slot of a material, with its tiling and the channels it drives.
    /// </summary>
    public class MArMaterialImage : MArImageMap, IArMaterialImage
    {
        public MArMaterialImage() {
        }

        /// <summary>
        /// Copy constructor; reads the source through m_cptr, so a read-only source can be copied.
        /// </summary>
        public unsafe MArMaterialImage(MArMaterialImage src) {
            if (src != null) {
                NativeMethods.ArObj_Copy(m_ptr, src.m_cptr);
            }
        }

        internal unsafe MArMaterialImage(CArObject* ptr, [MarshalAs(UnmanagedType.U1)] bool handleDelete, object owner)
            : base(ptr, handleDelete, owner) {
        }

        public float Strength { get { return GetF("Strength"); } set { SetF("Strength", value); } }
        public float Bump { get { return GetF("Bump"); } set { SetF("Bump", value); } }
        public float TileX { get { return GetF("TileX"); } set { SetF("TileX", value); } }
        public float TileY { get { return GetF("TileY"); } set { SetF("TileY", value); } }
        public bool MirrorTilesOn { get { return GetB("MirrorTilesOn"); } set { SetB("MirrorTilesOn", value); } }
        public float Rotation { get { return GetF("Rotation"); } set { SetF("Rotation", value); } }
        public float OffsetX { get { return GetF("OffsetX"); } set { SetF("OffsetX", value); } }
        public float OffsetY { get { return GetF("OffsetY"); } set { SetF("OffsetY", value); } }
        public bool BaseColorChannelOn { get { return GetB("BaseColorChannelOn"); } set { SetB("BaseColorChannelOn", value); } }
        public bool HighlightColorChannelOn { get { return GetB("HighlightColorChannelOn"); } set { SetB("HighlightColorChannelOn", value); } }
        public bool HighlightIntensityChannelOn { get { return GetB("HighlightIntensityChannelOn"); } set { SetB("HighlightIntensityChannelOn", value); } }
        public bool HighlightShininessChannelOn { get { return GetB("HighlightShininessChannelOn"); } set { SetB("HighlightShininessChannelOn", value); } }
        public bool HighlightShininessYChannelOn { get { return GetB("HighlightShininessYChannelOn"); } set { SetB("HighlightShininessYChannelOn", value); } }
        public bool TransparencyChannelOn { get { return GetB("TransparencyChannelOn"); } set { SetB("TransparencyChannelOn", value); } }
        public bool TranslucencyChannelOn { get { return GetB("TranslucencyChannelOn"); } set { SetB("TranslucencyChannelOn", value); } }
        public bool AttenuationChannelOn { get { return GetB("AttenuationChannelOn"); } set { SetB("AttenuationChannelOn", value); } }
        public bool TransparencyColorChannelOn { get { return GetB("TransparencyColorChannelOn"); } set { SetB("TransparencyColorChannelOn", value); } }
        public bool InvertedChannels { get { return GetB("InvertedChannels"); } set { SetB("InvertedChannels", value); } }
        public bool LockAspectRatio { get { return GetB("LockAspectRatio"); } set { SetB("LockAspectRatio", value); } }
    }
}
