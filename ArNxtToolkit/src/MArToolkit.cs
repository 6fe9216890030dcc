using System;
using System.Runtime.InteropServices;

// Native name   : ArToolkit
namespace ArNxtToolkit {
    
    /// <summary>
    /// Toolkit-wide settings and helpers. Every instance shares the engine's toolkit settings.
    /// </summary>
    public class MArToolkit : IArToolkit
    {
        /// <summary>
        /// On while the plug-in builds render meshes and materials for a render.
        /// </summary>
        public bool Archiving {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return NativeMethods.ToolkitSettings.I("Archiving") != 0; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { NativeMethods.ToolkitSettings.Set("Archiving", value ? 1 : 0); }
        }

        public void ReloadAllInternalImages() {
            NativeMethods.ArToolkit_ReloadAllInternalImages();
        }

        /// <summary>
        /// Sun position for a 1-based day of the year and local clock minutes: azimuth in radians
        /// clockwise from north (-pi..pi), altitude in radians above the horizon.
        /// </summary>
        public unsafe void SolarAngleCalculator(int DayOfYear, int Minutes, int bDaylightTime, float fLatitude, float fLongitude, float fTimeZone,
            ref float fAzimuth, ref float fAltitude) {
            float az, alt;
            NativeMethods.ArToolkit_SolarAngles(DayOfYear, Minutes, bDaylightTime, fLatitude, fLongitude, fTimeZone, &az, &alt);
            fAzimuth = az;
            fAltitude = alt;
        }

        /// <summary>
        /// A material name must have text, no leading or trailing blanks, and none of \ / : * ? " &lt; &gt; |.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsValidMaterialName(string sName) {
            return !String.IsNullOrEmpty(sName) && sName.Trim() == sName && sName.IndexOfAny("\\/:*?\"<>|".ToCharArray()) < 0;
        }

        public unsafe ArNxtColor ColorTempToRGB(float fTemp) {
            float* c = stackalloc float[3];
            NativeMethods.ArToolkit_ColorTemp(fTemp, c);
            return new ArNxtColor(c[0], c[1], c[2], 1f);
        }
    }
}
