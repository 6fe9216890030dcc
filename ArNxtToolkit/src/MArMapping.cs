/*
 * Wraps a native CArMapping and exposes its fields by reading and writing fixed byte offsets in
 * the native memory. The public constructor allocates and constructs a new native object and owns
 * it. The internal constructors and WrapNativePointer adopt an existing pointer, either read-only
 * or writable, with or without the right to delete it. Getters read through m_cptr, while setters
 * and Init write through m_ptr, so whoever sets the pointers decides whether the wrapper can
 * write. Dispose destroys the native object only when the wrapper owns it, then nulls both
 * pointers.
 */
using System;
using System.Runtime.InteropServices;
using MIROZO;

// Native name   : ArMapping
// Description   : Class Getters and Setters for ArMapping
namespace ArNxtToolkit {
    
    /// <summary>
    /// Managed wrapper over a native CArMapping. m_ptr is the writable pointer and m_cptr the
    /// readable one. A wrapper with only m_cptr set is read-only, and every setter throws
    /// MIROZO.ConstException for it. The native object is destroyed only when m_bDoDelete is set.
    /// </summary>
    public class MArMapping : IArMapping, System.IDisposable
    {
        /// <summary>
        /// Type and Init take a plain int, so nothing here checks that a stored value is one of
        /// these members.
        /// </summary>
        public enum kType {
            kUnknown = 0x0,
            kDefault = 0x1,
            kBox = 0x2,
            kPlanar = 0x3,
            kCylindrical = 0x4,
            kAzimuthal = 0x5,
            kEquirectangular = 0x6,
            kUV = 0x7
        }

        internal unsafe CArMapping* m_ptr;
        internal unsafe CArMapping* m_cptr;
        /// <summary>
        /// Holding this reference keeps the owner object alive for as long as this wrapper is
        /// reachable; nothing in this class reads it.
        /// </summary>
        internal object m_pOwnerObject;
        /// <summary>
        /// When true, disposal runs the native destructor and frees the memory; ReleaseOwnership or
        /// SetDoDeleteFlag(false) clear it so the native object outlives the wrapper.
        /// </summary>
        internal bool m_bDoDelete;

        public unsafe MArMapping() {
            m_bDoDelete = true;
            CArMapping* pNewMapping;
            CArMapping* pMemory;
            
            // Raw memory is allocated first and the native constructor then runs in place; if that
            // call throws, bConstructed stays false and the finally block frees the allocation so
            // it is not leaked.
            pMemory = (CArMapping*)NativeMethods.OperatorNew((uint)sizeof(CArMapping));
            bool bConstructed = false;
            try {
              // On a null allocation both pointers end null: setters and Init then throw
              // ConstException, and the Origin and axis getters return zeroed values.
              if (pMemory == null) {
                pNewMapping = null;
              }
              else {
                pNewMapping = NativeMethods.ArMapping_ArMapping(pMemory);
              }
              bConstructed = true;
            }
            finally {
              if (!bConstructed) {
                NativeMethods.OperatorDelete(pMemory);
              }
            }
            m_ptr = pNewMapping;
            m_cptr = pNewMapping;
        }

        /// <summary>
        /// Leaves both pointers null and the delete flag false for a derived class, which attaches
        /// a native object later through SetNativePointers; the ValueType argument is ignored.
        /// </summary>
        protected unsafe MArMapping(System.ValueType s) {
            m_ptr = null;
            m_cptr = null;
        }

        
        
        /// <summary>
        /// Read-only borrow: because m_ptr stays null, setters and Init throw and disposal never
        /// deletes the native object.
        /// </summary>
        internal unsafe MArMapping(CArMapping* ptr, object owner) {
            m_cptr = ptr;
            m_ptr = null;
            m_bDoDelete = false;
            m_pOwnerObject = owner;
        }

        
        
        /// <summary>
        /// Writable wrapper; handleDelete alone decides whether disposal destroys the native
        /// object.
        /// </summary>
        internal unsafe MArMapping(CArMapping* ptr, [MarshalAs(UnmanagedType.U1)] bool handleDelete) {
            m_bDoDelete = handleDelete;
            m_ptr = ptr;
            m_cptr = ptr;
            m_pOwnerObject = null;
        }

        
        
        internal unsafe MArMapping(CArMapping* ptr, [MarshalAs(UnmanagedType.U1)] bool handleDelete,
            object owner) {
            m_bDoDelete = handleDelete;
            m_ptr = ptr;
            m_cptr = ptr;
            m_pOwnerObject = owner;
        }

        
        
