/*
 * Holds a fixed table of named cities, each with a longitude, a latitude and a time zone value,
 * and finds the entry whose coordinates lie closest to a given point. A static constructor builds
 * the whole table once, fetching each display name through MIROZO.Localize.MIROZOLocalizeString,
 * and publishes it through the read-only Cities property. FindNearest walks that shared array from
 * start to end and returns the entry with the smallest squared coordinate difference. Instances
 * expose their values only through getters, and ToString yields the name so a city can be shown
 * directly as text. The constructor takes longitude before latitude, while FindNearest takes
 * latitude before longitude, so callers must watch the argument order.
 */
using System;
using System.Collections.Generic;

namespace MIROZO.WinForms.RDK
{
  /// <summary>
  /// Represents a city object for use with location control.
  /// </summary>
  public class CRhRdkCity
  {
    /// <summary>
    /// Display name, set once by the constructor from the localized string passed in, so it holds
    /// whatever text the localizer returned when the table was built. The field is protected, so a
    /// derived class can still change it after construction.
    /// </summary>
    protected string m_sName;
    /// <summary>
    /// Longitude in degrees as given to the constructor. In the table, west is negative and east is
    /// positive, for example -122.4183 for San Francisco and 139.8092 for Tokyo. This is the
    /// constructor's first argument, not the second.
    /// </summary>
    protected double m_dLongitude;
    /// <summary>
    /// Latitude in degrees as given to the constructor. In the table, south is negative and north
    /// is positive, for example -33.8898 for Sydney and 59.9519 for Saint Petersburg. It is the
    /// constructor's second argument even though it comes first in FindNearest's parameter list.
    /// </summary>
    protected double m_dLatitude;
    /// <summary>
    /// Time zone value stored exactly as passed. The table includes fractional values such as 4.5,
    /// 5.75, -3.75 and -3.83, and values from -10.0 to 13.0, so code reading it must treat it as a
    /// double and not assume whole hours.
    /// </summary>
    protected double m_dTimeZone;

    /// <summary>
    /// Read-only views of the protected fields. None of them computes anything, so each returns
    /// exactly what the constructor stored unless a derived class changed the field.
    /// </summary>
    public double Latitude { get { return m_dLatitude; } }
    public double Longitude { get { return m_dLongitude; } }
    public double TimeZone { get { return m_dTimeZone; } }
    /// <summary>
    /// Returns the localized name captured at construction. It is not looked up again on each call,
    /// so a later change in the localizer's language is not reflected here.
    /// </summary>
    public string Name { get { return m_sName; } }

    /// <summary>
    /// Lets a city be used wherever text is expected, such as string concatenation or a list
    /// control that shows items by calling ToString, and the city's name appears. If the localizer
    /// returned null for a name, this returns null as well.
    /// </summary>
    public override string ToString()
    {
      return Name;
    }

    /// <summary>
    /// Returns the table city whose latitude and longitude differ least from the given point,
    /// measured as the sum of the squared differences in degrees. Taking a square root is not
    /// needed, because the squared value orders the candidates the same way. The result is a shared
    /// entry from Cities, not a copy.
    /// </summary>
    public static CRhRdkCity FindNearest(double dLatitude, double dLongitude)
    {
      // Stays null unless some city's distance beats the starting minimum. It is therefore
      // returned as null when the table is empty or when either input is NaN, because every
      // comparison with a NaN distance is false.
      CRhRdkCity pRet = null;

      double dLng;
      double dLat;
      double dDist;
      // Starting minimum, far larger than any squared difference between real coordinates. The
      // most extreme case, about 360 degrees of longitude and 180 of latitude, gives only 162000,
      // so the first city with a finite distance always replaces it.
      double dMin = 1.0e20;

      // Plain linear scan over the whole shared array on every call; there is no index or cache.
      // Each call costs one pass over every table entry.
      for (int i = 0; i < CRhRdkCity.Cities.Length; i++)
      {
        // Differences are signed. Their sign does not matter, because both are squared on the next
        // steps.
        dLat = CRhRdkCity.Cities[i].Latitude - dLatitude;
        dLng = CRhRdkCity.Cities[i].Longitude - dLongitude;
        // Squared distance in plain degree space, with longitude and latitude weighted equally.
        // Worked example: for the point latitude 48.9, longitude 2.4, Paris gives dLat -0.0184 and
        // dLng 0.0328, so dDist is 0.00033856 + 0.00107584 = 0.0014144. Brussels gives 1.9371 and
        // 1.9676, so dDist is about 7.62, and Paris is chosen.
        dDist = (dLng * dLng) + (dLat * dLat);
        // Strict comparison: when two cities are exactly the same distance away, the one earlier
        // in the array is kept, because a later equal distance does not replace it.
        if (dMin > dDist)
        {
          // Both the running minimum and the chosen city change together, so pRet always points at
          // the entry that produced dMin.
          dMin = dDist;
          pRet = CRhRdkCity.Cities[i];
        }
      }
      // Returns the closest entry found; with the table built below, any finite input yields a
      // non-null city.
      return pRet;
    }

    /// <summary>
    /// Initializes a new instance of this class.
    /// </summary>
    /// <param name="dLongitude">Longitude of a city</param>
    /// <param name="dLatitude">Latitude of a city</param>
    /// <param name="dTimeZone">TimeZone of a city</param>
    /// <param name="sName">Name of a city</param>
    public CRhRdkCity(double dLongitude, double dLatitude, double dTimeZone, string sName)
    {
      // Stores the four values as given, with no range checks. Out-of-range coordinates or a null
      // name are kept as is and will show up in FindNearest results and in ToString.
      m_sName = sName;
      // The first parameter is longitude; every table entry below relies on this order, listing
      // longitude then latitude.
      m_dLongitude = dLongitude;
      m_dLatitude = dLatitude;
      m_dTimeZone = dTimeZone;
    }

