/*
 * Exposes the fields of a native CArNativeImageFile record to managed code as properties. Each
 * getter copies values out through the read pointer m_cptr. Each setter first requires the write
 * pointer m_ptr and, when it is null, throws ConstException naming the property with a Set suffix,
 * so a read-only wrapper rejects every write. Struct-valued properties such as Res, Eye and
 * HazeColor are copied field by field in both directions, so changing a returned value never
 * reaches native data. Ownership rests on m_bDoDelete, and pointer attachment on the constructors,
 * SetPointers and SetNativePointers.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using MIROZO;

namespace ArNxtToolkit
{
	public partial class MArNativeImageFile : IArNativeImageFile, IDisposable
	{
		/// <summary>
		/// Allocates the native record and constructs it in place, and m_bDoDelete is true, so this
		/// wrapper owns it.
		/// </summary>
		public unsafe MArNativeImageFile()
		{
			this.m_bDoDelete = true;
			CArNativeImageFile * pNewImageFile;
			unsafe
			{
				// The byte count is a literal rather than sizeof. The native constructor builds
				// its object inside this block, so the literal has to cover that object's full
				// size. If the constructor throws, the finally block releases the block.
				CArNativeImageFile * pMemory = (CArNativeImageFile *)OperatorStubs.op_new(180u);
				bool bConstructed = false;
				try
				{
					if (pMemory != null)
					{
						pNewImageFile = CArNativeImageFile.COMINT__ctor(pMemory);
					}
					else
					{
						// A failed allocation leaves both pointers null, so every setter throws
						// ConstException.
						pNewImageFile = null;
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
			this.m_ptr = pNewImageFile;
			this.m_cptr = pNewImageFile;
		}
		
		/// <summary>
		/// Leaves both pointers null so SetNativePointers can fill them in later.
		/// </summary>
		protected unsafe MArNativeImageFile(ValueType s) 
		{
			this.m_ptr = null;
			this.m_cptr = null;
		}

		// Properties
		public unsafe MArDibSection ArDibSection
		{
			// A native value of zero yields null. Otherwise each call builds a new MArDibSection
			// with this image file as its last argument, so two reads return distinct wrapper
			// objects.
			get
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_cptr;
				}
				uint dibSection;
				unsafe
				{
					dibSection = (uint)ptr->DibSection;
				}

				if (dibSection == 0)
				{
					return null;
				}
				return new MArDibSection(dibSection, false, this);
			}
		}

		/// <summary>
		/// Values are explicit and have gaps. Each member's number comes from its initializer, not
		/// its position, so reordering members keeps their values.
		/// </summary>
		public enum kMapping
		{
			ChunkHeader = 1,

			ChunkView = 4,

			ChunkDoc = 5,

			ChunkScanline = 20,

			ChunkDepthScanline = 21,

			ChunkColorScanline = 22
		}
	
		public unsafe ArNxt2i Res
		{
			// Both components are copied out, so the returned ArNxt2i is a snapshot. Assigning to
			// its fields does not reach native data.
			get
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_cptr;
				}
				ArNxt2i result;
				unsafe
				{
					result.m_a = ptr->Res.m_a;
					result.m_b = ptr->Res.m_b;
				}

				return result;
			}
			
			// Writes m_a and then m_b as separate stores. Nothing here ties them to Width or
			// Height.
			set
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_ptr;
				}
				if (ptr == null)
				{
					throw new ConstException("MArNativeImageFile", "ResSet");
				}
				unsafe
				{
					ptr->Res.m_a = value.m_a;
					ptr->Res.m_b = value.m_b;
				}			
			}
		}

		public unsafe ArNxt3fVector Eye
		{
			// Three floats copied out; a snapshot, like Res.
			get
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_cptr;
				}
				ArNxt3fVector result;
				unsafe
				{
					result.m_x = ptr->Eye.m_x;
					result.m_y = ptr->Eye.m_y;
					result.m_z = ptr->Eye.m_z;
				}

				return result;
			}
			
			// The null check on m_ptr comes before any component is written, so a read-only
			// wrapper throws without changing anything.
			set
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_ptr;
				}
				if (ptr == null)
				{
					throw new ConstException("MArNativeImageFile", "EyeSet");
				}
				unsafe
				{
					ptr->Eye.m_x = value.m_x;
					ptr->Eye.m_y = value.m_y;
					ptr->Eye.m_z = value.m_z;
				}				
			}
		}
		public unsafe ArNxt3fVector Viewdir
		{
			// Stored exactly as given. Nothing here normalizes the vector or checks it against Up.
			get
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_cptr;
				}
				ArNxt3fVector result;
				unsafe
				{
					result.m_x = ptr->Viewdir.m_x;
					result.m_y = ptr->Viewdir.m_y;
					result.m_z = ptr->Viewdir.m_z;
				}
				return result;
			}
			
			set
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_ptr;
				}
				if (ptr == null)
				{
					throw new ConstException("MArNativeImageFile", "ViewdirSet");
				}
				unsafe
				{
					ptr->Viewdir.m_x = value.m_x;
					ptr->Viewdir.m_y = value.m_y;
					ptr->Viewdir.m_z = value.m_z;
				}	
			}
		}
		public unsafe ArNxt3fVector Up
		{
			// Copied out and in component by component, the same way as Eye.
			get
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_cptr;
				}
				ArNxt3fVector result;
				unsafe
				{
					result.m_x = ptr->Up.m_x;
					result.m_y = ptr->Up.m_y;
					result.m_z = ptr->Up.m_z;
				}
				return result;
			}
		
			set
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_ptr;
				}
				if (ptr == null)
				{
					throw new ConstException("MArNativeImageFile", "UpSet");
				}
				unsafe
				{
					ptr->Up.m_x = value.m_x;
					ptr->Up.m_y = value.m_y;
					ptr->Up.m_z = value.m_z;
				}				
			}
		}
		public unsafe float Fov
		{
			// Plain float passthrough with no clamp. Zero, negative or NaN values are stored
			// unchanged.
			get
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_cptr;
				}
				float result;
				unsafe
				{
					result = ptr->Fov;
				}
				return result;
			}
		
			set
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_ptr;
				}
				if (ptr == null)
				{
					throw new ConstException("MArNativeImageFile", "FovSet");
				}
				unsafe
				{
					ptr->Fov = value;
				}
			}
		}
		public unsafe int Projection
		{
			// The native field is cast to int on the way out.
			get
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_cptr;
				}
				int result;
				unsafe
				{
					result = (int)ptr->Projection;
				}
				return result;
			}
		
			// Any int is written. Nothing here checks it against a set of allowed projection
			// codes.
			set
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_ptr;
				}
				if (ptr == null)
				{
					throw new ConstException("MArNativeImageFile", "ProjectionSet");
				}
				unsafe
				{
					ptr->Projection = value;
				}
			}
		}
		public unsafe int Width
		{
			// Width and Height are native fields separate from Res, and each is read and written
			// on its own.
			get
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_cptr;
				}
				int result;
				unsafe
				{
					result = ptr->Width;
				}
				return result;
			}
		
			set
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_ptr;
				}
				if (ptr == null)
				{
					throw new ConstException("MArNativeImageFile", "WidthSet");
				}
				unsafe
				{
					ptr->Width = value;
				}
			}
		}
		public unsafe int Height
		{
			get
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_cptr;
				}
				int result;
				unsafe
				{
					result = ptr->Height;
				}
				return result;
			}
		
			set
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_ptr;
				}
				if (ptr == null)
				{
					throw new ConstException("MArNativeImageFile", "HeightSet");
				}
				unsafe
				{
					ptr->Height = value;
				}
			}
		}
		/// <summary>
		/// Float passthrough. The setter throws with BurnSet when the wrapper is read-only.
		/// </summary>
		public unsafe float Burn
		{
			get
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_cptr;
				}
				float result;
				unsafe
				{
					result = ptr->Burn;
				}
				return result;
			}
			
			set
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_ptr;
				}
				if (ptr == null)
				{
					throw new ConstException("MArNativeImageFile", "BurnSet");
				}
				unsafe
				{
					ptr->Burn = value;
				}
			}
		}
		/// <summary>
		/// Saturation, Brightness and Key follow the same pattern: a direct float copy with no
		/// range check.
		/// </summary>
		public unsafe float Saturation
		{
			get
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_cptr;
				}
				float result;
				unsafe
				{
					result = ptr->Saturation;
				}
				return result;
			}
		
			set
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_ptr;
				}
				if (ptr == null)
				{
					throw new ConstException("MArNativeImageFile", "SaturationSet");
				}
				unsafe
				{
					ptr->Saturation = value;
				}
			}
		}
		public unsafe float Brightness
		{
			get
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_cptr;
				}
				float result;
				unsafe
				{
					result = ptr->Brightness;
				}
				return result;
			}
		
			set
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_ptr;
				}
				if (ptr == null)
				{
					throw new ConstException("MArNativeImageFile", "BrightnessSet");
				}
				unsafe
				{
					ptr->Brightness = value;
				}
			}
		}
		public unsafe float Key
		{
			get
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_cptr;
				}
				float result;
				unsafe
				{
					result = ptr->Key;
				}
				return result;
			}
		
			set
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_ptr;
				}
				if (ptr == null)
				{
					throw new ConstException("MArNativeImageFile", "KeySet");
				}
				unsafe
				{
					ptr->Key = value;
				}
			}
		}
		public unsafe float White
		{
			get
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_cptr;
				}
				float result;
				unsafe
				{
					result = ptr->White;
				}
				return result;
			}
		
			set
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_ptr;
				}
				if (ptr == null)
				{
					throw new ConstException("MArNativeImageFile", "WhiteSet");
				}
				unsafe
				{
					ptr->White = value;
				}
			}
		}
		/// <summary>
		/// Kept separate from White, so setting White does not update this value. Callers that need
		/// both consistent must set each one.
		/// </summary>
		public unsafe float InvWhite2
		{
			get
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_cptr;
				}
				float result;
				unsafe
				{
					result = ptr->InvWhite2;
				}
				return result;
			}
		
			set
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_ptr;
				}
				if (ptr == null)
				{
					throw new ConstException("MArNativeImageFile", "InvWhite2Set");
				}
				unsafe
				{
					ptr->InvWhite2 = value;
				}
			}
		}
		/// <summary>
		/// Likewise kept apart from L_WorldAvg; neither setter recomputes the other.
		/// </summary>
		public unsafe float Inv_L_WorldAvg
		{
			get
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_cptr;
				}
				float result;
				unsafe
				{
					result = ptr->Inv_L_WorldAvg;
				}
				return result;
			}
		
			set
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_ptr;
				}
				if (ptr == null)
				{
					throw new ConstException("MArNativeImageFile", "Inv_L_WorldAvgSet");
				}
				unsafe
				{
					ptr->Inv_L_WorldAvg = value;
				}
			}
		}
		public unsafe float WhitePoint
		{
			get
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_cptr;
				}
				float result;
				unsafe
				{
					result = ptr->WhitePoint;
				}
				return result;
			}
		
			set
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_ptr;
				}
				if (ptr == null)
				{
					throw new ConstException("MArNativeImageFile", "WhitePointSet");
				}
				unsafe
				{
					ptr->WhitePoint = value;
				}
			}
		}
		public unsafe float L_WorldAvg
		{
			get
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_cptr;
				}
				float result;
				unsafe
				{
					result = ptr->L_WorldAvg;
				}
				return result;
			}
		
			set
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_ptr;
				}
				if (ptr == null)
				{
					throw new ConstException("MArNativeImageFile", "L_WorldAvgSet");
				}
				unsafe
				{
					ptr->L_WorldAvg = value;
				}
			}
		}
		/// <summary>
		/// MinValue and MaxValue are not compared, so a minimum above the maximum is stored as
		/// given.
		/// </summary>
		public unsafe float MinValue
		{
			get
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_cptr;
				}
				float result;
				unsafe
				{
					result = ptr->MinValue;
				}
				return result;
			}
		
			set
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_ptr;
				}
				if (ptr == null)
				{
					throw new ConstException("MArNativeImageFile", "MinValueSet");
				}
				unsafe
				{
					ptr->MinValue = value;
				}
			}
		}
		public unsafe float MaxValue
		{
			get
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_cptr;
				}
				float result;
				unsafe
				{
					result = ptr->MaxValue;
				}
				return result;
			}
		
			set
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_ptr;
				}
				if (ptr == null)
				{
					throw new ConstException("MArNativeImageFile", "MaxValueSet");
				}
				unsafe
				{
					ptr->MaxValue = value;
				}
			}
		}
		public unsafe float Samples
		{
			get
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_cptr;
				}
				float result;
				unsafe
				{
					result = ptr->Samples;
				}
				return result;
			}
		
			set
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_ptr;
				}
				if (ptr == null)
				{
					throw new ConstException("MArNativeImageFile", "SamplesSet");
				}
				unsafe
				{
					ptr->Samples = value;
				}
			}
		}
		/// <summary>
		/// No ordering check against MinDistance; each distance is written on its own.
		/// </summary>
		public unsafe float MaxDistance
		{
			get
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_cptr;
				}
				float result;
				unsafe
				{
					result = ptr->MaxDistance;
				}
				return result;
			}
		
			set
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_ptr;
				}
				if (ptr == null)
				{
					throw new ConstException("MArNativeImageFile", "MaxDistanceSet");
				}
				unsafe
				{
					ptr->MaxDistance = value;
				}
			}
		}
		public unsafe float MinDistance
		{
			get
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_cptr;
				}
				float result;
				unsafe
				{
					result = ptr->MinDistance;
				}
				return result;
			}
		
			set
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_ptr;
				}
				if (ptr == null)
				{
					throw new ConstException("MArNativeImageFile", "MinDistanceSet");
				}
				unsafe
				{
					ptr->MinDistance = value;
				}
			}
		}
		public unsafe float Haze
		{
			get
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_cptr;
				}
				float result;
				unsafe
				{
					result = ptr->Haze;
				}
				return result;
			}
		
			set
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_ptr;
				}
				if (ptr == null)
				{
					throw new ConstException("MArNativeImageFile", "HazeSet");
				}
				unsafe
				{
					ptr->Haze = value;
				}
			}
		}
		/// <summary>
		/// HazeMin, HazeMax, MinHaze and MaxHaze are four separate native fields, each read and
		/// written independently.
		/// </summary>
		public unsafe float HazeMin
		{
			get
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_cptr;
				}
				float result;
				unsafe
				{
					result = ptr->HazeMin;
				}
				return result;
			}
		
			set
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_ptr;
				}
				if (ptr == null)
				{
					throw new ConstException("MArNativeImageFile", "HazeMinSet");
				}
				unsafe
				{
					ptr->HazeMin = value;
				}
			}
		}
		public unsafe float HazeMax
		{
			get
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_cptr;
				}
				float result;
				unsafe
				{
					result = ptr->HazeMax;
				}
				return result;
			}
		
			set
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_ptr;
				}
				if (ptr == null)
				{
					throw new ConstException("MArNativeImageFile", "HazeMaxSet");
				}
				unsafe
				{
					ptr->HazeMax = value;
				}
			}
		}
		public unsafe ArNxtColor HazeColor
		{
			// The native field holds only red, green and blue, so alpha always comes back as 0.
			get
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_cptr;
				}
				ArNxtColor result;
				unsafe
				{
					result.m_r = ptr->HazeColor.m_r;
					result.m_g = ptr->HazeColor.m_g;
					result.m_b = ptr->HazeColor.m_b;
					result.m_a = 0;
				}

				return result;
			}
		
			// The incoming alpha is dropped. Setting a color with alpha 0.5 and reading it back
			// gives alpha 0.
			set
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_ptr;
				}
				if (ptr == null)
				{
					throw new ConstException("MArNativeImageFile", "HazeColorSet");
				}
				unsafe
				{
					ptr->HazeColor.m_r = value.m_r;
					ptr->HazeColor.m_g = value.m_g;
					ptr->HazeColor.m_b = value.m_b;
				}
			}
		}
		public unsafe float MaxHaze
		{
			get
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_cptr;
				}
				float result;
				unsafe
				{
					result = ptr->MaxHaze;
				}
				return result;
			}
		
			set
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_ptr;
				}
				if (ptr == null)
				{
					throw new ConstException("MArNativeImageFile", "MaxHazeSet");
				}
				unsafe
				{
					ptr->MaxHaze = value;
				}
			}
		}
		public unsafe float MinHaze
		{
			get
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_cptr;
				}
				float result;
				unsafe
				{
					result = ptr->MinHaze;
				}
				return result;
			}
		
			set
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_ptr;
				}
				if (ptr == null)
				{
					throw new ConstException("MArNativeImageFile", "MinHazeSet");
				}
				unsafe
				{
					ptr->MinHaze = value;
				}
			}
		}
		/// <summary>
		/// Passthrough only; this class does not derive it from the haze limits.
		/// </summary>
		public unsafe float InvH1H0
		{
			get
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_cptr;
				}
				float result;
				unsafe
				{
					result = ptr->InvH1H0;
				}
				return result;
			}
		
			set
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_ptr;
				}
				if (ptr == null)
				{
					throw new ConstException("MArNativeImageFile", "InvH1H0Set");
				}
				unsafe
				{
					ptr->InvH1H0 = value;
				}
			}
		}
		public unsafe float Vignette
		{
			get
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_cptr;
				}
				float result;
				unsafe
				{
					result = ptr->Vignette;
				}
				return result;
			}
		
			set
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_ptr;
				}
				if (ptr == null)
				{
					throw new ConstException("MArNativeImageFile", "VignetteSet");
				}
				unsafe
				{
					ptr->Vignette = value;
				}
			}
		}
		/// <summary>
		/// Float passthrough with no clamp. The setter throws with MagnificationSet on a read-only
		/// wrapper.
		/// </summary>
		public unsafe float Magnification
		{
			get
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_cptr;
				}
				float result;
				unsafe
				{
					result = ptr->Magnification;
				}
				return result;
			}
		
			set
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_ptr;
				}
				if (ptr == null)
				{
					throw new ConstException("MArNativeImageFile", "MagnificationSet");
				}
				unsafe
				{
					ptr->Magnification = value;
				}
			}

		}
		
		public unsafe ArNxt2i Offset
		{
			// Two ints copied like Res. A read-only wrapper throws with OffsetSet on write.
			get
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_cptr;
				}
				ArNxt2i result;
				unsafe
				{
					result.m_a = ptr->Offset.m_a;
					result.m_b = ptr->Offset.m_b;
				}
				return result;
			}
		
			set
			{
				CArNativeImageFile * ptr;
				unsafe
				{
					ptr = this.m_ptr;
				}
				if (ptr == null)
				{
					throw new ConstException("MArNativeImageFile", "OffsetSet");
				}
				unsafe
				{
					ptr->Offset.m_a = value.m_a;
					ptr->Offset.m_b = value.m_b;
				}				
			}
		}

		/// <summary>
		/// Write pointer. It is null for read-only wrappers, and each setter above throws when it
		/// is null.
		/// </summary>
		internal unsafe CArNativeImageFile * m_ptr;
		
		/// <summary>
		/// Read pointer used by every getter and returned by InternalPointer.
		/// </summary>
		internal unsafe CArNativeImageFile * m_cptr;
				
		/// <summary>
		/// Reference to an owning object, kept so the owner stays reachable while this wrapper is.
		/// </summary>
		internal object m_pOwnerObject;
			
		/// <summary>
		/// Read-only, non-owning wrapper over native data held elsewhere.
		/// </summary>
		internal unsafe MArNativeImageFile(CArNativeImageFile * ptr, object owner)
		{
			this.m_cptr = ptr;
			this.m_ptr = null;
			this.m_bDoDelete = false;
			this.m_pOwnerObject = owner;
		}
		
		/// <summary>
		/// Writable wrapper, where handleDelete decides whether disposal frees the native object.
		/// </summary>
		internal unsafe MArNativeImageFile(CArNativeImageFile * ptr, [MarshalAs(UnmanagedType.U1)] bool handleDelete) 
		{
			this.m_bDoDelete = handleDelete;
			this.m_ptr = ptr;
			this.m_cptr = ptr;
			this.m_pOwnerObject = null;
		}
			
		internal unsafe MArNativeImageFile(CArNativeImageFile * ptr, [MarshalAs(UnmanagedType.U1)] bool handleDelete, object owner) 
		{
			this.m_bDoDelete = handleDelete;
			this.m_ptr = ptr;
			this.m_cptr = ptr;
			this.m_pOwnerObject = owner;
		}

		internal bool m_bDoDelete;

		/// <summary>
		/// Keeps both pointers but stops disposal from freeing the native object.
		/// </summary>
		internal virtual void ReleaseOwnership()
		{
			this.m_bDoDelete = false;
		}

		/// <summary>
		/// Sets both pointers with no checks. Passing null for ptr makes the wrapper read-only
		/// while reads continue through cptr.
		/// </summary>
		internal unsafe void SetPointers(CArNativeImageFile * cptr, CArNativeImageFile * ptr)
		{
			this.m_cptr = cptr;
			this.m_ptr = ptr;
		}

		protected void SetDoDeleteFlag([MarshalAs(UnmanagedType.U1)] bool on) 
		{
			this.m_bDoDelete = on;
		}
		
		/// <summary>
		/// Attaches only when both pointers are null and ptr is non-zero, and reports whether it
		/// did. bConstOnly sets just the read pointer.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		protected unsafe bool SetNativePointers(IntPtr ptr, [MarshalAs(UnmanagedType.U1)] bool bConstOnly) 
		{
			if (this.m_cptr == null && this.m_ptr == null && ptr != IntPtr.Zero)
			{
				this.m_cptr = (CArNativeImageFile *)ptr.ToPointer();
				if (!bConstOnly)
				{
					this.m_ptr = (CArNativeImageFile *)ptr.ToPointer();
				}
				return true;
			}
			return false;
		}


		
		protected void SetOwnerReference(object owner) 
		{
			this.m_pOwnerObject = owner;
		}
	
		
		/// <summary>
		/// Returns the read pointer, which read-only and writable wrappers both have set.
		/// </summary>
		public unsafe IntPtr InternalPointer
		{
			
			get
			{
				return (IntPtr)this.m_cptr;
			}
		}
	
	
		/// <summary>
		/// Zero returns null. isConst yields a read-only wrapper that never frees and ignores
		/// doDelete; otherwise doDelete sets ownership.
		/// </summary>
		public static unsafe MArNativeImageFile WrapNativePointer(IntPtr ptr, [MarshalAs(UnmanagedType.U1)] bool isConst, [MarshalAs(UnmanagedType.U1)] bool doDelete)
		{
			if (ptr == IntPtr.Zero) {
				
				return null;
			}
			if (isConst) {
				
				return new MArNativeImageFile((CArNativeImageFile *)ptr.ToPointer(), null);
			}
			
			return new MArNativeImageFile((CArNativeImageFile *)ptr.ToPointer(), doDelete, null);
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
	

		/// <summary>
		/// Suppressing finalization after the release keeps the finalizer from running a second
		/// one.
		/// </summary>
		public void Dispose() 
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		~MArNativeImageFile()
		{
			Dispose(false);
		}
	}
}
