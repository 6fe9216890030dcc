/*
 * Exposes an image map to COM as read-only values: a load flag, two names, pixel size, mask
 * switches and parameters, and an alpha range. It also offers PixelMask, which reads a mask value
 * at one pixel. Bool getters are marshaled as one byte, and every member has a fixed dispatch id
 * in the 50xx or 51xx range.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ArNxtToolkit
{
    #region IArImageMap
    [ComVisibleAttribute(true)] 
    public interface IArImageMap : IArBase
    {
        #region Properties
        /// <summary>
        /// The interface does not make the other members depend on this flag. Size and mask getters
        /// stay callable whether it is true or false.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(5001)]
        bool IsLoaded
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(5002)]
        string Name
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(5003)]
        string MapName
        {
            get;
        }
        /// <summary>
        /// Height is declared before Width. Vtable-bound callers rely on this order, so the two
        /// should not be swapped.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(5004)]
        int Height
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(5005)]
        int Width
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(5006)]
        int MaskType
        {
            get;
        }
        /// <summary>
        /// ReverseMaskOn, TransparentMaskOn and NoColorMaskOn are independent flags. Nothing here
        /// prevents several of them from being true at once.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(5007)]
        bool ReverseMaskOn
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(5008)]
        bool TransparentMaskOn
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(5009)]
        bool NoColorMaskOn
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        /// <summary>
        /// Returned by value as an ArNxtColor, rather than through a ref argument as
        /// IArDoc.GetBackgroundColor does.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(5010)]
        ArNxtColor MaskColor
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(5011)]
        float MaskSensitivity
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(5012)]
        float MaskBlur
        {
            get;
        }
        /// <summary>
        /// AlphaMin and AlphaMax are separate floats. Nothing in this interface enforces AlphaMin
        /// &lt;= AlphaMax.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(5013)]
        float AlphaMin
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(5014)]
        float AlphaMax
        {
            get;
        }

        #endregion Properties
        #region Functions
        /// <summary>
        /// Takes pixel coordinates as ints and returns a float. No bounds check is declared, so
        /// handling of coordinates outside Width and Height is left to the implementer.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(5101)]
        float PixelMask(int x, int y);

        #endregion Functions
    }
    #endregion IArImageMap
}