        /// <summary>
        /// After this call, disposal only clears the pointers and leaves the native object alive
        /// for whichever code now holds it.
        /// </summary>
        internal virtual void ReleaseOwnership() {
            m_bDoDelete = false;
        }

        
        /// <summary>
        /// Sets the two pointers independently and leaves ownership unchanged; a null ptr with a
        /// non-null cptr makes the wrapper read-only.
        /// </summary>
        internal unsafe void SetPointers(CArMapping* cptr, CArMapping* ptr) {
            m_cptr = cptr;
            m_ptr = ptr;
        }

        
        
        protected void SetDoDeleteFlag([MarshalAs(UnmanagedType.U1)] bool on) {
            m_bDoDelete = on;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        
        protected unsafe bool SetNativePointers(System.IntPtr ptr, [MarshalAs(UnmanagedType.U1)] bool bConstOnly) {
            // Attaches only once: it fails if either pointer is already set or if ptr is zero.
            // With bConstOnly only m_cptr is set, giving a read-only wrapper, and the delete flag
            // is left for SetDoDeleteFlag to set.
            if ((((null != m_cptr) || (null != m_ptr)) || (ptr == System.IntPtr.Zero))) {
                return false;
            }
            m_cptr = (CArMapping*)ptr.ToPointer();
            if (!bConstOnly) {
                m_ptr = (CArMapping*)ptr.ToPointer();
            }
            return true;
        }

        
        
        protected void SetOwnerReference(object owner) {
            m_pOwnerObject = owner;
        }

        
        
        /// <summary>
        /// Returns the read pointer, which is set for both read-only and writable wrappers, and is
        /// zero after disposal.
        /// </summary>
        public unsafe IntPtr InternalPointer {
            get {
                return new System.IntPtr(m_cptr);
            }
        }

        
        
        /// <summary>
        /// Runs the native destructor before freeing, matching the allocate-then-construct order of
        /// the public constructor. The flag and pointers are cleared even when nothing is deleted,
        /// so a second call finds m_ptr null and does nothing.
        /// </summary>
        private unsafe void DisposeNative() {
            CArMapping* local_dptr;
            if (m_ptr != null) {
                if (m_bDoDelete) {
                    local_dptr = m_ptr;
                    NativeMethods.ArMapping__ArMapping(local_dptr);
                    NativeMethods.OperatorDelete(local_dptr);
                }
            }
            m_bDoDelete = false;
            m_ptr = null;
            m_cptr = null;
            System.GC.SuppressFinalize(this);
        }

        
        
        /// <summary>
        /// Performs the same teardown as DisposeNative but skips SuppressFinalize, because it runs
        /// on the finalizer path.
        /// </summary>
        private unsafe void FinalizeNative() {
            CArMapping* local_dptr;
            if (m_ptr != null) {
                if (m_bDoDelete) {
                    local_dptr = m_ptr;
                    NativeMethods.ArMapping__ArMapping(local_dptr);
                    NativeMethods.OperatorDelete(local_dptr);
                }
            }
            m_bDoDelete = false;
            m_ptr = null;
            m_cptr = null;
        }

        /// <summary>
        /// Returns null for a zero pointer. isConst takes precedence, so a const wrapper never
        /// deletes whatever doDelete says.
        /// </summary>
        public static unsafe MArMapping WrapNativePointer(System.IntPtr ptr,
            [MarshalAs(UnmanagedType.U1)] bool isConst,
            [MarshalAs(UnmanagedType.U1)] bool doDelete) {
            if (ptr == System.IntPtr.Zero) {
                return null;
            }
            if (isConst) {
                return new MArMapping((CArMapping*)ptr.ToPointer(), null);
            }
            return new MArMapping((CArMapping*)ptr.ToPointer(), doDelete, null);
        }

        
        /// <summary>
        /// Forwards iType to the native Init with the four remaining arguments fixed at 0, and
        /// returns the native int result unchanged.
        /// </summary>
        public unsafe int Init(int iType) {
            CArMapping* local_ptr;
            local_ptr = m_ptr;
            if (null == local_ptr) {
                throw new MIROZO.ConstException("MArMapping", "Init");
            }
            return NativeMethods.ArMapping_Init(local_ptr,iType,0,0,0,0);
        }

        
        
        /// <summary>
        /// Origin is the first three floats of the native object, at byte offsets 0, 4 and 8.
        /// </summary>
        public unsafe ArNxt3fPoint Origin {
            get {
                float* local_fptr;
                ArNxt3fPoint local_ret;
                local_ret = new ArNxt3fPoint();
                // Reads through m_cptr, so a read-only wrapper reads the native point too.
                local_fptr = (float*) m_cptr;
                if ((local_fptr != null)) {
                    local_ret.m_x = local_fptr[0];
                    local_ret.m_y = local_fptr[1];
                    local_ret.m_z = local_fptr[2];
                }
                return local_ret;
            }
            // Writes the three floats in place at offsets 0, 4 and 8, with no copy or validation
            // of the values.
            set {
                CArMapping* local_ptr;
                local_ptr = m_ptr;
                if (null == local_ptr) {
                    throw new MIROZO.ConstException("MArMapping", "Origin");
                }
                *(float*)local_ptr = value.m_x;
                *(float*)(((byte*) this.m_ptr) + 4) = value.m_y;
                *(float*)(((byte*) this.m_ptr) + 8) = value.m_z;
            }
        }
        
        /// <summary>
        /// ZAxis holds the three floats at 0xc, 0x10 and 0x14, directly after Origin; the address
        /// is computed before the null check but is read only after it passes.
        /// </summary>
        public unsafe ArNxt3fVector ZAxis {
            get {
                float* local_fptr;
                ArNxt3fVector local_ret;
                local_ret = new ArNxt3fVector();
                local_fptr = (float*)(((byte*) m_cptr) + 0xc);
                if ((m_cptr != null)) {
                    local_ret.m_x = local_fptr[0];
                    local_ret.m_y = local_fptr[1];
                    local_ret.m_z = local_fptr[2];
                }
                return local_ret;
            }
            set {
                CArMapping* local_ptr;
                local_ptr = m_ptr;
                if (null == local_ptr) {
                    throw new MIROZO.ConstException("MArMapping", "ZAxis");
                }
                *(float*)(((byte*) local_ptr) + 0xc) = value.m_x;
                *(float*)(((byte*) this.m_ptr) + 0x10) = value.m_y;
                *(float*)(((byte*) this.m_ptr) + 0x14) = value.m_z;
            }
        }
        
        /// <summary>
        /// XAxis follows at 0x18, 0x1c and 0x20; a null m_cptr gives a zero vector, as in ZAxis.
        /// </summary>
        public unsafe ArNxt3fVector XAxis {
            get {
                float* local_fptr;
                ArNxt3fVector local_ret;
                local_ret = new ArNxt3fVector();
                local_fptr = (float*)(((byte*) m_cptr) + 0x18);
                if ((m_cptr != null)) {
                    local_ret.m_x = local_fptr[0];
                    local_ret.m_y = local_fptr[1];
                    local_ret.m_z = local_fptr[2];
                }
                return local_ret;
            }
            set {
                CArMapping* local_ptr;
                local_ptr = m_ptr;
                if (null == local_ptr) {
                    throw new MIROZO.ConstException("MArMapping", "XAxis");
                }
                *(float*)(((byte*) local_ptr) + 0x18) = value.m_x;
                *(float*)(((byte*) this.m_ptr) + 0x1c) = value.m_y;
                *(float*)(((byte*) this.m_ptr) + 0x20) = value.m_z;
            }
        }
        
        /// <summary>
        /// A raw 32-bit int at offset 0x30, so any int can be written here, not only kType values.
        /// </summary>
        public unsafe int Type {
            get {
                return *(int*)(((byte*) m_cptr) + 0x30);
            }
            set {
                CArMapping* local_ptr;
                local_ptr = m_ptr;
                if (null == local_ptr) {
                    throw new MIROZO.ConstException("MArMapping", "Type");
                }
                *(int*)(((byte*) local_ptr) + 0x30) = value;
            }
        }
        
        /// <summary>
        /// True only when the int at offset 0x34 is positive, so zero or negative gives false;
        /// there is no setter.
        /// </summary>
        public unsafe bool HasMatrix {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                return *(int*)(((byte*) m_cptr) + 0x34) > 0;
            }
        }

        
        /// <summary>
        /// disposing is true when called from Dispose() and false on the finalizer path, which is
        /// the one path that leaves finalization unsuppressed.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                this.DisposeNative();
            }
            else {
                this.FinalizeNative();
            }
        }

        
        /// <summary>
        /// Afterwards setters and Init throw ConstException, and the Origin and axis getters return
        /// zeros.
        /// </summary>
        public void Dispose() {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
