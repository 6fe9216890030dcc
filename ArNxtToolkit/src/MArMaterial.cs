/*
 * Wraps a native material object so managed code can build and edit its node tree, read and write
 * it as XML, set a thumbnail, and read or change preview fields at fixed byte offsets. Each
 * wrapper holds a writable pointer and a readable pointer. Getters use the readable one, while
 * every edit first checks the writable one and throws MIROZO.ConstException when it is null. The
 * public constructors allocate raw memory, run the native constructor in place, and own the
 * result. The internal constructors and WrapNativePointer adopt an existing pointer, with
 * ownership set by m_bDoDelete. Dispose(bool) picks between the disposal and finalizer teardown
 * paths.
 */
using System;
using System.Runtime.InteropServices;
using MIROZO;

// Native name   : ArMaterial
namespace ArNxtToolkit {
    
    public partial class MArMaterial : IArMaterial, System.IDisposable
    {
        /// <summary>
        /// Values jump from 7 to 0x64 (100), so the range is not contiguous and cannot be iterated
        /// as 0..N.
        /// </summary>
        public enum kEditorTemplate {
            kTemplateNone = 0x0,
            kTemplateMetal = 0x1,
            kTemplateGlass = 0x2,
            kTemplateTextured = 0x3,
            kTemplateClear = 0x4,
            kTemplateFlat = 0x5,
            kTemplatePlastic = 0x6,
            kTemplateGlossy = 0x7,
            kTemplateMarble = 0x64,
            kTemplateGranite = 0x65
        }

        /// <summary>
        /// A single named constant rather than a set of choices, so kMaxImages is used as the
        /// number 4.
        /// </summary>
        public enum kMapping {
            kMaxImages = 0x4
        }

        /// <summary>
        /// NodeType and CreateNode take and return plain int, so values here are never checked
        /// against this enum.
        /// </summary>
        public enum kNodeType {
            kMarble = 0x0,
            kGranite = 0x1,
            kWood = 0x2,
            kTile = 0x3,
            kMask = 0x4,
            kBlend = 0x5,
            kClearFinish = 0x6,
            kAngularBlend = 0x7
        }

        /// <summary>
        /// PreviewGeometry stores a plain int at offset 4, so values outside 0..2 are not rejected.
        /// </summary>
        public enum kPreviewGeometry {
            kSphere = 0x0,
            kCube = 0x1,
            kHorizontalSlab = 0x2
        }

        /// <summary>
        /// Each alias has the value of the pointer name above it, for example kLeft ==
        /// kPtrFirstChild == 2. Either name gives the same result when passed to
        /// SetMaterialTreePtr.
        /// </summary>
        public enum kPtrPos {
            kPtrRoot = 0x0,
            kPtrParent = 0x1,
            kPtrFirstChild = 0x2,
            kPtrSecondChild = 0x3,
            kRoot = kPtrRoot,
            kParent = kPtrParent,
            kLeft = kPtrFirstChild,
            kRight = kPtrSecondChild
        }

        /// <summary>
        /// kWhite and kPlastic share 0. Comparisons treat them as equal, and Enum.ToString cannot
        /// tell which name was meant.
        /// </summary>
        public enum ArHighlightType {
            kWhite = 0x0,
            kPlastic = 0x0,
            kMetallic = 0x1,
            kCustom = 0x2
        }

