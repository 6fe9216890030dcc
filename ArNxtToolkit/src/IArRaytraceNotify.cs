/*
 * Exposes the state of a raytrace notification to COM as four read-only getters: an int action
 * code, an unsigned elapsed value, and the current pass and scanline.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ArNxtToolkit
{
    #region IArRaytraceNotify
    [ComVisibleAttribute(true)] 
    public interface IArRaytraceNotify : IArBase
    {
        #region Properties
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(14001)]
        int Action
        {
            get;
        }

        /// <summary>
        /// A uint, unsigned 32-bit. A caller storing it in a signed int must widen it, or values
        /// above 2,147,483,647 turn negative.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(14002)]
        uint Elapsed
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(14003)]
        int Pass
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(14004)]
        int Scanline
        {
            get;
        }
        #endregion Properties
    }
    #endregion IArRaytraceNotify
}
