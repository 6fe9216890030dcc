/*
 * Exposes a single read-only int, ObjectCount, to COM under dispatch id 12001.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ArNxtToolkit
{
    #region IArPlantGen
    [ComVisibleAttribute(true)] 
    public interface IArPlantGen : IArBase
    {
        #region Properties
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(12001)]
        int ObjectCount
        {
            get;
        }
        #endregion Properties
    }
    #endregion IArPlantGen
}
