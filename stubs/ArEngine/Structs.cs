// Stand-in for the native render engine (001's wrappers): the native object layouts. Each struct
// holds only the fields the wrappers read through their pointers, at the byte offsets they use,
// and is no larger than the wrapper allocates; other state is kept per pointer in ArHeap.
using System.Runtime.InteropServices;

namespace ArNxtToolkit
{
    [StructLayout(LayoutKind.Explicit, Size = 0x78)]
    public struct CArMapping
    {
        [FieldOffset(0x00)] public float m_x;
        [FieldOffset(0x04)] public float m_y;
        [FieldOffset(0x08)] public float m_z;
        [FieldOffset(0x0c)] public float m_zx;
        [FieldOffset(0x10)] public float m_zy;
        [FieldOffset(0x14)] public float m_zz;
        [FieldOffset(0x18)] public float m_xx;
        [FieldOffset(0x1c)] public float m_xy;
        [FieldOffset(0x20)] public float m_xz;
        [FieldOffset(0x30)] public int m_iType;
        [FieldOffset(0x34)] public int m_iHasMatrix;
    }

    [StructLayout(LayoutKind.Explicit, Size = 0x230)]
    public struct CArMaterial
    {
        public enum PtrPos { kPtrRoot = 0, kPtrParent = 1, kPtrFirstChild = 2, kPtrSecondChild = 3 }

        [FieldOffset(0x004)] public int m_iPreviewGeometry;
        [FieldOffset(0x008)] public float m_fPreviewScale;
        [FieldOffset(0x00c)] public int m_iTemplate;
        [FieldOffset(0x224)] public ushort m_uPtrPath;
        [FieldOffset(0x226)] public ushort m_uPtrLevel;
        [FieldOffset(0x22c)] public int m_iThumbnailSize;
    }

    [StructLayout(LayoutKind.Explicit, Size = 4)]
    public struct CArSpinlock
    {
        [FieldOffset(0)] public int m_iLock;
    }

    /// <summary>Material selections of one placed instance; per-ID selections live in ArHeap.</summary>
    [StructLayout(LayoutKind.Explicit, Size = 4)]
    public unsafe struct CArInstance
    {
        [FieldOffset(0)] public int m_iAlternateMaterial;

        public static CArInstance* COMINT__ctor(CArInstance* p)
        {
            p->m_iAlternateMaterial = -1;
            ArHeap.Put(p, new ArInstanceState());
            return p;
        }

        /// <summary>1 or 0 for an ID that was set, -1 for one never set.</summary>
        public int getMaterial(int iID)
        {
            fixed (CArInstance* p = &this)
            {
                ArInstanceState s = ArHeap.Get<ArInstanceState>(p);
                int v;
                return s != null && s.Materials.TryGetValue(iID, out v) ? v : -1;
            }
        }

        public void setMaterial(int iID, int b)
        {
            fixed (CArInstance* p = &this)
            {
                ArInstanceState s = ArHeap.Get<ArInstanceState>(p) ?? ArHeap.Put(p, new ArInstanceState());
                s.Materials[iID] = b;
            }
        }

        public int getAlternateMaterial() { return m_iAlternateMaterial; }

        public void setAlternateMaterial(int iID, int b)
        {
            if (b != 0) m_iAlternateMaterial = iID;
            else if (m_iAlternateMaterial == iID) m_iAlternateMaterial = -1;
        }
    }

    public class ArInstanceState : IArBagOwner
    {
        public readonly System.Collections.Generic.Dictionary<int, int> Materials = new System.Collections.Generic.Dictionary<int, int>();
        public ArBag Bag { get; } = new ArBag();
    }

