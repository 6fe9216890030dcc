// Stand-in for the native render engine (001's wrappers): the sun position calculator, colour
// temperatures and the toolkit-wide settings.
using System;

namespace ArNxtToolkit
{
    public static unsafe partial class NativeMethods
    {
        public static readonly ArBag ToolkitSettings = new ArBag();

        /// <summary>
        /// Sun azimuth (radians counter-clockwise from north, -pi..pi: the azimuth dial's sense, east
        /// is -pi/2) and altitude (radians above the horizon) for a 1-based day of the year, local
        /// clock minutes, daylight saving (0/1), latitude and longitude (degrees, east positive) and
        /// time zone (hours east of UTC).
        /// </summary>
        public static void ArToolkit_SolarAngles(int iDayOfYear, int iMinutes, int bDaylightTime, float fLatitude, float fLongitude, float fTimeZone, float* fAzimuth, float* fAltitude)
        {
            double minutes = iMinutes - (bDaylightTime != 0 ? 60 : 0);
            double g = 2 * Math.PI / 365.0 * (iDayOfYear - 1 + (minutes / 60.0 - 12) / 24.0);
            double eqtime = 229.18 * (0.000075 + 0.001868 * Math.Cos(g) - 0.032077 * Math.Sin(g) - 0.014615 * Math.Cos(2 * g) - 0.040849 * Math.Sin(2 * g));
            double decl = 0.006918 - 0.399912 * Math.Cos(g) + 0.070257 * Math.Sin(g) - 0.006758 * Math.Cos(2 * g) + 0.000907 * Math.Sin(2 * g)
                - 0.002697 * Math.Cos(3 * g) + 0.00148 * Math.Sin(3 * g);
            double tst = minutes + eqtime + 4 * fLongitude - 60 * fTimeZone;
            double ha = (tst / 4 - 180) * Math.PI / 180, lat = fLatitude * Math.PI / 180;
            double sinAlt = Math.Sin(lat) * Math.Sin(decl) + Math.Cos(lat) * Math.Cos(decl) * Math.Cos(ha);
            double alt = Math.Asin(Math.Max(-1, Math.Min(1, sinAlt)));
            double az = Math.Atan2(Math.Sin(ha), Math.Cos(ha) * Math.Sin(lat) - Math.Tan(decl) * Math.Cos(lat)) + Math.PI;
            if (az > Math.PI) az -= 2 * Math.PI;
            *fAzimuth = (float)-az;
            *fAltitude = (float)alt;
        }

        /// <summary>The colour (0..1) of a black body at fTemp kelvin.</summary>
        public static void ArToolkit_ColorTemp(float fTemp, float* rgb)
        {
            double t = Math.Max(1000, Math.Min(40000, fTemp)) / 100.0;
            double r = t <= 66 ? 255 : 329.698727446 * Math.Pow(t - 60, -0.1332047592);
            double g = t <= 66 ? 99.4708025861 * Math.Log(t) - 161.1195681661 : 288.1221695283 * Math.Pow(t - 60, -0.0755148492);
            double b = t >= 66 ? 255 : t <= 19 ? 0 : 138.5177312231 * Math.Log(t - 10) - 305.0447927307;
            rgb[0] = (float)(Math.Max(0, Math.Min(255, r)) / 255);
            rgb[1] = (float)(Math.Max(0, Math.Min(255, g)) / 255);
            rgb[2] = (float)(Math.Max(0, Math.Min(255, b)) / 255);
        }

        /// <summary>The stand-in keeps no image cache (maps are read from their files when used), so there is nothing to reload.</summary>
        public static int ArToolkit_ReloadAllInternalImages() { return 0; }
    }
}