        /// <summary>
        /// m_ptr is the writable pointer and m_cptr the readable one. Getters below read through
        /// m_cptr and work on read-only wrappers. Setters and edits need m_ptr and throw
        /// MIROZO.ConstException without it.
        /// </summary>
        internal unsafe CArMaterial* m_ptr;
        internal unsafe CArMaterial* m_cptr;
        /// <summary>
        /// Stored only to keep the owning object reachable while this wrapper uses memory that the
        /// owner holds.
        /// </summary>
        internal object m_pOwnerObject;
        /// <summary>
        /// True for wrappers made by the public constructors. ReleaseOwnership, SetDoDeleteFlag and
        /// the internal constructors can change it.
        /// </summary>
        internal bool m_bDoDelete;
        /// <summary>
        /// Copy constructor. It reads the source through m_cptr, so a read-only source can be
        /// copied. It uses the same 0x230-byte allocation and the same failure guard as the default
        /// constructor.
        /// </summary>
        public unsafe MArMaterial(MArMaterial mat) {
            m_bDoDelete = true;
            CArMaterial* pNewMaterial;
            CArMaterial* pMemory;
            
            pMemory = (CArMaterial*)NativeMethods.OperatorNew((uint)sizeof(CArMaterial));
            bool bConstructed = false;
            try {
              if (pMemory == null) {
                pNewMaterial = null;
              }
              else {
                // The new object is built in place from the source's read pointer, so the source
                // wrapper itself is only read.
                pNewMaterial = NativeMethods.ArMaterial_ArMaterial(pMemory, mat.m_cptr);
              }
              bConstructed = true;
            }
            finally {
              // bConstructed stays false only when the native constructor threw. The raw block is
              // then returned and the exception continues to the caller, so no half-built object
              // is kept.
              if (!bConstructed) {
                NativeMethods.OperatorDelete(pMemory);
              }
            }
            m_ptr = pNewMaterial;
            m_cptr = pNewMaterial;
        }

        /// <summary>
        /// Builds a fresh native material in newly allocated memory, then gives PreviewScale its
        /// starting value.
        /// </summary>
        public unsafe MArMaterial() {
            m_bDoDelete = true;
            CArMaterial* pNewMaterial;
            CArMaterial* pMemory;
            
            pMemory = (CArMaterial*)NativeMethods.OperatorNew((uint)sizeof(CArMaterial));
            bool bConstructed = false;
            try {
              if (pMemory == null) {
                pNewMaterial = null;
              }
              else {
                // Runs the native constructor on the raw block, and its returned pointer becomes
                // both m_ptr and m_cptr.
                pNewMaterial = NativeMethods.ArMaterial_ArMaterial(pMemory);
              }
              bConstructed = true;
            }
            finally {
              if (!bConstructed) {
                NativeMethods.OperatorDelete(pMemory);
              }
            }
            m_ptr = pNewMaterial;
            m_cptr = pNewMaterial;
            // Only the default constructor writes 0.508 to offset 8, the field PreviewScale reads.
            // The copy constructor leaves that field as its native constructor set it.
            if ((pNewMaterial != null)) {
                *(float*)(((byte*) pNewMaterial) + 8) = 0.508f;
            }
        }

        /// <summary>
        /// Leaves both pointers null, and m_bDoDelete keeps its default of false. A subclass can
        /// attach a pointer later with SetNativePointers, which accepts one only while both
        /// pointers are still null.
        /// </summary>
        protected unsafe MArMaterial(System.ValueType s) {
            m_ptr = null;
            m_cptr = null;
        }

        
        
        /// <summary>
        /// Borrowed read-only view: m_ptr stays null and disposal deletes nothing.
        /// </summary>
        internal unsafe MArMaterial(CArMaterial* ptr, object owner) {
            m_cptr = ptr;
            m_ptr = null;
            m_bDoDelete = false;
            m_pOwnerObject = owner;
        }

        
        
        /// <summary>
        /// Writable wrapper with no owner reference. handleDelete decides whether disposal destroys
        /// the native object.
        /// </summary>
        internal unsafe MArMaterial(CArMaterial* ptr, [MarshalAs(UnmanagedType.U1)] bool handleDelete) {
            m_bDoDelete = handleDelete;
            m_ptr = ptr;
            m_cptr = ptr;
            m_pOwnerObject = null;
        }

        
        
