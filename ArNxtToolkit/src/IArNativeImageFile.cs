/*
 * Exposes an image to COM. It offers per-pixel color reads, writers for a native format, EXR and
 * HDR files, a luminance-to-color conversion, a DIB section and resolution values. It also exposes
 * eye and view vectors, and many read-only tone, haze and framing floats. Each member has a fixed
 * dispatch id in the 90xx range. The three write methods return int results, and the EXR writer
 * takes a one-byte bool.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ArNxtToolkit
{
    #region IArNativeImageFile
    [ComVisibleAttribute(true)] 
    public interface IArNativeImageFile : IArBase
    {
        #region Properties
        /// <summary>
        /// A method rather than a property, because it takes pixel coordinates. No bounds check is
        /// declared, so coordinates outside Width and Height are left to the implementer.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(9001)]
        ArNxtColor Color(int x, int y);
        /// <summary>
        /// Returns an int. The interface does not name which values mean success, so callers
        /// compare against the implementer's codes.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(9002)]
        int Write(string sFileName);
        /// <summary>
        /// bAlpha crosses COM as a one-byte bool, like the bool getters elsewhere in the toolkit.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(9003)]
        int WriteExrFile(string sFileName, [MarshalAs(UnmanagedType.U1)]bool bAlpha);
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(9004)]
        int WriteHdrFile(string sFileName);
        /// <summary>
        /// Takes and returns ArNxtColor by value, so the caller's argument is not changed.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(9010)]
        ArNxtColor LumToColor(ArNxtColor cLum);
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(9011)]
        MArDibSection ArDibSection
        {
            get;
        }

        /// <summary>
        /// Res returns both axes as one ArNxt2i. Width and Height (ids 9026 and 9027) are also
        /// exposed as separate ints.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(9020)]
        ArNxt2i Res
        {
            get;
        }
        /// <summary>
        /// Eye is typed as a vector here, whereas IArView.Eye is a point. Any conversion between
        /// the two is left to the caller.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(9021)]
        ArNxt3fVector Eye
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(9022)]
        ArNxt3fVector Viewdir
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(9023)]
        ArNxt3fVector Up
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(9024)]
        float Fov
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(9025)]
        int Projection
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(9026)]
        int Width
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(9027)]
        int Height
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(9028)]
        float Burn
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(9029)]
        float Saturation
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(9030)]
        float Brightness
        {
            get;
        }
        /// <summary>
        /// White and WhitePoint, and L_WorldAvg and Inv_L_WorldAvg, are independent getters with
        /// their own ids. The interface does not make one of each pair derived from the other.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(9031)]
        float Key
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(9032)]
        float White
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(9033)]
        float InvWhite2
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(9034)]
        float Inv_L_WorldAvg
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(9035)]
        float WhitePoint
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(9036)]
        float L_WorldAvg
        {
            get;
        }
        /// <summary>
        /// MinValue and MaxValue are separate floats. Nothing enforces MinValue &lt;= MaxValue.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(9037)]
        float MinValue
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(9038)]
        float MaxValue
        {
            get;
        }
        /// <summary>
        /// Samples is a float, not an int count.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(9039)]
        float Samples
        {
            get;
        }
        /// <summary>
        /// MaxDistance is declared before MinDistance. Vtable-bound callers depend on that order.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(9040)]
        float MaxDistance
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(9041)]
        float MinDistance
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(9042)]
        float Haze
        {
            get;
        }
        /// <summary>
        /// HazeMin and HazeMax (ids 9043 and 9044) and MaxHaze and MinHaze (ids 9046 and 9047) are
        /// two distinct pairs of getters. The interface does not relate them, so callers must
        /// choose by name or id.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(9043)]
        float HazeMin
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(9044)]
        float HazeMax
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(9045)]
        ArNxtColor HazeColor
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(9046)]
        float MaxHaze
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(9047)]
        float MinHaze
        {
            get;
        }
        /// <summary>
        /// InvH1H0 is a float exposed on its own. No computation for it is declared here.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(9048)]
        float InvH1H0
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(9049)]
        float Vignette
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(9050)]
        float Magnification
        {
            get;
        }
        /// <summary>
        /// The offset is returned as one ArNxt2i. IArView instead reports its offset through two
        /// ref ints.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(9051)]
        ArNxt2i Offset
        {
            get;
        }

        #endregion Properties
    }
    #endregion IArNativeImageFile
}
