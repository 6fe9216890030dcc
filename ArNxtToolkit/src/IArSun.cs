/*
 * Exposes sun settings to COM as read-only getters. These are on and daylight-time flags, latitude
 * and longitude, date and time as ints, a time zone, azimuth and altitude, cloudiness, north and
 * intensity. Its ids 2001–2013 match IArLight's, which is allowed because dispatch ids are scoped
 * to one interface.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ArNxtToolkit
{
    #region IArSun
    [ComVisibleAttribute(true)]
    public interface IArSun : IArBase
    {
        #region Properties
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(2001)]
        bool On
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(2002)]
        int Flags
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(2003)]
        float Latitude
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(2004)]
        float Longitude
        {
            get;
        }
        /// <summary>
        /// Date is a bare int with no declared encoding. IArToolkit.SolarAngleCalculator takes a
        /// day of year and minutes as ints, but this interface does not say that Date or Time use
        /// that form.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(2005)]
        int Date
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(2006)]
        int Time
        {
            get;
        }
        /// <summary>
        /// A float, so a fractional time-zone offset such as 5.5 can be represented.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(2007)]
        float TimeZone
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(2008)]
        bool DaylightTime
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        /// <summary>
        /// Azimuth and Altitude are read directly. Nothing here says they come from
        /// SolarAngleCalculator.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(2009)]
        float Azimuth
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(2010)]
        float Altitude
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(2011)]
        float Cloudiness
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(2012)]
        float North
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(2013)]
        float Intensity
        {
            get;
        }
        #endregion Properties
    }
    #endregion IArSun
}
