using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ArNxtToolkit
{
    #region IArView
    [ComVisibleAttribute(true)] 
    public interface IArView :IArBase
    {
        #region Properties
        #region Enumerations
        /// <summary>
        /// A nested enum, which C# 8 and later allow inside interfaces. It names 1, 2 and 3, so 0
        /// has no name. The int getters below return plain ints, so comparing one with this enum
        /// needs a cast.
        /// </summary>
        public enum kResolutionType
        {
            kViewport = 1,
            kPixels = 2,
            kPrint = 3
        };
        #endregion Enumerations
        /// <summary>
        /// Projection is a bare int code.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(15001)]
        int Projection
        {
            get;
        }
        /// <summary>
        /// Eye is a point here, while ViewDirection and UpVector are vectors.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(15002)]
        ArNxt3fPoint Eye
        {
            get;
        }
        /// <summary>
        /// FOV is a float. Its unit is not declared in this interface.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(15003)]
        float FOV
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(15004)]
        ArNxt3fVector ViewDirection
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(15005)]
        ArNxt3fVector UpVector
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(15006)]
        float NearClippingPlane
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(15007)]
        float DepthOfField
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(15008)]
        float FocalDistance
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(15009)]
        float Brightness
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(15010)]
        float Burn
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(15011)]
        float Saturation
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(15012)]
        float AmbientMultiplier
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(15013)]
        int AutoAdjust
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(15014)]
        float Magnification
        {
            get;
        }
        /// <summary>
        /// Returns the offset through two ref ints rather than a pair type. The caller's x and y
        /// must be assigned before the call.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(15102)]
        void GetOffset(ref int x, ref int y);
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(15015)]
        int DisplayMode
        {
            get;
        }
        /// <summary>
        /// Typed int rather than kResolutionType, so a comparison with the enum needs a cast, for
        /// example (int)IArView.kResolutionType.kPixels, which is 2.
        /// </summary>
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(15016)]
        int ResolutionType
        {
            get;
        }
        /// <summary>
        /// A 32-bit int, so it cannot hold a value above 2,147,483,647.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(15017)]
        int TotalPixels
        {
            get;
        }
        /// <summary>
        /// Width and height come back through ref ints. Its id, 15110, is in the 151xx method
        /// range.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(15110)]
        void GetPixelRes(ref int iWidth, ref int iHeight);
        /// <summary>
        /// PageUnits is a bare int code. It is read separately from the float page size.
        /// </summary>
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(15018)]
        int PageUnits
        {
            get;
        }
        /// <summary>
        /// Returns the page size through two ref floats, id 15111.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(15111)]
        void GetPageSize(ref float fWidth, ref float fHeight);
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(15019)]
        int Density
        {
            get;
        }
        /// <summary>
        /// CameraFlags is a raw int. No flag constants are declared here.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(15020)]
        int CameraFlags
        {
            get;
        }
        /// <summary>
        /// AspectRatio is a float read on its own. Nothing here computes it from the pixel or page
        /// sizes.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(15021)]
        float AspectRatio
        {
            get;
        }
        /// <summary>
        /// The bool crosses COM as one byte.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(15022)]
        bool RaytraceImageExists
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        /// <summary>
        /// PanoramaWidth is a plain int. No link to Projection is declared.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(15023)]
        int PanoramaWidth
        {
            get;
        }
        #endregion Properties
    }

    #endregion IArView
}