    /// <summary>The camera and output settings the view wrapper reads directly.</summary>
    [StructLayout(LayoutKind.Explicit, Size = 144)]
    public struct CArView
    {
        [FieldOffset(0)] public int m_iProjection;
        [FieldOffset(4)] public float m_eyeX;
        [FieldOffset(8)] public float m_eyeY;
        [FieldOffset(12)] public float m_eyeZ;
        [FieldOffset(16)] public float m_dirX;
        [FieldOffset(20)] public float m_dirY;
        [FieldOffset(24)] public float m_dirZ;
        [FieldOffset(28)] public float m_upX;
        [FieldOffset(32)] public float m_upY;
        [FieldOffset(36)] public float m_upZ;
        [FieldOffset(40)] public float m_fFOV;
        [FieldOffset(44)] public float m_fNearClip;
        [FieldOffset(48)] public float m_fDepthOfField;
        [FieldOffset(52)] public float m_fFocalDistance;
        [FieldOffset(56)] public float m_fBrightness;
        [FieldOffset(60)] public float m_fBurn;
        [FieldOffset(64)] public float m_fSaturation;
        [FieldOffset(68)] public float m_fAmbientMultiplier;
        [FieldOffset(72)] public int m_iAutoAdjust;
        [FieldOffset(76)] public float m_fMagnification;
        [FieldOffset(80)] public int m_iOffsetX;
        [FieldOffset(84)] public int m_iOffsetY;
        [FieldOffset(88)] public int m_iDisplayMode;
        [FieldOffset(92)] public int m_iResolutionType;
        [FieldOffset(96)] public int m_iWidth;
        [FieldOffset(100)] public int m_iHeight;
        [FieldOffset(104)] public int m_iPageUnits;
        [FieldOffset(108)] public float m_fPageWidth;
        [FieldOffset(112)] public float m_fPageHeight;
        [FieldOffset(116)] public int m_iDensity;
        [FieldOffset(120)] public int m_iCameraFlags;
        [FieldOffset(124)] public float m_fAspectRatio;
        [FieldOffset(128)] public int m_iRaytraceImageExists;
        [FieldOffset(132)] public int m_iPanoramaWidth;
        [FieldOffset(136)] public int m_iLockToneOp;
        [FieldOffset(140)] public int m_iRaytracing;
    }

    /// <summary>A view built by the toolkit: a CArView followed by the engine's own part.</summary>
    [StructLayout(LayoutKind.Explicit, Size = 476)]
    public unsafe struct CNativeArView
    {
        [FieldOffset(0)] public CArView m_view;

        /// <summary>doc is the toolkit document (an IArEngineObject), view the wrapper to notify (an IArRaytraceClient).</summary>
        public static CNativeArView* COMINT__ctor(CNativeArView* p, object doc, object view)
        {
            CArView* v = &p->m_view;
            v->m_iProjection = 1; v->m_dirY = 1f; v->m_upZ = 1f; v->m_fFOV = 50f;
            v->m_fBrightness = 1f; v->m_fSaturation = 1f; v->m_fAmbientMultiplier = 1f; v->m_fMagnification = 1f;
            v->m_iResolutionType = 2; v->m_iWidth = 640; v->m_iHeight = 480; v->m_fAspectRatio = 1f;
            v->m_iDensity = 72; v->m_fPageWidth = 8.5f; v->m_fPageHeight = 11f;
            ArHeap.Put(p, new ArViewState { Doc = doc as IArEngineObject, Client = view as IArRaytraceClient });
            return p;
        }
    }

    /// <summary>Native objects of the XML reader, writer and node: all their state is in ArHeap.</summary>
    [StructLayout(LayoutKind.Explicit, Size = 8)]
    public struct CArXmlWriter { [FieldOffset(0)] public int m_iOpen; }

    [StructLayout(LayoutKind.Explicit, Size = 8)]
    public struct CArXmlReader { [FieldOffset(0)] public int m_iOpen; }

    [StructLayout(LayoutKind.Explicit, Size = 8)]
    public struct CArXmlNode { [FieldOffset(0)] public int m_iDepth; }

    /// <summary>Engine objects whose values all live in their ArHeap bag.</summary>
    [StructLayout(LayoutKind.Explicit, Size = 8)]
    public struct CArObject { [FieldOffset(0)] public int m_iKind; }

    /// <summary>A toolkit wrapper that hands its native pointer to the engine.</summary>
    public interface IArEngineObject { System.IntPtr InternalPointer { get; } }

    /// <summary>The managed side a view reports raytrace progress to; a 0 result asks to stop.</summary>
    public interface IArRaytraceClient { int OnRaytraceNotify(int iAction, uint uElapsed, int iPass, int iScanline); }
}