    /// <summary>
    /// List of available cities.
    /// </summary>
    protected static CRhRdkCity[] m_Cities;
    /// <summary>
    /// Exposes the array object itself rather than a copy. FindNearest reads the same array through
    /// this property, so it sees every entry the static constructor placed there.
    /// </summary>
    public static CRhRdkCity[] Cities { get { return m_Cities; } }
    /// <summary>
    /// Runs once, before the first use of the type, such as the first read of Cities, the first
    /// call to FindNearest or the first new instance. If any localizer call inside throws, the
    /// runtime reports a TypeInitializationException and the type cannot be used afterwards.
    /// </summary>
    static CRhRdkCity()
    {
      // Each entry lists longitude, latitude, time zone value and the name, in the constructor's
      // parameter order. Each name is passed through MIROZO.Localize.MIROZOLocalizeString together
      // with an integer that rises by one per entry in table order, so the localizer is called
      // once per city during type initialization. Entries are grouped roughly by country, with
      // several cities for some countries, such as the Australian, Chinese, Russian and US ones.
      // FindNearest's tie rule depends on this order, so reordering entries can change which of
      // two equally distant cities is returned.
      CRhRdkCity[] pCities = new CRhRdkCity[]{
        new CRhRdkCity( 69.1368,  34.5309,  4.5, MIROZO.Localize.MIROZOLocalizeString("Kabul, Afghanistan",1)),
        new CRhRdkCity( 19.8318,  41.3317,  1.0, MIROZO.Localize.MIROZOLocalizeString("Tirane, Albania",2)),
        new CRhRdkCity(   3.0319,  36.7658,  1.0, MIROZO.Localize.MIROZOLocalizeString("Alger, Algeria",3)),
        new CRhRdkCity(  13.2026,  -8.8759,  1.0, MIROZO.Localize.MIROZOLocalizeString("Luanda, Angola",4)),
        new CRhRdkCity( -58.4096, -34.6654, -3.0, MIROZO.Localize.MIROZOLocalizeString("Buenos Aires, Argentina",5)),
        new CRhRdkCity(  44.5327,  40.2080,  3.0, MIROZO.Localize.MIROZOLocalizeString("Yerevan, Armenia",6)),
        new CRhRdkCity( 138.6130, -34.9185,  9.5, MIROZO.Localize.MIROZOLocalizeString("Adelaide, Australia",7)),
        new CRhRdkCity( 149.0416, -35.3499, 10.0, MIROZO.Localize.MIROZOLocalizeString("Canberra, Australia",8)),
        new CRhRdkCity( 145.0751, -37.8530, 10.0, MIROZO.Localize.MIROZOLocalizeString("Melbourne, Australia",9)),
        new CRhRdkCity( 115.7980, -32.0119,  8.0, MIROZO.Localize.MIROZOLocalizeString("Perth, Australia",10)),
        new CRhRdkCity( 151.0282, -33.8898, 10.0, MIROZO.Localize.MIROZOLocalizeString("Sydney, Australia",11)),
        new CRhRdkCity(  16.3210,  48.2021,  1.0, MIROZO.Localize.MIROZOLocalizeString("Vienna (Wien), Austria",12)),
        new CRhRdkCity(  49.8162,  40.3243,  4.0, MIROZO.Localize.MIROZOLocalizeString("Baku, Azerbaijan",13)),
        new CRhRdkCity(  90.4071,  23.7099,  6.0, MIROZO.Localize.MIROZOLocalizeString("Dhaka, Bangladesh",14)),
        new CRhRdkCity(   4.3676,  50.8371,  1.0, MIROZO.Localize.MIROZOLocalizeString("Brussels (Bruxelles), Belgium",15)),
        new CRhRdkCity( -88.4800,  17.1300, -6.0, MIROZO.Localize.MIROZOLocalizeString("Belmopan, Belize",16)),
        new CRhRdkCity(   2.6325,   6.4784,  1.0, MIROZO.Localize.MIROZOLocalizeString("Porto Novo, Benin",17)),
        new CRhRdkCity(  89.6673,  27.4426,  6.0, MIROZO.Localize.MIROZOLocalizeString("Thimphu, Bhutan",18)),
        new CRhRdkCity( -68.1463, -16.4990, -4.0, MIROZO.Localize.MIROZOLocalizeString("La Paz, Bolivia",19)),
        new CRhRdkCity(  25.7948, -24.6614,  2.0, MIROZO.Localize.MIROZOLocalizeString("Gaborone, Botswana",20)),
        new CRhRdkCity( -47.8978, -15.7921, -3.0, MIROZO.Localize.MIROZOLocalizeString("Brasilia, Brazil",21)),
        new CRhRdkCity( -43.4552, -22.7216, -3.0, MIROZO.Localize.MIROZOLocalizeString("Rio de Janeiro, Brazil",22)),
        new CRhRdkCity(  23.3319,  42.7073,  2.0, MIROZO.Localize.MIROZOLocalizeString("Sofiya, Bulgaria",23)),
        new CRhRdkCity(  -2.0430,  12.4874,  0.0, MIROZO.Localize.MIROZOLocalizeString("Ouagadougou, Burkina Faso",24)),
        new CRhRdkCity(  96.1249,  16.8722,  6.5, MIROZO.Localize.MIROZOLocalizeString("Rangoon, Burma (Myanmar)",25)),
        new CRhRdkCity(  27.5756,  53.8999,  3.0, MIROZO.Localize.MIROZOLocalizeString("Minsk, Belarus (Byelarus)",26)),
        new CRhRdkCity( 104.9132,  11.5647,  7.0, MIROZO.Localize.MIROZOLocalizeString("Phnom Penh, Cambodia",27)),
        new CRhRdkCity(  11.5136,   3.8651,  1.0, MIROZO.Localize.MIROZOLocalizeString("Yaounde, Cameroon",28)),
        new CRhRdkCity(-113.2800,  53.3300, -7.0, MIROZO.Localize.MIROZOLocalizeString("Edmonton, Canada",29)),
        new CRhRdkCity( -75.6508,  45.3742, -5.0, MIROZO.Localize.MIROZOLocalizeString("Ottawa, Canada",30)),
        new CRhRdkCity( -79.4126,  43.7208, -5.0, MIROZO.Localize.MIROZOLocalizeString("Toronto, Canada",31)),
        new CRhRdkCity(-123.0700,  49.1600, -8.0, MIROZO.Localize.MIROZOLocalizeString("Vancouver, Canada",32)),
        new CRhRdkCity( -97.1244,  49.9212, -6.0, MIROZO.Localize.MIROZOLocalizeString("Winnipeg, Canada",33)),
        new CRhRdkCity(  18.5623,   4.3659,  1.0, MIROZO.Localize.MIROZOLocalizeString("Bangui, Central African Republic",34)),
        new CRhRdkCity(  15.0506,  12.1041,  1.0, MIROZO.Localize.MIROZOLocalizeString("N'Djamena, Chad",35)),
        new CRhRdkCity( -70.6475, -33.4750, -4.0, MIROZO.Localize.MIROZOLocalizeString("Santiago, Chile",36)),
        new CRhRdkCity( 116.3880,  39.9062,  8.0, MIROZO.Localize.MIROZOLocalizeString("Beijing, China",37)),
        new CRhRdkCity( 125.3127,  43.8813,  8.0, MIROZO.Localize.MIROZOLocalizeString("Changchung, China",38)),
        new CRhRdkCity( 113.2936,  23.0962,  8.0, MIROZO.Localize.MIROZOLocalizeString("Guangzhou, China",39)),
        new CRhRdkCity( 121.4727,  31.2479,  8.0, MIROZO.Localize.MIROZOLocalizeString("Shanghai, China",40)),
        new CRhRdkCity( 114.2792,  30.5725,  8.0, MIROZO.Localize.MIROZOLocalizeString("Wuhan, China",41)),
        new CRhRdkCity( -74.0805,   4.6302, -5.0, MIROZO.Localize.MIROZOLocalizeString("Bogota, Colombia",42)),
        new CRhRdkCity(  15.2852,  -4.2852,  1.0, MIROZO.Localize.MIROZOLocalizeString("Brazzaville, Congo",43)),
        new CRhRdkCity( -84.0786,   9.9305, -6.0, MIROZO.Localize.MIROZOLocalizeString("San Jose, Costa Rica",44)),
        new CRhRdkCity( -82.3886,  23.1168, -5.0, MIROZO.Localize.MIROZOLocalizeString("Havana (La Habana), Cuba",45)),
        new CRhRdkCity(  14.4565,  50.1059,  1.0, MIROZO.Localize.MIROZOLocalizeString("Prague (Praha), Czech Republic",46)),
        new CRhRdkCity(  12.5234,  55.7040,  1.0, MIROZO.Localize.MIROZOLocalizeString("Kobenhavn, Denmark",47)),
        new CRhRdkCity( -69.8952,  18.5039, -5.0, MIROZO.Localize.MIROZOLocalizeString("Santo Domingo, Dominican Republic",48)),
        new CRhRdkCity( -78.5243,  -0.2295, -5.0, MIROZO.Localize.MIROZOLocalizeString("Quito, Ecuador",49)),
        new CRhRdkCity(  31.2508,  30.0779,  2.0, MIROZO.Localize.MIROZOLocalizeString("Cairo (El Qahira), Egypt",50)),
        new CRhRdkCity( -89.2002,  13.7014, -6.0, MIROZO.Localize.MIROZOLocalizeString("San Salvador, El Salvador",51)),
        new CRhRdkCity(   8.7736,   3.7374,  1.0, MIROZO.Localize.MIROZOLocalizeString("Malabo, Equatorial Guinea",52)),
        new CRhRdkCity(  24.7603,  59.4403,  2.0, MIROZO.Localize.MIROZOLocalizeString("Tallinn, Estonia",53)),
        new CRhRdkCity(  38.4281,   9.0365,  3.0, MIROZO.Localize.MIROZOLocalizeString("Addis Ababa, Ethiopia",54)),
        new CRhRdkCity(  24.9767,  60.1964,  2.0, MIROZO.Localize.MIROZOLocalizeString("Helsinki, Finland",55)),
        new CRhRdkCity(   2.4328,  48.8816,  1.0, MIROZO.Localize.MIROZOLocalizeString("Paris, France",56)),
        new CRhRdkCity( -52.3303,   4.9346, -3.0, MIROZO.Localize.MIROZOLocalizeString("Cayenne, French Guiana",57)),
        new CRhRdkCity(   9.4536,   0.3908,  1.0, MIROZO.Localize.MIROZOLocalizeString("Libreville, Gabon",58)),
        new CRhRdkCity(  44.7831,  41.7218,  4.0, MIROZO.Localize.MIROZOLocalizeString("Tbilisi, Georgia",59)),
        new CRhRdkCity(  13.3276,  52.5163,  1.0, MIROZO.Localize.MIROZOLocalizeString("Berlin, Germany",60)),
        new CRhRdkCity(  11.5430,  48.1410,  1.0, MIROZO.Localize.MIROZOLocalizeString("Munich (Munchen), Germany",61)),
        new CRhRdkCity(  -0.2009,   5.5586,  0.0, MIROZO.Localize.MIROZOLocalizeString("Accra, Ghana",62)),
        new CRhRdkCity(  23.6529,  37.9440,  2.0, MIROZO.Localize.MIROZOLocalizeString("Athens (Athinai), Greece",63)),
        new CRhRdkCity( -90.5249,  14.6180, -6.0, MIROZO.Localize.MIROZOLocalizeString("Guatemala, Guatemala",64)),
        new CRhRdkCity( -13.6716,   9.5504,  0.0, MIROZO.Localize.MIROZOLocalizeString("Conakry, Guinea",65)),
        new CRhRdkCity( -15.5982,  11.8640, -1.0, MIROZO.Localize.MIROZOLocalizeString("Bissau, Guinea-Bissau",66)),
        new CRhRdkCity( -58.1548,   6.8046, -3.75,MIROZO.Localize.MIROZOLocalizeString("Georgetown, Guyana",67)),
        new CRhRdkCity( -72.3431,  18.5266, -5.0, MIROZO.Localize.MIROZOLocalizeString("Port-au-Prince, Haiti",68)),
        new CRhRdkCity( -87.2031,  14.0991, -6.0, MIROZO.Localize.MIROZOLocalizeString("Tegucigalpa, Honduras",69)),
        new CRhRdkCity( 114.1871,  22.3243,  8.0, MIROZO.Localize.MIROZOLocalizeString("Kowloon, Hong Kong",70)),
        new CRhRdkCity(  19.0943,  47.5146,  1.0, MIROZO.Localize.MIROZOLocalizeString("Budapest, Hungary",71)),
        new CRhRdkCity( -21.8952,  64.1353,  0.0, MIROZO.Localize.MIROZOLocalizeString("Reykjavik, Iceland",72)),
        new CRhRdkCity(  72.8264,  19.0774,  5.5, MIROZO.Localize.MIROZOLocalizeString("Mumbai (Bombay), India",73)),
        new CRhRdkCity(  88.3342,  22.5435,  5.5, MIROZO.Localize.MIROZOLocalizeString("Calcutta, India",74)),
        new CRhRdkCity(  77.2244,  28.5265,  5.5, MIROZO.Localize.MIROZOLocalizeString("Delhi, India",75)),
        new CRhRdkCity(  80.2478,  13.0615,  5.5, MIROZO.Localize.MIROZOLocalizeString("Madras, India",76)),
        new CRhRdkCity( 106.8291,  -6.1829,  7.0, MIROZO.Localize.MIROZOLocalizeString("Jakarta, Indonesia",77)),
        new CRhRdkCity(  51.4477,  35.7745,  3.5, MIROZO.Localize.MIROZOLocalizeString("Tehran, Iran",78)),
        new CRhRdkCity(  44.3978,  33.3340,  3.0, MIROZO.Localize.MIROZOLocalizeString("Baghdad, Iraq",79)),
        new CRhRdkCity(  -6.2573,  53.3416,  0.0, MIROZO.Localize.MIROZOLocalizeString("Dublin, Ireland",80)),
        new CRhRdkCity(  35.2252,  31.7738,  2.0, MIROZO.Localize.MIROZOLocalizeString("Jerusalem, Israe",81)),
        new CRhRdkCity(  34.7697,  32.0452,  2.0, MIROZO.Localize.MIROZOLocalizeString("Tel Aviv-Yafo, Israel",82)),
        new CRhRdkCity(  11.2078,  43.7816,  1.0, MIROZO.Localize.MIROZOLocalizeString("Florence (Firenze), Italy",83)),
        new CRhRdkCity(  12.4906,  41.8955,  1.0, MIROZO.Localize.MIROZOLocalizeString("Rome (Roma), Italy",84)),
        new CRhRdkCity(  12.3707,  45.4248,  1.0, MIROZO.Localize.MIROZOLocalizeString("Venice (Venezia), Italy",85)),
        new CRhRdkCity(  -4.0219,   5.3249,  0.0, MIROZO.Localize.MIROZOLocalizeString("Abidjan, Ivory Coast",86)),
        new CRhRdkCity( -76.7973,  18.0157, -5.0, MIROZO.Localize.MIROZOLocalizeString("Kingston, Jamaica",87)),
        new CRhRdkCity( 135.1818,  34.6638,  9.0, MIROZO.Localize.MIROZOLocalizeString("Kobe, Japan",88)),
        new CRhRdkCity( 135.5191,  34.6355,  9.0, MIROZO.Localize.MIROZOLocalizeString("Osaka, Japan",89)),
        new CRhRdkCity( 139.8092,  35.6831,  9.0, MIROZO.Localize.MIROZOLocalizeString("Tokyo, Japan",90)),
        new CRhRdkCity(  35.9329,  31.9494,  2.0, MIROZO.Localize.MIROZOLocalizeString("Amman, Jordan",91)),
        new CRhRdkCity(  76.9126,  43.2551,  6.0, MIROZO.Localize.MIROZOLocalizeString("Alma Ata, Kazakhstan",92)),
        new CRhRdkCity(  36.4900,  -1.1700,  3.0, MIROZO.Localize.MIROZOLocalizeString("Nairobi, Kenya",93)),
        new CRhRdkCity( 125.7575,  39.0285,  9.0, MIROZO.Localize.MIROZOLocalizeString("Pyongyang, Democratic People's Republic of Korea",94)),
        new CRhRdkCity( 129.0547,  35.1579,  9.0, MIROZO.Localize.MIROZOLocalizeString("Pusan, Republic of Korea",95)),
        new CRhRdkCity( 126.9352,  37.5424,  9.0, MIROZO.Localize.MIROZOLocalizeString("Seoul, Republic of Korea",96)),
        new CRhRdkCity(  47.9994,  29.3507,  3.0, MIROZO.Localize.MIROZOLocalizeString("Al Kuwayt, Kuwait",97)),
        new CRhRdkCity(  74.46,    42.53,    6.0, MIROZO.Localize.MIROZOLocalizeString("Frunze, Kyrgyzstan",98)),
        new CRhRdkCity( 102.6058,  17.9583,  7.0, MIROZO.Localize.MIROZOLocalizeString("Vientiane, Laos",99)),
        new CRhRdkCity(  24.0661,  56.8892,  3.0, MIROZO.Localize.MIROZOLocalizeString("Riga, Latvia",100)),
        new CRhRdkCity(  35.5588,  33.8769,  2.0, MIROZO.Localize.MIROZOLocalizeString("Beirut (Bayrut), Lebanon",101)),
        new CRhRdkCity( -10.7637,   6.4806,  0.0, MIROZO.Localize.MIROZOLocalizeString("Monrovia, Liberia",102)),
        new CRhRdkCity(  13.1800,  32.8711,  1.0, MIROZO.Localize.MIROZOLocalizeString("Tripoli (Tarabulus), Libya",103)),
        new CRhRdkCity(  25.2760,  54.6886,  3.0, MIROZO.Localize.MIROZOLocalizeString("Vilnius, Lithuania",104)),
        new CRhRdkCity(  47.3100, -18.5500,  3.0, MIROZO.Localize.MIROZOLocalizeString("Antananarivo, Madagascar",105)),
        new CRhRdkCity(  33.6037, -13.9232,  2.0, MIROZO.Localize.MIROZOLocalizeString("Lilongwe, Malawi",106)),
        new CRhRdkCity( 101.7077,   3.1502,  8.0, MIROZO.Localize.MIROZOLocalizeString("Kuala Lumpur, Malaysia",107)),
        new CRhRdkCity(  -7.9865,  12.6530,  0.0, MIROZO.Localize.MIROZOLocalizeString("Bamako, Mali",108)),
        new CRhRdkCity( -15.9442,  18.0771,  0.0, MIROZO.Localize.MIROZOLocalizeString("Nouakchott, Mauritania",109)),
        new CRhRdkCity( -99.1276,  19.4271, -6.0, MIROZO.Localize.MIROZOLocalizeString("Mexico City, Mexico",110)),
        new CRhRdkCity(  28.5000,  47.0000,  3.0, MIROZO.Localize.MIROZOLocalizeString("Kishinev, Moldova",111)),
        new CRhRdkCity( 106.9124,  47.9286,  8.0, MIROZO.Localize.MIROZOLocalizeString("Ulaanbaatar, Mongolia",112)),
        new CRhRdkCity(  -6.8327,  34.0151,  0.0, MIROZO.Localize.MIROZOLocalizeString("Rabat, Morocco",113)),
        new CRhRdkCity(  32.5737, -25.9622,  2.0, MIROZO.Localize.MIROZOLocalizeString("Maputo, Mozambique",114)),
        new CRhRdkCity(  16.7901, -22.1801,  2.0, MIROZO.Localize.MIROZOLocalizeString("Windhoek, Namibia",115)),
        new CRhRdkCity(  85.3130,  27.7120,  5.75,MIROZO.Localize.MIROZOLocalizeString("Kathmandu, Nepal",116)),
        new CRhRdkCity(   4.8948,  52.3730,  1.0, MIROZO.Localize.MIROZOLocalizeString("Amsterdam, Netherlands",117)),
        new CRhRdkCity(   4.2815,  52.0761,  1.0, MIROZO.Localize.MIROZOLocalizeString("The Hague ('s-Gravenhage), Netherlands",118)),
        new CRhRdkCity( 172.6837, -43.5489, 12.0, MIROZO.Localize.MIROZOLocalizeString("Christchurch, New Zealand",119)),
        new CRhRdkCity( 174.7372, -41.3030, 12.0, MIROZO.Localize.MIROZOLocalizeString("Wellington, New Zealand",120)),
        new CRhRdkCity( 174.7500, -36.8000, 12.0, MIROZO.Localize.MIROZOLocalizeString("Auckland, New Zealand",121)),
        new CRhRdkCity( -86.2730,  12.1515, -6.0, MIROZO.Localize.MIROZOLocalizeString("Managua, Nicaragua",122)),
        new CRhRdkCity(   2.0835,  13.6045,  1.0, MIROZO.Localize.MIROZOLocalizeString("Niamey, Niger",123)),
        new CRhRdkCity(   3.4235,   6.4392,  1.0, MIROZO.Localize.MIROZOLocalizeString("Lagos, Nigeria",124)),
        new CRhRdkCity(  10.7123,  59.9379,  1.0, MIROZO.Localize.MIROZOLocalizeString("Oslo, Norway",125)),
        new CRhRdkCity(  58.5881,  23.6065,  4.0, MIROZO.Localize.MIROZOLocalizeString("Masqat, Oman",126)),
        new CRhRdkCity(  73.0606,  33.7182,  5.0, MIROZO.Localize.MIROZOLocalizeString("Islamabad, Pakistan",127)),
        new CRhRdkCity(  67.0281,  24.8934,  5.0, MIROZO.Localize.MIROZOLocalizeString("Karachi, Pakistan",128)),
        new CRhRdkCity( -79.5172,   9.0029, -5.0, MIROZO.Localize.MIROZOLocalizeString("Panama, Panama",129)),
        new CRhRdkCity( 147.5326,  -9.6739, 10.0, MIROZO.Localize.MIROZOLocalizeString("Port Moresby, Papua New Guinea",130)),
        new CRhRdkCity( -57.6220, -25.3051, -4.0, MIROZO.Localize.MIROZOLocalizeString("Asuncion, Paraguay",131)),
        new CRhRdkCity( -77.0454, -12.0824, -5.0, MIROZO.Localize.MIROZOLocalizeString("Lima, Peru",132)),
        new CRhRdkCity( 121.0059,  14.6096,  8.0, MIROZO.Localize.MIROZOLocalizeString("Manila, Philippines",133)),
        new CRhRdkCity(  21.0119,  52.2450,  1.0, MIROZO.Localize.MIROZOLocalizeString("Warsaw (Warszawa), Poland",134)),
        new CRhRdkCity(  -9.1228,  38.7559,  0.0, MIROZO.Localize.MIROZOLocalizeString("Lisbon (Lisboa), Portugal",135)),
        new CRhRdkCity( -66.0818,  18.4006, -4.0, MIROZO.Localize.MIROZOLocalizeString("San Juan, Puerto Rico",136)),
        new CRhRdkCity(  51.4972,  25.2036,  3.0, MIROZO.Localize.MIROZOLocalizeString("Doha (Ad Dawhah), Qatar",137)),
        new CRhRdkCity(  26.1230,  44.4305,  2.0, MIROZO.Localize.MIROZOLocalizeString("Bucharest (Bucuresti), Romania",138)),
        new CRhRdkCity(  40.6462,  64.5207,  4.0, MIROZO.Localize.MIROZOLocalizeString("Arkhangelsk, Russia",139)),
        new CRhRdkCity( 104.2478,  52.3174,  8.0, MIROZO.Localize.MIROZOLocalizeString("Irkutsk, Russia",140)),
        new CRhRdkCity(  49.1455,  55.7330,  4.0, MIROZO.Localize.MIROZOLocalizeString("Kazan, Russia",141)),
        new CRhRdkCity( 135.1266,  48.4322, 10.0, MIROZO.Localize.MIROZOLocalizeString("Khabarovsk, Russia",142)),
        new CRhRdkCity( 150.7800,  59.5710, 11.0, MIROZO.Localize.MIROZOLocalizeString("Magadan, Russia",143)),
        new CRhRdkCity(  37.9383,  55.7642,  3.0, MIROZO.Localize.MIROZOLocalizeString("Moscow (Moskva), Russia",144)),
        new CRhRdkCity(  33.0860,  68.9636,  3.0, MIROZO.Localize.MIROZOLocalizeString("Murmansk, Russia",145)),
        new CRhRdkCity(  43.9407,  56.2897,  4.0, MIROZO.Localize.MIROZOLocalizeString("Nizhniy Novgorod, Russia",146)),
        new CRhRdkCity(  82.9429,  55.0321,  7.0, MIROZO.Localize.MIROZOLocalizeString("Novosibirsk, Russia",147)),
        new CRhRdkCity(  73.2503,  55.0633,  6.0, MIROZO.Localize.MIROZOLocalizeString("Omsk, Russia",148)),
        new CRhRdkCity(  56.2325,  58.0002,  5.0, MIROZO.Localize.MIROZOLocalizeString("Perm, Russia",149)),
        new CRhRdkCity(  39.6880,  47.2321,  4.0, MIROZO.Localize.MIROZOLocalizeString("Rostov, Russia",150)),
        new CRhRdkCity(  30.4533,  59.9519,  3.0, MIROZO.Localize.MIROZOLocalizeString("Saint Petersburg, Russia",151)),
        new CRhRdkCity( 131.8864,  43.1255, 10.0, MIROZO.Localize.MIROZOLocalizeString("Vladivostok, Russia",152)),
        new CRhRdkCity(  46.4621,  24.3940,  3.0, MIROZO.Localize.MIROZOLocalizeString("Ar Riyad, Saudi Arabia",153)),
        new CRhRdkCity(  39.8148,  21.4274,  3.0, MIROZO.Localize.MIROZOLocalizeString("Mecca (Makkah), Saudi Arabia",154)),
        new CRhRdkCity( -17.4519,  14.6867,  0.0, MIROZO.Localize.MIROZOLocalizeString("Dakar, Senegal",155)),
        new CRhRdkCity( -13.2391,   8.4861,  0.0, MIROZO.Localize.MIROZOLocalizeString("Freetown, Sierra Leone",156)),
        new CRhRdkCity( 103.8249,   1.2988,  8.0, MIROZO.Localize.MIROZOLocalizeString("Singapore, Singapore",157)),
        new CRhRdkCity(  45.3441,   2.0412,  3.0, MIROZO.Localize.MIROZOLocalizeString("Muqdisho, Somalia",158)),
        new CRhRdkCity(  28.0043, -26.1790,  2.0, MIROZO.Localize.MIROZOLocalizeString("Johannesburg, South Africa",159)),
        new CRhRdkCity(  28.2184, -25.7314,  2.0, MIROZO.Localize.MIROZOLocalizeString("Pretoria, South Africa",160)),
        new CRhRdkCity(  -3.6910,  40.4422,  1.0, MIROZO.Localize.MIROZOLocalizeString("Madrid, Spain",161)),
        new CRhRdkCity(  79.8484,   6.9275,  5.5, MIROZO.Localize.MIROZOLocalizeString("Colombo, Sri Lanka",162)),
        new CRhRdkCity(  32.3199,  15.3378,  2.0, MIROZO.Localize.MIROZOLocalizeString("Khartoum (El Khartum), Sudan",163)),
        new CRhRdkCity( -55.1703,   5.8260, -3.83,MIROZO.Localize.MIROZOLocalizeString("Paramaribo, Suriname",164)),
        new CRhRdkCity(  17.8068,  59.2811,  1.0, MIROZO.Localize.MIROZOLocalizeString("Stockholm, Sweden",165)),
        new CRhRdkCity(   7.4457,  46.9482,  1.0, MIROZO.Localize.MIROZOLocalizeString("Bern, Switzerland",166)),
        new CRhRdkCity(  36.3135,  33.5193,  2.0, MIROZO.Localize.MIROZOLocalizeString("Damascus (Dimashq), Syria",167)),
        new CRhRdkCity( 121.5067,  25.0351,  8.0, MIROZO.Localize.MIROZOLocalizeString("Taipei (Taibei), Taiwan",168)),
        new CRhRdkCity(  68.5100,  38.3800,  6.0, MIROZO.Localize.MIROZOLocalizeString("Dushanbe, Tajikistan",169)),
        new CRhRdkCity(  39.2534,  -6.8174,  3.0, MIROZO.Localize.MIROZOLocalizeString("Dar es Salaam, Tanzania, United Republic",170)),
        new CRhRdkCity( 100.5527,  13.7456,  7.0, MIROZO.Localize.MIROZOLocalizeString("Bangkok, Thailand",171)),
        new CRhRdkCity( 98.40,     7.883333, 7.0, MIROZO.Localize.MIROZOLocalizeString("Phuket, Thailand",172)),
        new CRhRdkCity(   1.2278,   6.1266,  1.0, MIROZO.Localize.MIROZOLocalizeString("Lome, Togo",173)),
        new CRhRdkCity(  10.1660,  36.8188,  1.0, MIROZO.Localize.MIROZOLocalizeString("Tunis, Tunisia",174)),
        new CRhRdkCity(  32.8533,  39.9293,  3.0, MIROZO.Localize.MIROZOLocalizeString("Ankara, Turkey",175)),
        new CRhRdkCity(  29.0061,  41.0660,  3.0, MIROZO.Localize.MIROZOLocalizeString("Istanbul, Turkey",176)),
        new CRhRdkCity(  58.3901,  37.9504,  5.0, MIROZO.Localize.MIROZOLocalizeString("Ashkhabad, Turkmenistan",177)),
        new CRhRdkCity(  32.8917,   0.3268,  3.0, MIROZO.Localize.MIROZOLocalizeString("Kampala, Uganda",178)),
        new CRhRdkCity(  30.5021,  50.4482,  3.0, MIROZO.Localize.MIROZOLocalizeString("Kiyev, Ukraine",179)),
        new CRhRdkCity(  54.3705,  24.4764,  4.0, MIROZO.Localize.MIROZOLocalizeString("Abu Zaby, United Arab Emirates",180)),
        new CRhRdkCity(  -3.2499,  55.9242,  0.0, MIROZO.Localize.MIROZOLocalizeString("Edinburgh, United Kingdom",181)),
        new CRhRdkCity(  -0.1780,  51.4879,  0.0, MIROZO.Localize.MIROZOLocalizeString("London, United Kingdom",182)),
        new CRhRdkCity( -56.0675, -34.8941, -3.0, MIROZO.Localize.MIROZOLocalizeString("Montevideo, Uruguay",183)),
        new CRhRdkCity( -73.7567,  42.6525, -5.0, MIROZO.Localize.MIROZOLocalizeString("Albany, NY, USA",184)),
        new CRhRdkCity(-106.6500,  35.0833, -7.0, MIROZO.Localize.MIROZOLocalizeString("Albuquerque, NM, USA",185)),
        new CRhRdkCity(-149.8330,  61.1670, -9.0, MIROZO.Localize.MIROZOLocalizeString("Anchorage, AK, USA",186)),
        new CRhRdkCity( -76.4925,  38.9783, -5.0, MIROZO.Localize.MIROZOLocalizeString("Annapolis, MD, USA",187)),
        new CRhRdkCity( -84.3881,  33.7489, -5.0, MIROZO.Localize.MIROZOLocalizeString("Atlanta, GA, USA",188)),
        new CRhRdkCity( -69.7800,  44.3106, -5.0, MIROZO.Localize.MIROZOLocalizeString("Augusta, ME, USA",189)),
        new CRhRdkCity( -97.7428,  30.2669, -6.0, MIROZO.Localize.MIROZOLocalizeString("Austin, TX, USA",190)),
        new CRhRdkCity( -76.6125,  39.2903, -5.0, MIROZO.Localize.MIROZOLocalizeString("Baltimore, MD, USA",191)),
        new CRhRdkCity( -91.1544,  30.4506, -6.0, MIROZO.Localize.MIROZOLocalizeString("Baton Rouge, LA, USA",192)),
        new CRhRdkCity(-100.7783,  46.8067, -6.0, MIROZO.Localize.MIROZOLocalizeString("Bismarck, ND, USA",193)),
        new CRhRdkCity(-116.2025,  43.6136, -7.0, MIROZO.Localize.MIROZOLocalizeString("Boise, ID, USA",194)),
        new CRhRdkCity( -71.0603,  42.3583, -5.0, MIROZO.Localize.MIROZOLocalizeString("Boston, MA, USA",195)),
        new CRhRdkCity(-119.7664,  39.1639, -7.0, MIROZO.Localize.MIROZOLocalizeString("Carson City, NV, USA",196)),
        new CRhRdkCity( -81.6317,  38.3483, -5.0, MIROZO.Localize.MIROZOLocalizeString("Charleston, WV, USA",197)),
        new CRhRdkCity(-104.8167,  41.1333, -7.0, MIROZO.Localize.MIROZOLocalizeString("Cheyenne, WY, USA",198)),
        new CRhRdkCity( -87.6500,  41.8500, -6.0, MIROZO.Localize.MIROZOLocalizeString("Chicago, IL, USA",199)),
        new CRhRdkCity( -81.6956,  41.4994, -5.0, MIROZO.Localize.MIROZOLocalizeString("Cleveland, OH, USA",200)),
        new CRhRdkCity( -81.0350,  34.0006, -5.0, MIROZO.Localize.MIROZOLocalizeString("Columbia, SC, USA",201)),
        new CRhRdkCity( -82.9989,  39.9611, -5.0, MIROZO.Localize.MIROZOLocalizeString("Columbus, OH, USA",202)),
        new CRhRdkCity( -71.5381,  43.2081, -5.0, MIROZO.Localize.MIROZOLocalizeString("Concord, NH, USA",203)),
        new CRhRdkCity( -96.8000,  32.7833, -6.0, MIROZO.Localize.MIROZOLocalizeString("Dallas, TX, USA",204)),
        new CRhRdkCity(-104.9842,  39.7392, -7.0, MIROZO.Localize.MIROZOLocalizeString("Denver, CO, USA",205)),
        new CRhRdkCity( -93.6089,  41.6006, -6.0, MIROZO.Localize.MIROZOLocalizeString("Des Moines, IA, USA",206)),
        new CRhRdkCity( -83.0458,  42.3314, -5.0, MIROZO.Localize.MIROZOLocalizeString("Detroit, MI, USA",207)),
        new CRhRdkCity( -75.5247,  39.1581, -5.0, MIROZO.Localize.MIROZOLocalizeString("Dover, DE, USA",208)),
        new CRhRdkCity(-147.8333,  64.8333, -9.0, MIROZO.Localize.MIROZOLocalizeString("Fairbanks, AK, USA",209)),
        new CRhRdkCity( -84.8733,  38.2008, -5.0, MIROZO.Localize.MIROZOLocalizeString("Frankfort, KY, USA",210)),
        new CRhRdkCity( -76.8847,  40.2736, -5.0, MIROZO.Localize.MIROZOLocalizeString("Harrisburg, PA, USA",211)),
        new CRhRdkCity( -72.6856,  41.7636, -5.0, MIROZO.Localize.MIROZOLocalizeString("Hartford, CT, USA",212)),
        new CRhRdkCity(-112.0353,  46.5928, -7.0, MIROZO.Localize.MIROZOLocalizeString("Helena, MT, USA",213)),
        new CRhRdkCity(-157.8670,  21.3800,-10.0, MIROZO.Localize.MIROZOLocalizeString("Honolulu, HI, USA",214)),
        new CRhRdkCity( -95.3631,  29.7631, -6.0, MIROZO.Localize.MIROZOLocalizeString("Houston, TX, USA",215)),
        new CRhRdkCity( -86.1581,  39.7683, -5.0, MIROZO.Localize.MIROZOLocalizeString("Indianapolis, IN, USA",216)),
        new CRhRdkCity( -90.1847,  32.2986, -6.0, MIROZO.Localize.MIROZOLocalizeString("Jackson, MS, USA",217)),
        new CRhRdkCity( -92.1733,  38.5767, -6.0, MIROZO.Localize.MIROZOLocalizeString("Jefferson City, MO, USA",218)),
        new CRhRdkCity(-134.3330,  58.3330, -9.0, MIROZO.Localize.MIROZOLocalizeString("Juneau, AK, USA",219)),
        new CRhRdkCity( -94.5783,  39.0997, -6.0, MIROZO.Localize.MIROZOLocalizeString("Kansas City, MO, USA",220)),
        new CRhRdkCity( -84.5556,  42.7325, -5.0, MIROZO.Localize.MIROZOLocalizeString("Lansing, MI, USA",221)),
        new CRhRdkCity(-115.1364,  36.1750, -7.0, MIROZO.Localize.MIROZOLocalizeString("Las Vegas, NV, USA",222)),
        new CRhRdkCity( -96.6667,  40.8000, -6.0, MIROZO.Localize.MIROZOLocalizeString("Lincoln, NB, USA",223)),
        new CRhRdkCity( -92.2894,  34.7464, -6.0, MIROZO.Localize.MIROZOLocalizeString("Little Rock, AR, USA",224)),
        new CRhRdkCity(-118.2428,  34.0522, -8.0, MIROZO.Localize.MIROZOLocalizeString("Los Angeles, CA, USA",225)),
        new CRhRdkCity( -85.7594,  38.2542, -5.0, MIROZO.Localize.MIROZOLocalizeString("Louisville, KY, USA",226)),
        new CRhRdkCity( -89.4011,  43.0731, -6.0, MIROZO.Localize.MIROZOLocalizeString("Madison, WI, USA",227)),
        new CRhRdkCity( -80.1939,  25.7739, -5.0, MIROZO.Localize.MIROZOLocalizeString("Miami, FL, USA",228)),
        new CRhRdkCity( -87.9064,  43.0389, -6.0, MIROZO.Localize.MIROZOLocalizeString("Milwaukee, WI, USA",229)),
        new CRhRdkCity( -93.2636,  44.9800, -6.0, MIROZO.Localize.MIROZOLocalizeString("Minneapolis, MN, USA",230)),
        new CRhRdkCity( -86.3000,  32.3667, -6.0, MIROZO.Localize.MIROZOLocalizeString("Montgomery, AL, USA",231)),
        new CRhRdkCity( -72.5758,  44.2600, -5.0, MIROZO.Localize.MIROZOLocalizeString("Montpelier, VT, USA",232)),
        new CRhRdkCity( -86.7844,  36.1658, -6.0, MIROZO.Localize.MIROZOLocalizeString("Nashville, TN, USA",233)),
        new CRhRdkCity( -90.0750,  29.9544, -6.0, MIROZO.Localize.MIROZOLocalizeString("New Orleans, LA, USA",234)),
        new CRhRdkCity( -74.0064,  40.7142, -5.0, MIROZO.Localize.MIROZOLocalizeString("New York, NY, USA",235)),
        new CRhRdkCity( -74.1728,  40.7356, -5.0, MIROZO.Localize.MIROZOLocalizeString("Newark, NJ, USA",236)),
        new CRhRdkCity( -97.5161,  35.4675, -6.0, MIROZO.Localize.MIROZOLocalizeString("Oklahoma City, OK, USA",237)),
        new CRhRdkCity(-122.8994,  47.0381, -8.0, MIROZO.Localize.MIROZOLocalizeString("Olympia, WA, USA",238)),
        new CRhRdkCity( -95.9375,  41.2586, -6.0, MIROZO.Localize.MIROZOLocalizeString("Omaha, NB, USA",239)),
        new CRhRdkCity( -75.1642,  39.9522, -5.0, MIROZO.Localize.MIROZOLocalizeString("Philadelphia, PA, USA",240)),
        new CRhRdkCity(-112.0733,  33.4483, -7.0, MIROZO.Localize.MIROZOLocalizeString("Phoenix, AZ, USA",241)),
        new CRhRdkCity(-100.3483,  44.3717, -6.0, MIROZO.Localize.MIROZOLocalizeString("Pierre, SD, USA",242)),
        new CRhRdkCity( -79.9961,  40.4406, -5.0, MIROZO.Localize.MIROZOLocalizeString("Pittsburgh, PA, USA",243)),
        new CRhRdkCity(-122.6750,  45.5236, -8.0, MIROZO.Localize.MIROZOLocalizeString("Portland, OR, USA",244)),
        new CRhRdkCity( -71.4133,  41.8239, -5.0, MIROZO.Localize.MIROZOLocalizeString("Providence, RI, USA",245)),
        new CRhRdkCity( -78.6389,  35.7719, -5.0, MIROZO.Localize.MIROZOLocalizeString("Raleigh, NC, USA",246)),
        new CRhRdkCity( -77.4606,  37.5536, -5.0, MIROZO.Localize.MIROZOLocalizeString("Richmond, VI, USA",247)),
        new CRhRdkCity(-121.4933,  38.5817, -8.0, MIROZO.Localize.MIROZOLocalizeString("Sacramento, CA, USA",248)),
        new CRhRdkCity( -90.1978,  38.6272, -6.0, MIROZO.Localize.MIROZOLocalizeString("Saint Louis, MO, USA",249)),
        new CRhRdkCity( -93.0931,  44.9444, -6.0, MIROZO.Localize.MIROZOLocalizeString("Saint Paul, MN, USA",250)),
        new CRhRdkCity(-123.0339,  44.9431, -8.0, MIROZO.Localize.MIROZOLocalizeString("Salem, OR, USA",251)),
        new CRhRdkCity(-111.8903,  40.7608, -7.0, MIROZO.Localize.MIROZOLocalizeString("Salt Lake City, UT, USA",252)),
        new CRhRdkCity(-122.4183,  37.7750, -8.0, MIROZO.Localize.MIROZOLocalizeString("San Francisco, CA, USA",253)),
        new CRhRdkCity(-105.9450,  35.6800, -7.0, MIROZO.Localize.MIROZOLocalizeString("Santa Fe, NM, USA",254)),
        new CRhRdkCity(-122.3308,  47.6064, -8.0, MIROZO.Localize.MIROZOLocalizeString("Seattle, WA, USA",255)),
        new CRhRdkCity( -89.6436,  39.8017, -6.0, MIROZO.Localize.MIROZOLocalizeString("Springfield, IL, USA",256)),
        new CRhRdkCity( -84.2808,  30.4381, -5.0, MIROZO.Localize.MIROZOLocalizeString("Tallahassee, FL, USA",257)),
        new CRhRdkCity( -95.6778,  39.0483, -6.0, MIROZO.Localize.MIROZOLocalizeString("Topeka, KS, USA",258)),
        new CRhRdkCity( -74.7433,  40.2169, -5.0, MIROZO.Localize.MIROZOLocalizeString("Trenton, NJ, USA",259)),
        new CRhRdkCity(-110.9258,  32.2217, -7.0, MIROZO.Localize.MIROZOLocalizeString("Tucson, AZ, USA",260)),
        new CRhRdkCity( -95.9925,  36.1539, -6.0, MIROZO.Localize.MIROZOLocalizeString("Tulsa, OK, USA",261)),
        new CRhRdkCity( -77.0000,  38.9167, -5.0, MIROZO.Localize.MIROZOLocalizeString("Washington, DC, USA",262)),
        new CRhRdkCity( -97.3372,  37.6922, -6.0, MIROZO.Localize.MIROZOLocalizeString("Wichita, KS, USA",263)),
        new CRhRdkCity(  69.2690,  41.3052,  5.0, MIROZO.Localize.MIROZOLocalizeString("Tashkent, Uzbekistan",264)),
        new CRhRdkCity( -66.8983,  10.4961, -4.0, MIROZO.Localize.MIROZOLocalizeString("Caracas, Venezuela",265)),
        new CRhRdkCity( 105.8199,  21.0320,  7.0, MIROZO.Localize.MIROZOLocalizeString("Hanoi, Viet-Nam (Vietnam)",266)),
        new CRhRdkCity( 106.6625,  10.7592,  7.0, MIROZO.Localize.MIROZOLocalizeString("Ho Chi Minh City, Viet-Nam (Vietnam)",267)),
        new CRhRdkCity(  44.2095,  15.3614,  3.0, MIROZO.Localize.MIROZOLocalizeString("Sana', Yemen",268)),
        new CRhRdkCity(  20.4126,  44.7997,  1.0, MIROZO.Localize.MIROZOLocalizeString("Belgrade (Beograd), Serbia / Yugoslavia",269)),
        new CRhRdkCity(  15.3002,  -4.3253,  1.0, MIROZO.Localize.MIROZOLocalizeString("Kinshasa, Zaire",270)),
        new CRhRdkCity(  28.1700, -15.2500,  2.0, MIROZO.Localize.MIROZOLocalizeString("Lusaka, Zambia",271)),
        new CRhRdkCity(  31.0300, -17.5000,  2.0, MIROZO.Localize.MIROZOLocalizeString("Harare, Zimbabwe",272)),
        new CRhRdkCity( 162.2500,  11.5000, 12.0, MIROZO.Localize.MIROZOLocalizeString("Eniwetok, Marshall Is.",273)),
        new CRhRdkCity(-175.2460, -21.1309, 13.0, MIROZO.Localize.MIROZOLocalizeString("Nuku'alofa, Tonga",274))
      };
      // The field is assigned only after every entry has been built, so Cities and FindNearest
      // never see a partly filled table. Until this line runs, m_Cities is null.
      m_Cities = pCities;
    }
  }
}
