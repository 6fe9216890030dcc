using System;

namespace MIROZO.WinForms.RDK
{
  #region Lean Sun

  #region lbpsun.h
  //// A container for common sun calculations.
  public class CLBPSun
  {
    private System.EventHandler m_listeners;    // Collection of all listeners.
    private double m_azm = 0.0;                  // Computed azimuth in degrees
    private double m_alt = 0.0;                  // Computed altitude in degrees

    private double m_lat = 47.6064;            // Latitudes in degrees
    private double m_lon = -122.3308;           // Longitudes in degrees

    private static int[] m_daysInMonth = new int[] { 0, 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
    private double m_jd1 = 0.0;                // Local Julian day if time zone hours set to 0.
    private double m_hrs = 0.0;                // Number of hours east of GMT.
    private int m_dstMins = 0;              // Number of minutes east of GMT.
    private bool m_modified = true;      // True if need to be recalculated.
    private double m_ra;                  // Right ascension
    private double m_sd;                  // Sine of declination
    private double m_cd;                  // Cosine of declination
    private double m_gmst;                // Mean sidereal time at Greenwich
    private bool m_firstTime = true;     // True if the date has changed
    private double m_slt;                 // Sine of latitude
    private double m_clt;                 // Cosine of latitude


    /// <summary> Default constructor. </summary>
    public CLBPSun()
    {
      m_slt = CLBPSunHelpers.Sin(m_lat);
      m_clt = CLBPSunHelpers.Cos(m_lat);
    }

    /// <summary>
    /// Set the local date.
    /// </summary>
    public bool SetLocalDateTime(int iYear, int iMonth, int iDay, double dHours)
    {
      // Rejected input leaves the stored date unchanged and fires no event.
      if ((iYear < 1800) || (iYear > 2199) ||
           (iMonth < 1) || (iMonth > 12) ||
           (iDay < 1) || (iDay > DaysInMonth(iMonth, iYear)) ||
           (dHours < 0.0) || (dHours > 24.0))
        return false;

      // January and February count as months 13 and 14 of the previous year so the leap day falls
      // at the end of the counted year.
      if (iMonth < 3)
      {
        iMonth += 12;
        iYear--;
      }

      int a = iYear / 100;
      int b = 2 - a + (a / 4);
      // Integer Julian day number: 36525*(y+4716)/100 is floor(365.25*(y+4716)) and 306*(m+1)/10
      // is floor(30.6*(m+1)); b is the Gregorian century correction. E.g. 2000-01-01 becomes year
      // 1999, month 13, a=19, b=-13, giving 2451545.
      int gjdn = 36525 * (iYear + 4716) / 100 + 306 * (iMonth + 1) / 10 + iDay + b - 1524;

      // Julian days start at noon, so midnight is .5 below the day number; 2000-01-01 at 12h gives
      // 2451545.0.
      double jd1 = gjdn + (dHours / 24.0) - 0.5;
      return SetLocalJulianDay(jd1);
    }

    /// <summary>
    /// Set the local Julian day.
    /// </summary>
    public bool SetLocalJulianDay(double dLocalJulianDay)
    {
      // Bounds equal 1800-01-01 0h and the end of 2199-12-31, matching the year range
      // SetLocalDateTime accepts.
      if (dLocalJulianDay < 2378496.5 || dLocalJulianDay > 2524593.499999999)
        return false;

      if (m_jd1 != dLocalJulianDay)
      {
        m_jd1 = dLocalJulianDay;
        m_modified = true;
        m_firstTime = true;
        FireChangedEvent();
      }
      return true;
    }

    public void LocalDateTime(out int iYear, out int iMonth, out int iDay, out double dHours)
    {
      double JD = m_jd1 + 0.5;
      int Z = (int)CLBPSunHelpers.Int(JD);

      // Inverse of the Gregorian conversion in fixed-point integers: A counts centuries since the
      // calendar reform, scaled by 100 to avoid floating division.
      int A = (Z * 100 - 186721625) / 3652425;
      Z += 1 + A - A / 4;
      Z += 1524;
      int B = (Z * 100 - 12210) / 36525;

      int Q1 = (365 * B) + B / 4;
      int Q = 10000 * (Z - Q1) / 306001;

      iDay = Z - Q1 - (306001 * Q / 10000);

      // Q is the month counted from March as 4..15, so Q 14 and 15 are January and February of the
      // following year.
      iMonth = Q < 14 ? (Q - 1) : (Q - 13);
      iYear = iMonth > 2 ? (B - 4716) : (B - 4715);

      // Tweak the hours+minutes as time accuracy issues can cause it to come back a
      // little short on the time. And we can't calc the days before the full JD
      // changes, hence limiting the case, not comparing to zero.
      dHours = CLBPSunHelpers.Frac(JD) * 24.0 + 0.00000001;
    }

    /// <summary>
    /// Set the local time zone offsets.
    /// </summary>
    /// <param name="dHours">hours east of Greenwich.</param>
    public bool SetTimeZoneHours(double dHours)
    {
      // Zones range from UTC-12 to UTC+13; out-of-range values are ignored with false.
      if ((dHours < -12.0) || (dHours > 13.0))
        return false;

      if (m_hrs != dHours)
      {
        m_hrs = dHours;
        m_modified = true;
        m_firstTime = true;
        FireChangedEvent();
      }
      return true;
    }

    public double TimeZoneHours
    {
      get
      {
        return m_hrs;
      }
    }

    public double LocalJulianDay
    {
      get
      {
        return m_jd1;
      }
    }

    public double JulianDay
    {
      get
      {
        // Universal-time Julian day: both the zone hours and the daylight-saving minutes are
        // subtracted, e.g. local 2451545.0 at +2 h with 60 DST minutes gives 2451545.0 - 0.125.
        return m_jd1 - (m_hrs + m_dstMins / 60.0) / 24.0;
      }
    }

    /// <summary>
    /// Return the number of days in the given month. Takes into account leap
    /// years and the vagracies of the Gregorian calendar.
    /// </summary>
    public static int DaysInMonth(int month, int year)
    {
      if ((2 == month) && CLBPSunHelpers.IsLeapYear(year))
        return 29;

      return m_daysInMonth[month];
    }

    /// <summary>
    /// Set the daylight saving offset.
    /// </summary>
    /// <param name="iMinutes">minutes east of GMT.</param>
    public bool SetDaylightSavingMinutes(int iMinutes)
    {
      if (iMinutes < 0 || iMinutes > 120)
        return false;

      if (m_dstMins != iMinutes)
      {
        m_dstMins = iMinutes;
        m_modified = true;
        m_firstTime = true;
        FireChangedEvent();
      }
      return true;
    }

    public int DaylightSavingMinutes
    {
      get
      {
        return m_dstMins;
      }
    }

    /// <summary>
    /// Set the latitude of the location.
    /// </summary>
    public bool SetLatitude(double dLat)
    {
      if (dLat < -90.0 || dLat > 90.0)
        return false;

      // Sine and cosine are cached for FastAltitude, so they must change together with m_lat.
      // Latitude leaves m_firstTime set, since the cached sun position depends only on time.
      if (m_lat != dLat)
      {
        // Need to recalc the cosine and sine of the latitude.
        m_slt = CLBPSunHelpers.Sin(dLat);
        m_clt = CLBPSunHelpers.Cos(dLat);

        m_lat = dLat;
        m_modified = true;
        FireChangedEvent();
      }
      return true;
    }

    /// <summary>
    /// Set the longitude of the location.
    /// </summary>
    public bool SetLongitude(double dLong)
    {
      if (dLong < -180.0 || dLong > 180.0)
        return false;

      if (m_lon != dLong)
      {
        m_lon = dLong;
        // Longitude does not reset m_firstTime: FastAltitude adds m_lon after its cached terms.
        m_modified = true;
        FireChangedEvent();
      }
      return true;
    }

    // Solution computation methods.

    /// <summary>
    /// Return the azimuth of the sun relative to the location.
    /// </summary>
    public double Azimuth
    {
      get
      {
        UpdateIfModified();
        return m_azm;
      }
    }

    /// <summary>
    /// Return the altitude of the sun relative to the location.
    /// </summary>
    public double Altitude
    {
      get
      {
        UpdateIfModified();
        return m_alt;
      }
    }

    /// <summary>
    /// A faster altitude computation.
    /// </summary>
    public double FastAltitude
    {
      get
      {
        Double Jd, d, t, t2, t3, L, T, O, C, Eph, Theta0, Decl, Theta;
        // Sun position and sidereal time depend only on the time, so they are computed once per
        // time change and reused for any location.
        if (m_firstTime)
        {
          Jd = JulianDay;
          d = Jd - 2451545.0;
          // Julian centuries
          t = d / 36525;
          t2 = t * t;
          t3 = t * t2;

          // Mean longitude.
          L = 280.46646 + 36000.76983 * t + 0.0003032 * t2;
          L = CLBPSunHelpers.Unwind(L);

          T = 125.04 - 1934.136 * t;
          // Apparent longitude: aberration (0.00569) and nutation via the lunar node T, without
          // the equation of centre used in UpdateIfModified.
          O = L - 0.00569 - 0.00478 * CLBPSunHelpers.Sin(T);

          C = CLBPSunHelpers.Sin(O);
          Eph = CLBPSunHelpers.Cos(O);
          Theta0 = 280.46061837 + 360.98564736629 * d + 0.000387933 * t2 - t3 / 38710000.0;
          Decl = CLBPSunHelpers.ArcSin(C * CLBPSunHelpers.SinObliquity);

          m_ra = CLBPSunHelpers.Unwind(CLBPSunHelpers.ArcTan2(C * CLBPSunHelpers.CosObliquity, Eph));
          m_sd = CLBPSunHelpers.Sin(Decl);
          m_cd = CLBPSunHelpers.Cos(Decl);
          m_gmst = CLBPSunHelpers.Unwind(Theta0);

          m_firstTime = false;
        }

        // Hour angle in degrees: Greenwich sidereal time plus east longitude minus right
        // ascension.
        Theta = m_gmst + m_lon - m_ra;
        var sa = CLBPSunHelpers.Cos(Theta);
        var CZ = m_slt * m_sd + m_clt * m_cd * sa;
        return CLBPSunHelpers.ArcSin(CZ);
      }
    }

    protected void UpdateIfModified()
    {
      if (!m_modified)
        return;

      double jd = JulianDay;
      double d = jd - 2451545.0;

      // Julian centuries
      double t = d / 36525;
      double t2 = t * t;
      double t3 = t * t2;

      // Longitude and mean anomaly.
      double l = 280.46646 + 36000.76983 * t + 0.0003032 * t2;
      double m = 357.52911 + 35999.05029 * t - 0.0001537 * t2;

      // Equation of centre from the mean anomaly m, added to the mean longitude to give the true
      // longitude.
      double s = CLBPSunHelpers.Sin(m * 3.0) * 0.000289 + CLBPSunHelpers.Sin(m * 2.0) * (0.019993 - 0.000101 * t) + CLBPSunHelpers.Sin(m) * (1.914602 - 0.004817 * t - 0.000014 * t2);
      double c = CLBPSunHelpers.Unwind(l + s);

      // True longitude.

      l = c - 0.00569;
      double sc = CLBPSunHelpers.Sin(l);
      double cc = CLBPSunHelpers.Cos(l);

      // Apparent right ascension.

      double ra = CLBPSunHelpers.Unwind(CLBPSunHelpers.ArcTan2(sc * CLBPSunHelpers.CosObliquity, cc));

      double de = CLBPSunHelpers.ArcSin(sc * CLBPSunHelpers.SinObliquity);      // Apparent declination.

      double td = CLBPSunHelpers.Tan(de);

      // Greenwich Mean Sidereal time.

      l = 280.46061837 + 360.98564736629 * d + 0.000387933 * t2 - t3 / 38710000.0;

      l = CLBPSunHelpers.Unwind(l);

      double gmst = l + m_lon - ra;

      double sf = CLBPSunHelpers.Sin(m_lat);
      double cf = CLBPSunHelpers.Cos(m_lat);

      double gmt = CLBPSunHelpers.Sin(gmst);
      double cgmt = CLBPSunHelpers.Cos(gmst);

      // Adding 180 turns the south-based azimuth of this formula into one measured from north.
      m_azm = CLBPSunHelpers.Unwind(180.0 + CLBPSunHelpers.ArcTan2(gmt, cgmt * sf - td * cf));
      m_alt = CLBPSunHelpers.ArcSin(sf * CLBPSunHelpers.Sin(de) + cf * CLBPSunHelpers.Cos(de) * cgmt);

      // Cleared only after both results are stored, so a read always sees a matching pair.
      m_modified = false;
    }

    /// <summary>
    /// Add an EventHandler to listen to this object.
    /// </summary>
    public event EventHandler Changed
    {
      add
      {
        EventHandler handler = m_listeners;
        EventHandler prev_handler;
        // Lock-free add: retries until no other thread replaced the delegate between the read and
        // the exchange.
        do
        {
          prev_handler = handler;
          var newListeners = (EventHandler)Delegate.Combine(handler, value);
          handler = System.Threading.Interlocked.CompareExchange(ref m_listeners, newListeners, handler);
        } while (handler != prev_handler);
      }
      remove
      {
        EventHandler handler = m_listeners;
        EventHandler prev_handler;
        do
        {
          prev_handler = handler;
          var newListeners = (EventHandler)Delegate.Remove(handler, value);
          handler = System.Threading.Interlocked.CompareExchange(ref m_listeners, newListeners, handler);
        } while (handler != prev_handler);
      }
    }

    /// <summary>
    /// Called only if something has changed!
    /// </summary>
    protected virtual void FireChangedEvent()
    {
      // Only setters call this, and only when a value really changed.
      if (m_listeners != null)
        m_listeners(this, System.EventArgs.Empty);
    }
  }
  #endregion
  #endregion

  public class CRhRdkSunEngine : CLBPSun
  {
    private int m_iDaylightMins;
    private bool m_bDaylightOn;

    public CRhRdkSunEngine()
    {
      // Off by default, but 60 minutes is kept so switching on later restores a one-hour offset.
      SetDaylightSaving(false, 60);
    }

    public void DaylightSaving(out bool bOn, out int iMins)
    {
      bOn = m_bDaylightOn;
      iMins = m_iDaylightMins;
    }

    public void SetDaylightSaving(bool bOn, int iMins)
    {
      m_iDaylightMins = iMins;
      m_bDaylightOn = bOn;
      // When off, the base class gets 0 minutes while the stored minutes are kept. Values outside
      // 0..120 are stored here but rejected by SetDaylightSavingMinutes.
      SetDaylightSavingMinutes(bOn ? iMins : 0);
    }
  }
}
