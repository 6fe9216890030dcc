/*
 * Wraps a native CArInstance so managed code can read and change it, and records whether the
 * managed side must free it. Two pointers are kept: m_cptr for reads and m_ptr for writes. A
 * wrapper built with only m_cptr is read-only, and its setters throw ConstException. m_bDoDelete
 * records ownership. Dispose or the finalizer clears both pointers and, when the wrapper owns the
 * object, releases it with op_delete. Accessors forward to native methods or NativeMethods calls,
 * and Init adds an instance to a MArDoc through the document's native pointer.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using MIROZO;

namespace ArNxtToolkit
{
	public class MArInstance : IArInstance, IDisposable
	{
		/// <summary>
		/// Allocates and constructs a fresh native object, so this wrapper owns it and both
		/// pointers refer to it.
		/// </summary>
		public unsafe MArInstance()
		{	
			this.m_bDoDelete = true;
			CArInstance * pNewInstance;
			unsafe
			{
				// Raw storage comes first and is constructed in place. If COMINT__ctor throws,
				// bConstructed stays false and the finally block hands the storage back.
				CArInstance * pMemory = (CArInstance *)OperatorStubs.op_new((uint)sizeof(CArInstance));
				bool bConstructed = false;
				try
				{
					if (pMemory != null)
					{
						pNewInstance = CArInstance.COMINT__ctor(pMemory);
					}
					else
					{
						// A null allocation leaves both pointers null while m_bDoDelete stays
						// true. Disposal still frees nothing, because it tests the pointer before
						// deleting.
						pNewInstance = null;
					}
					bConstructed = true;
				}
				finally
				{
					if (!bConstructed)
					{
						OperatorStubs.___CxxCallUnwindDelDtor(&OperatorStubs.op_delete, pMemory);
					}
				}
			}
			this.m_ptr = pNewInstance;
			this.m_cptr = pNewInstance;
		}
		
		/// <summary>
		/// Leaves the wrapper empty, with m_bDoDelete at its default of false, so SetNativePointers
		/// can attach a native object later.
		/// </summary>
		protected unsafe MArInstance(ValueType s) 
		{
			this.m_ptr = null;
			this.m_cptr = null;
		}

		/// <summary>
		/// Write pointer. It is null on read-only wrappers, and each setter checks it before
		/// touching native state.
		/// </summary>
		internal unsafe CArInstance * m_ptr;
		
		/// <summary>
		/// Read pointer, used by getters and returned by InternalPointer. It is set whenever any
		/// native object is attached.
		/// </summary>
		internal unsafe CArInstance * m_cptr;
				
		/// <summary>
		/// Holds a reference to the owning object, so the owner stays reachable as long as this
		/// wrapper is.
		/// </summary>
		internal object m_pOwnerObject;
			
		/// <summary>
		/// Read-only view of native data held elsewhere: m_ptr stays null and disposal frees
		/// nothing.
		/// </summary>
		internal unsafe MArInstance(CArInstance * ptr, object owner)
		{
			this.m_cptr = ptr;
			this.m_ptr = null;
			this.m_bDoDelete = false;
			this.m_pOwnerObject = owner;
		}
		
		internal unsafe MArInstance(CArInstance * ptr, [MarshalAs(UnmanagedType.U1)] bool handleDelete) 
		{
			this.m_bDoDelete = handleDelete;
			this.m_ptr = ptr;
			this.m_cptr = ptr;
			this.m_pOwnerObject = null;
		}
			
		internal unsafe MArInstance(CArInstance * ptr, [MarshalAs(UnmanagedType.U1)] bool handleDelete, object owner) 
		{
			this.m_bDoDelete = handleDelete;
			this.m_ptr = ptr;
			this.m_cptr = ptr;
			this.m_pOwnerObject = owner;
		}

		internal bool m_bDoDelete;

		/// <summary>
		/// After this call, disposal still clears the pointers but leaves the native object alive
		/// for whoever took it over.
		/// </summary>
		internal virtual void ReleaseOwnership()
		{
			this.m_bDoDelete = false;
		}

		internal unsafe void SetPointers(CArInstance * cptr, CArInstance * ptr)
		{
			this.m_cptr = cptr;
			this.m_ptr = ptr;
		}

		protected void SetDoDeleteFlag([MarshalAs(UnmanagedType.U1)] bool on) 
		{
			this.m_bDoDelete = on;
		}
		
		/// <summary>
		/// Attaches only to an empty wrapper and a non-zero pointer, and returns false without
		/// changes otherwise, so a second call cannot replace an attached object. With bConstOnly
		/// only m_cptr is set, giving a read-only wrapper.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		protected unsafe bool SetNativePointers(IntPtr ptr, [MarshalAs(UnmanagedType.U1)] bool bConstOnly) 
		{
			if (this.m_cptr == null && this.m_ptr == null && ptr != IntPtr.Zero)
			{
				this.m_cptr = (CArInstance *)ptr.ToPointer();
				if (!bConstOnly)
				{
					this.m_ptr = (CArInstance *)ptr.ToPointer();
				}
				return true;
			}
			return false;
		}

		
		protected void SetOwnerReference(object owner) 
		{
			this.m_pOwnerObject = owner;
		}
	
		
		public unsafe IntPtr InternalPointer
		{
			
			get
			{
				return (IntPtr)this.m_cptr;
			}
		}

		/// <summary>
		/// Frees only when the wrapper owns a writable pointer. Clearing the flag and both pointers
		/// afterwards turns a repeated Dispose into a no-op instead of a second delete.
		/// </summary>
		private unsafe void DeleteNative()
		{
			CArInstance * ptr;
			unsafe
			{
				ptr = this.m_ptr;
			}
			if (ptr != null && this.m_bDoDelete)
			{
				OperatorStubs.op_delete(ptr);
			}
			this.m_bDoDelete = false;
			unsafe
			{
				this.m_ptr = null;
				this.m_cptr = null;
			}
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Same release as DeleteNative but without GC.SuppressFinalize, because it runs from the
		/// finalizer itself.
		/// </summary>
		private unsafe void FinalizeNative()
		{
			CArInstance * ptr;
			unsafe
			{
				ptr = this.m_ptr;
			}
			if (ptr != null && this.m_bDoDelete)
			{
				OperatorStubs.op_delete(ptr);
			}
			this.m_bDoDelete = false;
			unsafe
			{
				this.m_ptr = null;
				this.m_cptr = null;
			}
		}

		/// <summary>
		/// IntPtr.Zero gives null. isConst gives a read-only, non-owning wrapper and ignores
		/// doDelete. Otherwise both pointers are set and doDelete decides ownership.
		/// </summary>
		public static unsafe MArInstance WrapNativePointer(IntPtr ptr, [MarshalAs(UnmanagedType.U1)] bool isConst, [MarshalAs(UnmanagedType.U1)] bool doDelete)
		{
			if (ptr == IntPtr.Zero) {
				return null;
			}
			if (isConst) {
				return new MArInstance((CArInstance *)ptr.ToPointer(), null);
			}
			return new MArInstance((CArInstance *)ptr.ToPointer(), doDelete, null);
		}

		/// <summary>
		/// Any native value above zero reads as true, so both 0 and negative results give false.
		/// </summary>
		[SpecialName]
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool get_Material(int iID)
		{

			return this.m_cptr->getMaterial(iID) > 0;
		}

		/// <summary>
		/// Stores true as 1 and false as 0 through the write pointer.
		/// </summary>
		[SpecialName]
		public unsafe void set_Material(int iID, [MarshalAs(UnmanagedType.U1)] bool b)
		{
			CArInstance * ptr;
			unsafe
			{
				ptr = this.m_ptr;
			}
			if (ptr == null) {
				throw new ConstException("MArInstance", "setMaterial");
			}
			unsafe
			{
				ptr->setMaterial(iID, b ? 1 : 0);
			}
		}

		public unsafe int AlternateMaterial
		{
	
			get
			{
				return this.m_cptr->getAlternateMaterial();
			}
		}

		/// <summary>
		/// Write-only indexer with no getter. AlternateMaterial reads a single int and takes no ID.
		/// </summary>
		public unsafe bool this[int iID] 
		{
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				CArInstance * ptr;
				unsafe
				{
					ptr = this.m_ptr;
				}
				if (ptr == null) {
					throw new ConstException("MArInstance", "setAlternateMaterial");
				}
				unsafe
				{
					ptr->setAlternateMaterial(iID, value ? 1 : 0);
				}
			}
		}

		public unsafe ArNxtColor Color
		{
			get
			{
				// Four stack floats receive the native color and are handed to ArNxtColor in r, g,
				// b, a order.
				float * c = stackalloc float[4];
				NativeMethods.ArObj_GetC(this.m_cptr, "Color", c);
				return new ArNxtColor(c[0], c[1], c[2], c[3]);
			}
			set
			{
				CArInstance * ptr = this.m_ptr;
				if (ptr == null) {
					throw new ConstException("MArInstance", "setColor");
				}
				NativeMethods.ArObj_SetC(ptr, "Color", value.m_r, value.m_g, value.m_b, value.m_a);
			}
		}

		/// <summary>
		/// Places group iRefGroup of doc inside group iGroup (0 = the scene) with matrix; inverse is
		/// its inverse. Returns 1 when placed, 0 when a group does not exist.
		/// </summary>
		public unsafe int Init(MArDoc doc, int iGroup, int iRefGroup, ArNxt4x4fMatrix matrix, ArNxt4x4fMatrix inverse)
		{
			// This instance's own pointer is checked only to refuse read-only wrappers; the
			// placement call runs on the document's native object. A null doc, or a doc wrapper
			// with no write pointer, returns 0 without throwing.
			CArInstance * ptr = this.m_ptr;
			if (ptr == null) {
				throw new ConstException("MArInstance", "Init");
			}
			if (doc == null || doc.m_ptr == null) {
				return 0;
			}
			return NativeMethods.ArDoc_AddInstance(doc.m_ptr, iGroup, iRefGroup, matrix.ToArray());
		}

		/// <summary>
		/// disposing is true only when called from Dispose(); the finalizer passes false.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) 
		{
			if (disposing)
			{
				this.DeleteNative();
			}
			else
			{
				this.FinalizeNative();
			}
		}

		public void Dispose() 
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		~MArInstance()
		{
			Dispose(false);
		}
	}
}
