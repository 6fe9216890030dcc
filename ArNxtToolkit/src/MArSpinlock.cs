/*
 * Wraps a native CArSpinlock using the same pointer and ownership rules as the other wrappers, and
 * exposes only Acquire, which forwards a spin count and a sleep argument to the native lock. There
 * is no public constructor, so instances come from WrapNativePointer or from the internal
 * constructors around an existing native lock. When the wrapper owns the lock, disposal frees its
 * native memory with OperatorDelete. A finalizer runs the same release if Dispose was never
 * called.
 */
using System;
using System.Runtime.InteropServices;
using MIROZO;

// Native name   : ArSpinlock
namespace ArNxtToolkit {
    
    public class MArSpinlock : IArSpinlock, System.IDisposable
    {
        /// <summary>
        /// Acquire uses m_ptr, while InternalPointer returns m_cptr.
        /// </summary>
        internal unsafe CArSpinlock* m_ptr;
        internal unsafe CArSpinlock* m_cptr;
        internal object m_pOwnerObject;
        internal bool m_bDoDelete;

        protected unsafe MArSpinlock(System.ValueType s) {
            m_ptr = null;
            m_cptr = null;
        }
        
        /// <summary>
        /// Read-only borrow: m_ptr stays null and this wrapper never deletes the lock.
        /// </summary>
        internal unsafe MArSpinlock(CArSpinlock* ptr, object owner) {
            m_cptr = ptr;
            m_ptr = null;
            m_bDoDelete = false;
            m_pOwnerObject = owner;
        }

        
        
        /// <summary>
        /// handleDelete decides whether disposal frees the native lock.
        /// </summary>
        internal unsafe MArSpinlock(CArSpinlock* ptr, [MarshalAs(UnmanagedType.U1)] bool handleDelete) {
            m_bDoDelete = handleDelete;
            m_ptr = ptr;
            m_cptr = ptr;
            m_pOwnerObject = null;
        }

        
        
        internal unsafe MArSpinlock(CArSpinlock* ptr, [MarshalAs(UnmanagedType.U1)] bool handleDelete,
            object owner) {
            m_bDoDelete = handleDelete;
            m_ptr = ptr;
            m_cptr = ptr;
            m_pOwnerObject = owner;
        }

        
        
        /// <summary>
        /// Clearing the flag leaves the native lock alive after the wrapper is disposed.
        /// </summary>
        internal virtual void ReleaseOwnership() {
            m_bDoDelete = false;
        }

        
        internal unsafe void SetPointers(CArSpinlock* cptr, CArSpinlock* ptr) {
            m_cptr = cptr;
            m_ptr = ptr;
        }

        
        
        protected void SetDoDeleteFlag([MarshalAs(UnmanagedType.U1)] bool on) {
            m_bDoDelete = on;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        
        protected unsafe bool SetNativePointers(System.IntPtr ptr, [MarshalAs(UnmanagedType.U1)] bool bConstOnly) {
            // Attaches only once: it fails if a pointer is already set or ptr is zero. bConstOnly
            // sets m_cptr alone, and the delete flag is not changed.
            if ((((null != m_cptr) || (null != m_ptr)) || (ptr == System.IntPtr.Zero))) {
                return false;
            }
            m_cptr = (CArSpinlock*)ptr.ToPointer();
            if (!bConstOnly) {
                m_ptr = (CArSpinlock*)ptr.ToPointer();
            }
            return true;
        }

        
        
        protected void SetOwnerReference(object owner) {
            m_pOwnerObject = owner;
        }

        
        
        public unsafe IntPtr InternalPointer {
            get {
                return new System.IntPtr(m_cptr);
            }
        }

        
        /// <summary>
        /// Passes iSpin and msSleep straight to the native call without checking either value.
        /// </summary>
        public unsafe void Acquire(int iSpin, int msSleep) {
            NativeMethods.ArSpinlock_Acquire(m_ptr,iSpin,msSleep);
        }

        /// <summary>
        /// Behaves the same as Acquire(iSpin, 1), fixing the sleep argument at 1.
        /// </summary>
        public unsafe void Acquire(int iSpin) {
            NativeMethods.ArSpinlock_Acquire(m_ptr,iSpin,1);
        }

        
        /// <summary>
        /// Frees the memory only when the wrapper is both writable and owning, then clears the flag
        /// and both pointers so a repeated call does nothing.
        /// </summary>
        private unsafe void DisposeNative() {
            if ((m_ptr != null) && (m_bDoDelete)) {
                NativeMethods.OperatorDelete(m_ptr);
            }
            m_bDoDelete = false;
            m_ptr = null;
            m_cptr = null;
            System.GC.SuppressFinalize(this);
        }

        
        
        /// <summary>
        /// Performs the same release as DisposeNative but skips SuppressFinalize, because it runs
        /// from the finalizer.
        /// </summary>
        private unsafe void FinalizeNative() {
            if ((m_ptr != null) && (m_bDoDelete)) {
                NativeMethods.OperatorDelete(m_ptr);
            }
            m_bDoDelete = false;
            m_ptr = null;
            m_cptr = null;
        }

        /// <summary>
        /// Returns null for a zero pointer; isConst overrides doDelete, so a const wrapper never
        /// frees the lock.
        /// </summary>
        public static unsafe MArSpinlock WrapNativePointer(System.IntPtr ptr,
            [MarshalAs(UnmanagedType.U1)] bool isConst,
            [MarshalAs(UnmanagedType.U1)] bool doDelete) {
            if (ptr == System.IntPtr.Zero) {
                return null;
            }
            if (isConst) {
                return new MArSpinlock((CArSpinlock*)ptr.ToPointer(), null);
            }
            return new MArSpinlock((CArSpinlock*)ptr.ToPointer(), doDelete, null);
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                this.DisposeNative();
            }
            else {
                this.FinalizeNative();
            }
        }

        
        public void Dispose() {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs only if Dispose() was not called, because Dispose() suppresses finalization.
        /// </summary>
        ~MArSpinlock() {
            this.Dispose(false);
        }
    }
}
