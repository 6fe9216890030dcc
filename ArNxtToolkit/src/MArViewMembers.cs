using System;
using System.Runtime.InteropServices;
using MIROZO;

namespace ArNxtToolkit
{
	/// <summary>
	/// The camera, output and raytrace members of MArView. Reads go through m_cptr; writes need
	/// m_ptr and throw ConstException on read-only wrappers.
	/// </summary>
	public partial class MArView : IArRaytraceClient
	{
		public delegate int RatraceNotifyEvent(MArRaytraceNotify pNotify);

		/// <summary>
		/// Raised on each raytrace notification (progress, completed pass). A handler returning 0
		/// stops the raytrace.
		/// </summary>
		public event RatraceNotifyEvent RaytraceNotify;

		private unsafe CArView * WritePtr(string name)
		{
			if (this.m_ptr == null)
			{
				throw new ConstException("MArView", name);
			}
			return this.m_ptr;
		}

		public unsafe int Projection
		{
			get { return this.m_cptr->m_iProjection; }
			set { WritePtr("setProjection")->m_iProjection = value; }
		}

		public unsafe ArNxt3fPoint Eye
		{
			get { return new ArNxt3fPoint(this.m_cptr->m_eyeX, this.m_cptr->m_eyeY, this.m_cptr->m_eyeZ); }
			set
			{
				CArView * ptr = WritePtr("setEye");
				ptr->m_eyeX = value.m_x;
				ptr->m_eyeY = value.m_y;
				ptr->m_eyeZ = value.m_z;
			}
		}

		/// <summary>
		/// The full horizontal field of view, in degrees.
		/// </summary>
		public unsafe float FOV
		{
			get { return this.m_cptr->m_fFOV; }
			set { WritePtr("setFOV")->m_fFOV = value; }
		}

		public unsafe ArNxt3fVector ViewDirection
		{
			get { return new ArNxt3fVector(this.m_cptr->m_dirX, this.m_cptr->m_dirY, this.m_cptr->m_dirZ); }
			set
			{
				CArView * ptr = WritePtr("setViewDirection");
				ptr->m_dirX = value.m_x;
				ptr->m_dirY = value.m_y;
				ptr->m_dirZ = value.m_z;
			}
		}

		public unsafe ArNxt3fVector UpVector
		{
			get { return new ArNxt3fVector(this.m_cptr->m_upX, this.m_cptr->m_upY, this.m_cptr->m_upZ); }
			set
			{
				CArView * ptr = WritePtr("setUpVector");
				ptr->m_upX = value.m_x;
				ptr->m_upY = value.m_y;
				ptr->m_upZ = value.m_z;
			}
		}

		public unsafe float NearClippingPlane { get { return this.m_cptr->m_fNearClip; } }

		public unsafe float DepthOfField
		{
			get { return this.m_cptr->m_fDepthOfField; }
			set { WritePtr("setDepthOfField")->m_fDepthOfField = value; }
		}

		public unsafe float FocalDistance
		{
			get { return this.m_cptr->m_fFocalDistance; }
			set { WritePtr("setFocalDistance")->m_fFocalDistance = value; }
		}

		public unsafe float Brightness { get { return this.m_cptr->m_fBrightness; } }

		public unsafe float Burn { get { return this.m_cptr->m_fBurn; } }

		public unsafe float Saturation { get { return this.m_cptr->m_fSaturation; } }

		public unsafe float AmbientMultiplier { get { return this.m_cptr->m_fAmbientMultiplier; } }

		public unsafe int AutoAdjust { get { return this.m_cptr->m_iAutoAdjust; } }

		public unsafe float Magnification { get { return this.m_cptr->m_fMagnification; } }

		public unsafe void GetOffset(ref int x, ref int y)
		{
			x = this.m_cptr->m_iOffsetX;
			y = this.m_cptr->m_iOffsetY;
		}

		public unsafe int DisplayMode { get { return this.m_cptr->m_iDisplayMode; } }

		public unsafe int ResolutionType { get { return this.m_cptr->m_iResolutionType; } }

		public unsafe int TotalPixels { get { return this.m_cptr->m_iWidth * this.m_cptr->m_iHeight; } }

		public unsafe void GetPixelRes(ref int iWidth, ref int iHeight)
		{
			iWidth = this.m_cptr->m_iWidth;
			iHeight = this.m_cptr->m_iHeight;
		}

		/// <summary>
		/// Sets the output size in pixels (ResolutionType becomes kPixels).
		/// </summary>
		public unsafe void SetPixelRes(int iWidth, int iHeight)
		{
			CArView * ptr = WritePtr("setPixelRes");
			ptr->m_iWidth = iWidth;
			ptr->m_iHeight = iHeight;
			ptr->m_iResolutionType = (int)kResolutionType.kPixels;
		}

