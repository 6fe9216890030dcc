using System;
using System.Runtime.InteropServices;

namespace ArNxtToolkit {
    
    /// <summary>
    /// Base of the toolkit wrappers over a native object of type T. m_ptr is the writable pointer
    /// and m_cptr the readable one: getters read through m_cptr and work on read-only wrappers;
    /// setters and edits need m_ptr and throw MIROZO.ConstException without it. The native object
    /// is deleted only when m_bDoDelete is set.
    /// </summary>
    public abstract class MArEngineObject<T> where T : unmanaged
    {
        internal unsafe T* m_ptr;
        internal unsafe T* m_cptr;
        internal object m_pOwnerObject;
        internal bool m_bDoDelete;

        internal MArEngineObject() {
        }

        /// <summary>
        /// Borrowed read-only view: m_ptr stays null and disposal deletes nothing.
        /// </summary>
        internal unsafe MArEngineObject(T* ptr, object owner) {
            m_cptr = ptr;
            m_ptr = null;
            m_bDoDelete = false;
            m_pOwnerObject = owner;
        }

        internal unsafe MArEngineObject(T* ptr, [MarshalAs(UnmanagedType.U1)] bool handleDelete, object owner) {
            m_bDoDelete = handleDelete;
            m_ptr = ptr;
            m_cptr = ptr;
            m_pOwnerObject = owner;
        }

        /// <summary>
        /// m_ptr, or a MIROZO.ConstException naming the toolkit class (also for a subclass
        /// outside the toolkit) and name when the wrapper is read-only.
        /// </summary>
        private protected unsafe T* WritePtr(string name) {
            if (null == m_ptr) {
                Type type = GetType();
                while (type.Assembly != typeof(MArEngineObject<T>).Assembly) {
                    type = type.BaseType;
                }
                throw new MIROZO.ConstException(type.Name, name);
            }
            return m_ptr;
        }

        private protected unsafe float GetF(string k) { return NativeMethods.ArObj_GetF(m_cptr, k); }
        private protected unsafe void SetF(string k, float v) { NativeMethods.ArObj_SetF(WritePtr("set" + k), k, v); }
        private protected unsafe int GetI(string k) { return NativeMethods.ArObj_GetI(m_cptr, k); }
        private protected unsafe void SetI(string k, int v) { NativeMethods.ArObj_SetI(WritePtr("set" + k), k, v); }
        private protected bool GetB(string k) { return GetI(k) != 0; }
        private protected void SetB(string k, bool v) { SetI(k, v ? 1 : 0); }
        private protected unsafe string GetS(string k) { return NativeMethods.ArObj_GetS(m_cptr, k); }
        private protected unsafe void SetS(string k, string v) { NativeMethods.ArObj_SetS(WritePtr("set" + k), k, v); }

        private protected unsafe ArNxtColor GetC(string k) {
            float* c = stackalloc float[4];
            NativeMethods.ArObj_GetC(m_cptr, k, c);
            return new ArNxtColor(c[0], c[1], c[2], c[3]);
        }

        private protected unsafe void SetC(string k, ArNxtColor v) {
            NativeMethods.ArObj_SetC(WritePtr("set" + k), k, v.m_r, v.m_g, v.m_b, v.m_a);
        }

        /// <summary>
        /// A point or vector kept as a colour with alpha 0.
        /// </summary>
        private protected void SetC(string k, float x, float y, float z) { SetC(k, new ArNxtColor(x, y, z, 0f)); }

        /// <summary>
        /// Deletes the native object when this wrapper owns it, and lets go of it either way.
        /// </summary>
        internal unsafe void ReleaseNative() {
            if (m_ptr != null && m_bDoDelete) {
                NativeMethods.OperatorDelete(m_ptr);
            }
            m_bDoDelete = false;
            m_ptr = null;
            m_cptr = null;
        }
    }

    /// <summary>
    /// A wrapper that can own its native object: the default constructor makes a new zeroed one
    /// that Dispose (or the finalizer) deletes.
    /// </summary>
    public abstract class MArDisposableObject<T> : MArEngineObject<T>, System.IDisposable where T : unmanaged
    {
        internal unsafe MArDisposableObject() : base((T*)NativeMethods.OperatorNew((uint)sizeof(T)), true, null) {
        }

        internal unsafe MArDisposableObject(T* ptr, object owner) : base(ptr, owner) {
        }

        internal unsafe MArDisposableObject(T* ptr, [MarshalAs(UnmanagedType.U1)] bool handleDelete, object owner)
            : base(ptr, handleDelete, owner) {
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            ReleaseNative();
        }

        public void Dispose() {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        ~MArDisposableObject() {
            this.Dispose(false);
        }
    }
}
