/*
 * Exposes two read-only values of an instance to COM: an ArNxtColor under dispatch id 7001, and an
 * int AlternateMaterial code under 7002.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ArNxtToolkit
{
    #region IArInstance
    [ComVisibleAttribute(true)] 
    public interface IArInstance : IArBase
    {
        #region Properties
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(7001)]
        ArNxtColor Color
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(7002)]
        int AlternateMaterial
        {
            get;
        }
        #endregion Properties
    }
    #endregion IArInstance
}
