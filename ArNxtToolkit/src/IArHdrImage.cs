/*
 * Exposes read-only facts about an HDR image to COM: its file name, pixel resolution, an int
 * projection code, and three float values. Each member carries a fixed dispatch id in the
 * 6001–6007 range.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ArNxtToolkit
{
    #region IArHdrImage
    [ComVisibleAttribute(true)] 
    public interface IArHdrImage : IArBase
    {
        #region Properties
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(6001)]
        string FileName
        {
            get;
        }
        /// <summary>
        /// XRes and YRes come back as separate ints. The interface neither pairs them nor
        /// guarantees that they are positive.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(6002)]
        int XRes
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(6003)]
        int YRes
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(6004)]
        int Projection
        {
            get;
        }
        /// <summary>
        /// The three float members keep their m_-prefixed names, and these become the COM-visible
        /// property names exactly as written.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(6005)]
        float m_Inv_L_WorldAvg
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(6006)]
        float m_White
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(6007)]
        float m_InvWhite2
        {
            get;
        }
        #endregion Properties
        #region Functions
        #endregion Functions
    }
    #endregion IArHdrImage
}
