/*
 * Wraps a native view object for managed callers, either creating one for a given MArDoc or
 * adopting an existing native pointer. m_cptr is the read pointer, m_ptr the write pointer, and
 * m_bDoDelete says whether disposal frees the native object. The nested enums define named integer
 * codes for page units, display modes, resolution, projection and camera flags.
 */
using System;
using System.Runtime.InteropServices;

namespace ArNxtToolkit
{
	public partial class MArView : IArView, IDisposable
	{
		/// <summary>
		/// The native view is constructed with both the document and this wrapper as arguments.
		/// </summary>
		public unsafe MArView(MArDoc doc)
		{	
			this.m_bDoDelete = true;
			CNativeArView * pNewView;
			unsafe
			{
				// Raw storage is allocated first and then constructed in place. If construction
				// throws, bConstructed stays false and the finally block releases that storage so it does
				// not leak.
				CNativeArView * pMemory = (CNativeArView *)OperatorStubs.op_new((uint)sizeof(CNativeArView));
				bool bConstructed = false;
				try
				{
					if (pMemory != null)
					{
						pNewView = CNativeArView.COMINT__ctor(pMemory, doc, this);
					}
					else
					{
						pNewView = null;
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
			// The constructed CNativeArView is stored as a CArView pointer in both fields, making
			// this wrapper writable and owning.
			this.m_ptr = (CArView *)pNewView;
			this.m_cptr = (CArView *)pNewView;
		}
		
		/// <summary>
		/// Leaves the wrapper empty so SetNativePointers can attach a native view later.
		/// </summary>
		protected unsafe MArView(ValueType s) 
		{
			this.m_ptr = null;
			this.m_cptr = null;
		}
	
		/// <summary>
		/// Implicit numbering: kInches is 0 and kCentimeters is 1, so inserting a member before
		/// them shifts their values.
		/// </summary>
		public enum kPageUnits
		{
			kInches,

			kCentimeters,
		}
	

		public enum kDisplayMode
		{
			kDisplayDefault,

			kDisplayColorChannelsWithAlphaMask,

			kDisplayAlphaMaskOnly,
		}
	

		/// <summary>
		/// Numbering starts at 1, so the value 0 matches no member.
		/// </summary>
		public enum kResolutionType
		{
			kViewport = 1,

			kPixels = 2,

			kPrint = 3,
		}
	

		/// <summary>
		/// Also starts at 1, so casting 0 gives a value with no named member.
		/// </summary>
		public enum kProjectionType
		{
			kPerspective = 1,

			k2PointPerspective = 2,

			kGeneralPurposePerspective = 3,

			kOrthographic = 4,

			kEquiRectangular = 5,

			kLightProbe = 6
		}
	

		/// <summary>
		/// Values 1 and 2 are separate bits, so both together give 3.
		/// </summary>
		public enum kCameraFlags
		{
			kFixedResolution = 1,

			kFixedAspectRatio = 2,
		}
	
		internal unsafe CArView * m_ptr;
		
		internal unsafe CArView * m_cptr;
				
		internal object m_pOwnerObject;
			
		/// <summary>
		/// Read-only, non-owning wrapper: m_ptr stays null, so writes are refused.
		/// </summary>
		internal unsafe MArView(CArView * ptr, object owner)
		{
			this.m_cptr = ptr;
			this.m_ptr = null;
			this.m_bDoDelete = false;
			this.m_pOwnerObject = owner;
		}
		
		internal unsafe MArView(CArView * ptr, [MarshalAs(UnmanagedType.U1)] bool handleDelete) 
		{
			this.m_bDoDelete = handleDelete;
			this.m_ptr = ptr;
			this.m_cptr = ptr;
			this.m_pOwnerObject = null;
		}
			
		internal unsafe MArView(CArView * ptr, [MarshalAs(UnmanagedType.U1)] bool handleDelete, object owner) 
		{
			this.m_bDoDelete = handleDelete;
			this.m_ptr = ptr;
			this.m_cptr = ptr;
			this.m_pOwnerObject = owner;
		}

		internal bool m_bDoDelete;

		internal virtual void ReleaseOwnership()
		{
			this.m_bDoDelete = false;
		}

		internal unsafe void SetPointers(CArView * cptr, CArView * ptr)
		{
			this.m_cptr = cptr;
			this.m_ptr = ptr;
		}

		protected void SetDoDeleteFlag([MarshalAs(UnmanagedType.U1)] bool on) 
		{
			this.m_bDoDelete = on;
		}
		
		[return: MarshalAs(UnmanagedType.U1)]
		protected unsafe bool SetNativePointers(IntPtr ptr, [MarshalAs(UnmanagedType.U1)] bool bConstOnly) 
		{
			// Attaches only to an empty wrapper and a non-zero pointer; bConstOnly sets just the
			// read pointer.
			if (this.m_cptr == null && this.m_ptr == null && ptr != IntPtr.Zero)
			{
				this.m_cptr = (CArView *)ptr.ToPointer();
				if (!bConstOnly)
				{
					this.m_ptr = (CArView *)ptr.ToPointer();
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
		/// Zero returns null. isConst gives a read-only wrapper and ignores doDelete.
		/// </summary>
		public static unsafe MArView WrapNativePointer(IntPtr ptr, [MarshalAs(UnmanagedType.U1)] bool isConst, [MarshalAs(UnmanagedType.U1)] bool doDelete)
		{
			if (ptr == IntPtr.Zero) {
				
				return null;
			}
			if (isConst) {
				
				return new MArView((CArView *)ptr.ToPointer(), null);
			}
			return new MArView((CArView *)ptr.ToPointer(), doDelete, null);
		}
		
		/// <summary>
		/// Convenience overload that passes false as the last argument to the seven-parameter
		/// overload.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool DisplayRaytracingInDibSection(IntPtr hDibSection, IntPtr pDibBits, int iWidth, int iHeight, int iLinelen, int iBitmapType)
		{
			return DisplayRaytracingInDibSection(hDibSection, pDibBits, iWidth, iHeight, iLinelen, iBitmapType, false);
		}

		/// <summary>
		/// disposing is true only from Dispose(); the finalizer passes false.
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

		~MArView()
		{
			Dispose(false);
		}
	}
}
