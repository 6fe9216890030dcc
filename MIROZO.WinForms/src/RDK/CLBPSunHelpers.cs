using System;

namespace MIROZO.WinForms.RDK
{
  /// <summary>
  /// Degree-based trigonometry and calendar helpers of the sun calculator.
  /// </summary>
  public static class CLBPSunHelpers
  {
    private const double DegToRad = Math.PI / 180.0;

    // Mean obliquity of the ecliptic at J2000, 23.4393 degrees.
    public static readonly double SinObliquity = Math.Sin(23.4393 * DegToRad);
    public static readonly double CosObliquity = Math.Cos(23.4393 * DegToRad);

    public static double Sin(double degrees) { return Math.Sin(degrees * DegToRad); }
    public static double Cos(double degrees) { return Math.Cos(degrees * DegToRad); }
    public static double Tan(double degrees) { return Math.Tan(degrees * DegToRad); }
    public static double ArcSin(double d) { return Math.Asin(Math.Max(-1.0, Math.Min(1.0, d))) / DegToRad; }
    public static double ArcTan2(double y, double x) { return Math.Atan2(y, x) / DegToRad; }

    /// <summary>
    /// Brings an angle in degrees into [0, 360).
    /// </summary>
    public static double Unwind(double degrees)
    {
      double d = degrees - 360.0 * Math.Floor(degrees / 360.0);
      return d >= 360.0 ? 0.0 : d;
    }

    /// <summary>
    /// Largest whole number not above d.
    /// </summary>
    public static double Int(double d)
    {
      return Math.Floor(d);
    }

    public static double Frac(double d)
    {
      return d - Math.Floor(d);
    }

    /// <summary>
    /// Gregorian rule: every fourth year, except centuries not divisible by 400.
    /// </summary>
    public static bool IsLeapYear(int year)
    {
      return (year % 4 == 0) && ((year % 100 != 0) || (year % 400 == 0));
    }
  }
}
