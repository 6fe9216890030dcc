/*
 * Exposes three helpers to COM: a solar angle calculation, a material-name check, and a
 * color-temperature-to-RGB conversion. SolarAngleCalculator returns azimuth and altitude through
 * its two ref floats, and takes the daylight-time switch as an int rather than a bool.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ArNxtToolkit
{
    #region IArToolkit
    [ComVisibleAttribute(true)] 
    public interface IArToolkit : IArBase
    {
        #region Properties
        // Functions
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(4001)]
        void SolarAngleCalculator(int DayOfYear, int Minutes, int bDaylightTime, float fLatitude, float fLongitude, float fTimeZone,
            ref float fAzimuth, ref float fAltitude);
        /// <summary>
        /// The bool result crosses COM as one byte.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(4002)]
        [return: MarshalAs(UnmanagedType.U1)]
        bool IsValidMaterialName(string sName);
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(4003)]
        ArNxtColor ColorTempToRGB(float fTemp);
        #endregion Properties
    }
    #endregion IArToolkit
}