		/// <summary>
		/// The size of the raytraced image.
		/// </summary>
		public void Resolution(ref int iWidth, ref int iHeight)
		{
			GetPixelRes(ref iWidth, ref iHeight);
		}

		public unsafe int PageUnits { get { return this.m_cptr->m_iPageUnits; } }

		public unsafe void GetPageSize(ref float fWidth, ref float fHeight)
		{
			fWidth = this.m_cptr->m_fPageWidth;
			fHeight = this.m_cptr->m_fPageHeight;
		}

		public unsafe int Density { get { return this.m_cptr->m_iDensity; } }

		public unsafe int CameraFlags { get { return this.m_cptr->m_iCameraFlags; } }

		public unsafe float AspectRatio { get { return this.m_cptr->m_fAspectRatio; } }

		public unsafe bool RaytraceImageExists
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return this.m_cptr->m_iRaytraceImageExists != 0; }
		}

		public unsafe int PanoramaWidth { get { return this.m_cptr->m_iPanoramaWidth; } }

		public unsafe bool LockToneOp
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return this.m_cptr->m_iLockToneOp != 0; }
			[param: MarshalAs(UnmanagedType.U1)]
			set { WritePtr("setLockToneOp")->m_iLockToneOp = value ? 1 : 0; }
		}

		public unsafe bool IsRaytracing
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return this.m_cptr != null && this.m_cptr->m_iRaytracing != 0; }
		}

		/// <summary>
		/// Starts rendering the document's scene: on this thread when bSynchronous, otherwise on a
		/// worker thread (poll IsRaytracing). Returns 1 when started, 0 otherwise.
		/// </summary>
		public unsafe int StartRaytracing([MarshalAs(UnmanagedType.U1)] bool bSynchronous)
		{
			return NativeMethods.ArView_StartRaytracing((CNativeArView *)WritePtr("StartRaytracing"), bSynchronous ? 1 : 0);
		}

		/// <summary>
		/// Stops a running raytrace and waits for it to end.
		/// </summary>
		public unsafe void StopRaytracing()
		{
			NativeMethods.ArView_StopRaytracing((CNativeArView *)WritePtr("StopRaytracing"));
		}

		/// <summary>
		/// Reads the rendered pixel at x, y (0, 0 is the top left) as colour and alpha; lum gets the
		/// same values. False when there is no image or the pixel is outside it.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool GetPixel(int x, int y, ref ArNxtColor color, ref ArNxtColor lum)
		{
			float * c = stackalloc float[4];
			if (NativeMethods.ArView_GetPixel((CNativeArView *)this.m_cptr, x, y, c) == 0)
			{
				return false;
			}
			color = new ArNxtColor(c[0], c[1], c[2], c[3]);
			lum = color;
			return true;
		}

		/// <summary>
		/// Copies the rendered image into a bottom-up DIB (iBitmapType = bits per pixel, 24 or 32),
		/// scaled to its size.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool DisplayRaytracingInDibSection(IntPtr hDibSection, IntPtr pDibBits, int iWidth, int iHeight, int iLinelen, int iBitmapType, [MarshalAs(UnmanagedType.U1)] bool bFinal)
		{
			return NativeMethods.ArView_ToDib((CNativeArView *)this.m_cptr, (byte *)pDibBits.ToPointer(), iWidth, iHeight, iLinelen, iBitmapType) != 0;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool DisplayRaytracingInDibSection(MArDibSection dib, [MarshalAs(UnmanagedType.U1)] bool bFinal)
		{
			if (dib == null)
			{
				return false;
			}
			return DisplayRaytracingInDibSection(dib.hDibSection, dib.Bits, dib.Width, dib.Height, dib.Linelen, dib.Type, bFinal);
		}

		int IArRaytraceClient.OnRaytraceNotify(int iAction, uint uElapsed, int iPass, int iScanline)
		{
			RatraceNotifyEvent handlers = RaytraceNotify;
			if (handlers == null)
			{
				return 1;
			}
			MArRaytraceNotify notify = new MArRaytraceNotify(iAction, uElapsed, iPass, iScanline);
			int result = 1;
			foreach (RatraceNotifyEvent handler in handlers.GetInvocationList())
			{
				if (handler(notify) == 0)
				{
					result = 0;
				}
			}
			return result;
		}

		/// <summary>
		/// Deletes the native view only when this wrapper owns a writable pointer; a running raytrace
		/// is stopped first.
		/// </summary>
		private unsafe void DeleteNative()
		{
			FinalizeNative();
			GC.SuppressFinalize(this);
		}

		private unsafe void FinalizeNative()
		{
			CArView * ptr = this.m_ptr;
			if (ptr != null && this.m_bDoDelete)
			{
				NativeMethods.ArView_StopRaytracing((CNativeArView *)ptr);
				OperatorStubs.op_delete(ptr);
			}
			this.m_bDoDelete = false;
			this.m_ptr = null;
			this.m_cptr = null;
		}
	}
}