        /// <summary>
        /// Writable wrapper that also keeps owner reachable, for native memory that another object
        /// may hold.
        /// </summary>
        internal unsafe MArMaterial(CArMaterial* ptr, [MarshalAs(UnmanagedType.U1)] bool handleDelete,
            object owner) {
            m_bDoDelete = handleDelete;
            m_ptr = ptr;
            m_cptr = ptr;
            m_pOwnerObject = owner;
        }

        
        
        /// <summary>
        /// Clearing the flag means later disposal leaves the native object alive, for when another
        /// party takes responsibility for it. Subclasses may override this.
        /// </summary>
        internal virtual void ReleaseOwnership() {
            m_bDoDelete = false;
        }

        
        /// <summary>
        /// Swaps both pointers without changing m_bDoDelete or the owner. Passing a null ptr with a
        /// non-null cptr turns the wrapper read-only.
        /// </summary>
        internal unsafe void SetPointers(CArMaterial* cptr, CArMaterial* ptr) {
            m_cptr = cptr;
            m_ptr = ptr;
        }

        
        
        protected void SetDoDeleteFlag([MarshalAs(UnmanagedType.U1)] bool on) {
            m_bDoDelete = on;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        
        protected unsafe bool SetNativePointers(System.IntPtr ptr, [MarshalAs(UnmanagedType.U1)] bool bConstOnly) {
            // Attaches only once: fails if either pointer is already set or ptr is zero.
            if ((((null != m_cptr) || (null != m_ptr)) || (ptr == System.IntPtr.Zero))) {
                return false;
            }
            // The read pointer is always set, so getters work even when bConstOnly keeps the
            // wrapper read-only.
            m_cptr = (CArMaterial*)ptr.ToPointer();
            if (!bConstOnly) {
                m_ptr = (CArMaterial*)ptr.ToPointer();
            }
            return true;
        }

        
        
        /// <summary>
        /// Lets a subclass set the owner after construction, since the protected constructor leaves
        /// it unset.
        /// </summary>
        protected void SetOwnerReference(object owner) {
            m_pOwnerObject = owner;
        }

        
        
        /// <summary>
        /// Returns the read pointer, which read-only wrappers also hold. The result is IntPtr.Zero
        /// for an empty wrapper.
        /// </summary>
        public unsafe IntPtr InternalPointer {
            get {
                return new System.IntPtr(m_cptr);
            }
        }

        public static unsafe MArMaterial WrapNativePointer(System.IntPtr ptr,
            [MarshalAs(UnmanagedType.U1)] bool isConst,
            [MarshalAs(UnmanagedType.U1)] bool doDelete) {
            // Zero gives a null reference rather than an empty wrapper, so callers must check for
            // null.
            if (ptr == System.IntPtr.Zero) {
                return null;
            }
            // A const wrapper ignores doDelete and never frees the native object.
            if (isConst) {
                return new MArMaterial((CArMaterial*)ptr.ToPointer(), null);
            }
            // Writable wrapper with no owner. Disposal frees the native object only when doDelete
            // is true.
            return new MArMaterial((CArMaterial*)ptr.ToPointer(), doDelete, null);
        }

        
        /// <summary>
        /// A native call through the read pointer, so it also works on read-only wrappers.
        /// </summary>
        public unsafe int NodeType {
            get {
                return NativeMethods.ArMaterial_iGetNodeType(m_cptr);
            }
        }

        
        /// <summary>
        /// iType is forwarded unchecked. For example, passing (int)kNodeType.kBlend sends 5.
        /// </summary>
        public unsafe void CreateNode(int iType) {
            CArMaterial* local_ptr;
            local_ptr = m_ptr;
            if (null == local_ptr) {
                throw new MIROZO.ConstException("MArMaterial", "CreateNode");
            }
            NativeMethods.ArMaterial_CreateNode(local_ptr,iType);
        }

        
        /// <summary>
        /// Needs a writable wrapper and returns nothing, so callers get no status from the native
        /// call.
        /// </summary>
        public unsafe void CollapseNode() {
            CArMaterial* local_ptr;
            local_ptr = m_ptr;
            if (null == local_ptr) {
                throw new MIROZO.ConstException("MArMaterial", "CollapseNode");
            }
            NativeMethods.ArMaterial_CollapseNode(local_ptr);
        }

        
        /// <summary>
        /// Both iChild and the returned status pass through unchanged.
        /// </summary>
        public unsafe int Prune(int iChild) {
            CArMaterial* local_ptr;
            local_ptr = m_ptr;
            if (null == local_ptr) {
                throw new MIROZO.ConstException("MArMaterial", "Prune");
            }
            return NativeMethods.ArMaterial_Prune(local_ptr,iChild);
        }

        
        /// <summary>
        /// The writable check on this object comes first, so a read-only wrapper throws even when
        /// pArMat is null.
        /// </summary>
        public unsafe int Replace(MArMaterial pArMat) {
            CArMaterial* local_ptr;
            CArMaterial* local_this_ptr;
            local_this_ptr = m_ptr;
            if (null == local_this_ptr) {
                throw new MIROZO.ConstException("MArMaterial", "Replace");
            }
            // The argument's writable pointer is passed, so a null or read-only argument reaches
            // the native call as null.
            if (pArMat != null) {
                local_ptr = pArMat.m_ptr;
            } else {
                local_ptr = null;
            }
            return NativeMethods.ArMaterial_Replace(local_this_ptr,local_ptr);
        }

        
        public unsafe int Read(MArXmlReader pReader, MArXmlNode pParent) {
            CArMaterial* local_this_ptr;
            CArXmlNode* local_parent_ptr;
            // The const check comes before the reader check, so a read-only material throws even
            // when pReader is null.
            local_this_ptr = m_ptr;
            if (null == local_this_ptr) {
                throw new MIROZO.ConstException("MArMaterial", "Read");
            }
            // A null reader returns 0 without calling native code. A null parent is passed on as
            // null. ReadI, ReadLeaf and ReadNode follow the same rules.
            if (pReader != null) {
                if (pParent != null) {
                    local_parent_ptr = pParent.m_ptr;
                } else {
                    local_parent_ptr = null;
                }
                // The reader's writable pointer is the one forwarded.
                return NativeMethods.ArMaterial_Read(local_this_ptr,pReader.m_ptr,local_parent_ptr);
            }
            return 0;
        }

        
        /// <summary>
        /// Same checks and argument handling as Read, ending in a different native entry point.
        /// </summary>
        public unsafe int ReadI(MArXmlReader pReader, MArXmlNode pParent) {
            CArMaterial* local_this_ptr;
            CArXmlNode* local_parent_ptr;
            local_this_ptr = m_ptr;
            if (null == local_this_ptr) {
                throw new MIROZO.ConstException("MArMaterial", "ReadI");
            }
            if (pReader != null) {
                if (pParent != null) {
                    local_parent_ptr = pParent.m_ptr;
                } else {
                    local_parent_ptr = null;
                }
                return NativeMethods.ArMaterial_ReadI(local_this_ptr,pReader.m_ptr,local_parent_ptr);
            }
            return 0;
        }

        
        /// <summary>
        /// Same as Read, but calls the leaf-reading native entry point.
        /// </summary>
        public unsafe int ReadLeaf(MArXmlReader pReader, MArXmlNode pParent) {
            CArMaterial* local_this_ptr;
            CArXmlNode* local_parent_ptr;
            local_this_ptr = m_ptr;
            if (null == local_this_ptr) {
                throw new MIROZO.ConstException("MArMaterial", "ReadLeaf");
            }
            if (pReader != null) {
                if (pParent != null) {
                    local_parent_ptr = pParent.m_ptr;
                } else {
                    local_parent_ptr = null;
                }
                return NativeMethods.ArMaterial_ReadLeaf(local_this_ptr,pReader.m_ptr,local_parent_ptr);
            }
            return 0;
        }

        
        /// <summary>
        /// Same as Read, but calls the node-reading native entry point.
        /// </summary>
        public unsafe int ReadNode(MArXmlReader pReader, MArXmlNode pParent) {
            CArMaterial* local_this_ptr;
            CArXmlNode* local_parent_ptr;
            local_this_ptr = m_ptr;
            if (null == local_this_ptr) {
                throw new MIROZO.ConstException("MArMaterial", "ReadNode");
            }
            if (pReader != null) {
                if (pParent != null) {
                    local_parent_ptr = pParent.m_ptr;
                } else {
                    local_parent_ptr = null;
                }
                return NativeMethods.ArMaterial_ReadNode(local_this_ptr,pReader.m_ptr,local_parent_ptr);
            }
            return 0;
        }

        
        /// <summary>
        /// Needs a writable wrapper even though it only writes the material out. For example, bRoot
        /// true sends 1 and false sends 0.
        /// </summary>
        public unsafe int Write(MArXmlWriter pWriter,
            [MarshalAs(UnmanagedType.U1)] bool bRoot) {
            CArMaterial* local_this_ptr;
            local_this_ptr = m_ptr;
            if (null == local_this_ptr) {
                throw new MIROZO.ConstException("MArMaterial", "Write");
            }
            // A null writer returns 0 without calling native code. bRoot is passed as 1 or 0.
            // WriteLeaf and WriteNode behave the same way.
            if (pWriter != null) {
                return NativeMethods.ArMaterial_Write(local_this_ptr,pWriter.m_ptr,bRoot ? 1 : 0);
            }
            return 0;
        }

        
        /// <summary>
        /// Same checks as Write, without a root flag.
        /// </summary>
        public unsafe int WriteLeaf(MArXmlWriter pWriter) {
            CArMaterial* local_this_ptr;
            local_this_ptr = m_ptr;
            if (null == local_this_ptr) {
                throw new MIROZO.ConstException("MArMaterial", "WriteLeaf");
            }
            if (pWriter != null) {
                return NativeMethods.ArMaterial_WriteLeaf(local_this_ptr,pWriter.m_ptr);
            }
            return 0;
        }

        
        /// <summary>
        /// Same checks as Write, without a root flag.
        /// </summary>
        public unsafe int WriteNode(MArXmlWriter pWriter) {
            CArMaterial* local_this_ptr;
            local_this_ptr = m_ptr;
            if (null == local_this_ptr) {
                throw new MIROZO.ConstException("MArMaterial", "WriteNode");
            }
            if (pWriter != null) {
                return NativeMethods.ArMaterial_WriteNode(local_this_ptr,pWriter.m_ptr);
            }
            return 0;
        }

        
        /// <summary>
        /// Copying ptr's value before the const check has no side effect, so a read-only wrapper
        /// still throws before any native code runs.
        /// </summary>
        public unsafe void SetThumbnail(ref IntPtr ptr, int iLength) {
            CArMaterial* local_this_ptr;
            local_this_ptr = m_ptr;
            void *local_ptr;
            // The value held in ptr is forwarded, not the address of the variable. ptr itself is
            // never reassigned, and iLength is passed through unchecked.
            local_ptr = (void *)ptr;
            if (null == local_this_ptr) {
                throw new MIROZO.ConstException("MArMaterial", "SetThumbnail");
            }
            NativeMethods.ArMaterial_SetThumbnail(local_this_ptr,local_ptr,iLength);
        }

        
        
        /// <summary>
        /// Read-only and read through m_cptr, so read-only wrappers can use it too.
        /// </summary>
        public unsafe int ThumbnailSize {
            get {
                // Int at offset 0x22c.
                return *(int*)(((byte*) m_cptr) + 0x22c);
            }
        }

        /// <summary>
        /// iLevel and iPath are forwarded as given, and the native status is returned.
        /// </summary>
        public unsafe int SetMaterialTreePtr(uint iLevel, uint iPath) {
            CArMaterial* local_ptr;
            local_ptr = m_ptr;
            if (null == local_ptr) {
                throw new MIROZO.ConstException("MArMaterial", "SetMaterialTreePtr");
            }
            return NativeMethods.ArMaterial_SetMaterialTreePtr(local_ptr,iLevel,iPath);
        }

        /// <summary>
        /// kWhere is converted by value, so an alias such as kRoot sends the same 0 as kPtrRoot.
        /// </summary>
        public unsafe int SetMaterialTreePtr(MArMaterial.kPtrPos kWhere) {
            CArMaterial* local_ptr;
            local_ptr = m_ptr;
            if (null == local_ptr) {
                throw new MIROZO.ConstException("MArMaterial", "SetMaterialTreePtr");
            }
            // The cast relies on kPtrPos having the same numeric values as CArMaterial.PtrPos.
            return NativeMethods.ArMaterial_SetMaterialTreePtr(local_ptr,(CArMaterial.PtrPos)kWhere);
        }

        
        
        public unsafe uint PtrPath {
            get {
                // 16-bit unsigned value at 0x224 widened to uint, so results stay in 0..65535.
                // PtrLevel reads the neighbouring value at 0x226.
                return *(ushort*)(((byte*) m_cptr) + 0x224);
            }
        }

        
        
        /// <summary>
        /// The field at 0x226 sits directly after PtrPath's two bytes. For example, a stored 0xFFFF
        /// reads as 65535.
        /// </summary>
        public unsafe uint PtrLevel {
            get {
                return *(ushort*)(((byte*) m_cptr) + 0x226);
            }
        }

        
        
        /// <summary>
        /// The stored int is not checked against kPreviewGeometry.
        /// </summary>
        public unsafe int PreviewGeometry {
            get {
                // Int at offset 4. Setters name their exceptions with a "set" prefix, such as
                // "setPreviewGeometry".
                return *(int*)(((byte*) m_cptr) + 4);
            }
            set {
                CArMaterial* local_ptr;
                local_ptr = m_ptr;
                if (null == local_ptr) {
                    throw new MIROZO.ConstException("MArMaterial", "setPreviewGeometry");
                }
                *(int*)(((byte*) local_ptr) + 4) = value;
            }
        }

        
        
        /// <summary>
        /// Float at offset 8. The default constructor sets it to 0.508, and setters store any
        /// value, including zero or negative ones.
        /// </summary>
        public unsafe float PreviewScale {
            get {
                return *(float*)(((byte*) m_cptr) + 8);
            }
            set {
                CArMaterial* local_ptr;
                local_ptr = m_ptr;
                if (null == local_ptr) {
                    throw new MIROZO.ConstException("MArMaterial", "setPreviewScale");
                }
                *(float*)(((byte*) local_ptr) + 8) = value;
            }
        }

        
        
        /// <summary>
        /// Int at offset 0xc. Values are not checked against kEditorTemplate.
        /// </summary>
        public unsafe int Template {
            // Reads through m_cptr, so read-only wrappers can get the template value.
            get {
                return *(int*)(((byte*) m_cptr) + 0xc);
            }
            set {
                CArMaterial* local_ptr;
                local_ptr = m_ptr;
                if (null == local_ptr) {
                    throw new MIROZO.ConstException("MArMaterial", "setTemplate");
                }
                *(int*)(((byte*) local_ptr) + 0xc) = value;
            }
        }

        
        /// <summary>
        /// Forwards to the bool overload with true.
        /// </summary>
        public string ToXMLString() {
            return ToXMLString(true);
        }

        /// <summary>
        /// disposing true takes the DisposeNative path, and false the finalizer path.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            // true comes from the public Dispose, and false from finalization.
            if (disposing) {
                this.DisposeNative();
            }
            else {
                this.FinalizeNative();
            }
        }

        
        /// <summary>
        /// The public entry point for deterministic cleanup. It also tells the GC not to run a
        /// finalizer for this object.
        /// </summary>
        public void Dispose() {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
