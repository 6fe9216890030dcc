/*
 * Exposes one read-only string, Type, to COM under dispatch id 13001, which only needs to be
 * unique within this interface.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ArNxtToolkit
{
    #region IArGroundcoverPlantDef
    [ComVisibleAttribute(true)] 
    public interface IArGroundcoverPlantDef : IArBase
    {
        #region Properties
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(13001)]
        string Type
        {
            get;
        }
        #endregion Properties
    }
    #endregion IArGroundcoverPlantDef
}
