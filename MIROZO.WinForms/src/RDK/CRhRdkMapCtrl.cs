/*
 * Shows a scrollable world map bitmap with markers for a current location and a nearby point, and
 * turns mouse clicks into latitude and longitude. Locations map linearly onto the bitmap through
 * LocationToMap and MapToLocation, and m_iScrollX and m_iScrollY choose which viewport-sized part
 * of the bitmap the paint handler copies. Setting Latitude or Longitude re-centres the map on the
 * point. SetLocation and a mouse click also look up the nearest city, start the flashing nearest
 * marker and raise PlaceChanged. The sun engine holds the date, time zone and daylight saving
 * settings, and ComputeDayNightInterpolation asks it for the sun altitude at a map pixel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


namespace MIROZO.WinForms.RDK
{
  public class CRhRdkMapCtrl : UserControl
  {
    /// <summary>
    /// Current location in degrees; the Latitude and Longitude setters re-centre the map when these
    /// change, but a mouse click writes the fields directly.
    /// </summary>
    protected double m_dLatitude = 0.0;
    protected double m_dLongitude = 0.0;
    protected bool m_bDayNightDisplay = true;

    /// <summary>
    /// Point drawn by the second marker, set by SetNearest to the nearest city or to the location
    /// itself; m_bDrawNearest is toggled while it flashes.
    /// </summary>
    protected double m_dNearestLatitude = 0.0;
    protected double m_dNearestLongitude = 0.0;
    protected bool m_bDrawNearest = false;

    /// <summary>
    /// Julian day at the last day/night update, which DeferredUpdateDayNight compares against to
    /// skip changes of one minute or less.
    /// </summary>
    protected double m_dLastUT = 0.0;
    protected CRhRdkSunEngine m_Sun = new CRhRdkSunEngine();

    /// <summary>
    /// Top-left corner of the visible part of the bitmap in map pixels, kept in range by SetScroll.
    /// </summary>
    protected int m_iScrollX = 0;
    protected int m_iScrollY = 0;

    /// <summary>
    /// m_ptOld is the last mouse position while dragging; m_ptClicked is where the left button went
    /// down, used to tell a click from a drag.
    /// </summary>
    protected Point m_ptOld = new Point();
    protected Point m_ptClicked = new Point();

    /// <summary>
    /// Pixel size of the loaded bitmap, set in the constructor from LoadMapBitmap; every coordinate
    /// conversion and scroll clamp scales by it.
    /// </summary>
    protected Size m_sizeMap = Size.Empty;
    protected bool m_bMouseIsDown = false;

    /// <summary>
    /// Flash ticks since SetNearest; timerFlash_Tick stops the flashing once this passes 6.
    /// </summary>
    protected int m_iTimerCount = 0;

    protected Bitmap m_MapBitmap = null;

    protected bool m_bOnComboSelectionChanged = true;

    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Timer timerMap;
    private System.Windows.Forms.Timer timerFlash;

    #region Initializing Code
    /// <summary>
    /// Fields are set before InitializeComponent, and the bitmap size is read last so the later
    /// conversions can scale by it.
    /// </summary>
    public CRhRdkMapCtrl()
      : base()
    {
      m_dLatitude = 47.6064;
      m_dLongitude = -122.3308;

      // All drawing happens in the Paint handler with double buffering, and the whole control is
      // redrawn on resize.
      SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

      InitializeComponent();
      m_sizeMap = LoadMapBitmap(false);
    }

    /// <summary>
    /// Re-centres on the current location once loaded, using the viewport size at that time.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);

      DeferredUpdateDayNight();
      AutoScrollMap();
    }

    // Clean up any resources being used.
    protected override void Dispose(bool disposing)
    {
      if (disposing && (null != components))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.timerMap = new System.Windows.Forms.Timer(this.components);
      this.timerFlash = new System.Windows.Forms.Timer(this.components);
      this.SuspendLayout();
      // 
      // timerMap
      // 
      this.timerMap.Interval = 10;
      this.timerMap.Tick += new System.EventHandler(this.timerMap_Tick);
      // 
      // timerFlash
      // 
      this.timerFlash.Interval = 80;
      this.timerFlash.Tick += new System.EventHandler(this.timerFlash_Tick);
      // 
      // CRhRdkMapCtrl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;      
      this.BackgroundImage = global::MIROZO.WinForms.Properties.Resources.world_map;
      this.Name = "CRhRdkMapCtrl";
      this.Size = new System.Drawing.Size(940, 480);
      this.Paint += new System.Windows.Forms.PaintEventHandler(this.CRhRdkMapCtrl_Paint);
      this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.CRhRdkMapCtrl_MouseMove);
      this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.CRhRdkMapCtrl_MouseDown);
      this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.CRhRdkMapCtrl_MouseUp);
      this.SizeChanged += new System.EventHandler(this.CRhRdkMapCtrl_SizeChanged);
      this.ResumeLayout(false);
    }
    #endregion
    #endregion

    /// <summary>
    /// Setting a different value re-centres the map on the new point, and an equal value does
    /// nothing. The value is not clamped here; LocationToMap clamps it only for drawing.
    /// </summary>
    public double Latitude
    {
      get
      {
        return m_dLatitude;
      }

      set
      {
        if (m_dLatitude != value)
        {
          m_dLatitude = value;
          AutoScrollMap();
        }
      }
    }

    public double Longitude
    {
      get
      {
        return m_dLongitude;
      }

      set
      {
        if (m_dLongitude != value)
        {
          m_dLongitude = value;
          AutoScrollMap();
        }
      }
    }

    /// <summary>
    /// Time zone in hours as held by the sun engine, set by SetTimeInfo or from the nearest city.
    /// </summary>
    public double TimeZone
    {
      get
      {
        return m_Sun.TimeZoneHours;
      }
    }

    /// <summary>
    /// Turning this on may restart the map timer through DeferredUpdateDayNight; turning it off
    /// only stores the flag.
    /// </summary>
    public bool DayNightDisplay
    {
      get
      {
        return m_bDayNightDisplay;
      }

      set
      {
        if (value != m_bDayNightDisplay)
        {
          m_bDayNightDisplay = value;
          DeferredUpdateDayNight();
        }
      }
    }

    public Rectangle RectViewport
    {
      get
      {
        return ClientRectangle;
      }
    }

    /// <summary>
    /// One-pixel offsets that LocationToMap adds and MapToLocation removes, so the two conversions
    /// stay inverse to each other.
    /// </summary>
    protected int MapGreenwich
    {
      get
      {
        return 1;
      }
    }

    protected int MapEquator
    {
      get
      {
        return 1;
      }
    }

    /// <summary>
    /// The daylight saving offset is iDaylight minutes only when bDaylightOn is true, and zero
    /// otherwise. The time zone is set last, just before the day/night update check.
    /// </summary>
    public void SetTimeInfo(int y, int m, int d, double h, double dTimeZone, int iDaylight, bool bDaylightOn)
    {
      m_Sun.SetLocalDateTime(y, m, d, h);
      m_Sun.SetDaylightSavingMinutes(bDaylightOn ? iDaylight : 0);
      m_Sun.SetTimeZoneHours(dTimeZone);
      DeferredUpdateDayNight();
    }


    /// <summary>
    /// Acts only when the point actually changes. The property setters re-centre the map and stop
    /// any flashing, so the nearest-city lookup has to come after them to restart the flashing
    /// marker. A city that is found also overrides the time zone.
    /// </summary>
    public void SetLocation(double dLatitude, double dLongitude, bool bRedraw)
    {
      if (Latitude != dLatitude || Longitude != dLongitude)
      {
        Latitude = dLatitude;
        Longitude = dLongitude;

        // is it near a city?
        CRhRdkCity city = CRhRdkCity.FindNearest(Latitude, Longitude);
        // With no city found, the marker sits on the location itself.
        if (null == city)
        {
          SetNearest(Latitude, Longitude);
        }
        else
        {
          SetNearest(city.Latitude, city.Longitude);
          m_Sun.SetTimeZoneHours(city.TimeZone);
        }

        if (bRedraw)
          Refresh();

        // FirePlaceChangedEvent repeats the nearest-city lookup before raising PlaceChanged.
        FirePlaceChangedEvent();
      }
    }

    /// <summary>
    /// Shows the second marker at once and restarts flashing from tick zero at 80 ms. The timer
    /// toggles the marker for seven ticks, about 560 ms, and then leaves it on.
    /// </summary>
    public void SetNearest(double dLatitude, double dLongitude)
    {
      m_dNearestLatitude = dLatitude;
      m_dNearestLongitude = dLongitude;
      m_bDrawNearest = true;
      timerFlash.Interval = 80;
      timerFlash.Enabled = true;
      timerFlash.Start();

      m_iTimerCount = 0;
      Refresh();
    }


    /// <summary>
    /// Sun altitude in degrees on each side of the horizon over which ComputeDayNightInterpolation
    /// blends from night to day.
    /// </summary>
    public static double TwilightZone
    {
      get
      {
        return 3.0;
      }
    }

    /// <summary>
    /// Called after a mouse click as well as by SetLocation, so the nearest marker and the time
    /// zone follow the new point before listeners are told.
    /// </summary>
    protected void FirePlaceChangedEvent()
    {
      // is it near a city?
      CRhRdkCity city = CRhRdkCity.FindNearest(Latitude, Longitude);
      if (null == city)
      {
        SetNearest(Latitude, Longitude);
      }
      else
      {
        SetNearest(city.Latitude, city.Longitude);
        m_Sun.SetTimeZoneHours(city.TimeZone);
      }

      if (null != PlaceChanged)
      {
        PlaceChanged(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Picks the night or day resource bitmap, and calls Refresh only when that bitmap differs from
    /// the current one. Returns its pixel size, or Size.Empty when there is no bitmap, for the
    /// caller to store in m_sizeMap.
    /// </summary>
    protected Size LoadMapBitmap(bool bNight)
    {
      Bitmap bitmap = bNight ? MIROZO.WinForms.Properties.Resources.wold_map_night : MIROZO.WinForms.Properties.Resources.world_map;

      if (m_MapBitmap != bitmap)
      {
        m_MapBitmap = bitmap;
        Refresh();
      }
           
      if (null != m_MapBitmap)
        return m_MapBitmap.Size;

      return Size.Empty;
    }

    /// <summary>
    /// Scrolls so the location falls at the centre of the viewport, as far as the clamp in
    /// SetScroll allows; in a 940-pixel-wide view the requested scroll X is iMapX minus 470. It
    /// also stops any flashing and hides the nearest marker.
    /// </summary>
    protected void AutoScrollMap()
    {
      Rectangle rectView = RectViewport;

      int iMapX = 0, iMapY = 0;
      LocationToMap(m_dLatitude, m_dLongitude, out iMapX, out iMapY);

      int iX = (rectView.Width) / 2;
      int iY = (rectView.Height) / 2;

      SetScroll(iMapX - iX, iMapY - iY);

      timerFlash.Stop();
      m_bDrawNearest = false;
      Refresh();
    }

    /// <summary>
    /// Clamps each offset to the range from 0 to the map size minus the view size; with a
    /// 1000-pixel map and a 940-pixel view, X stays in 0..60. When the view is larger than the map,
    /// the upper bound is negative and wins, because Min is applied last.
    /// </summary>
    protected void SetScroll(int iX, int iY)
    {
      Rectangle rectView = RectViewport;
      m_iScrollX = System.Math.Min(m_sizeMap.Width - rectView.Width, System.Math.Max(0, iX));
      m_iScrollY = System.Math.Min(m_sizeMap.Height - rectView.Height, System.Math.Max(0, iY));
    }

    /// <summary>
    /// Does nothing while the display is off or while the sun engine's Julian day is within one
    /// minute (1/1440 day) of the last update. Otherwise it records the new time and restarts
    /// timerMap at 50 ms.
    /// </summary>
    protected void DeferredUpdateDayNight()
    {
      if (m_bDayNightDisplay)
      {
        double dNowUT = m_Sun.JulianDay;
        if (Math.Abs(m_dLastUT - dNowUT) > (1.0 / 1440.0))
        {
          m_dLastUT = dNowUT;          

          timerMap.Interval = 50;
          timerMap.Enabled = true;
          timerMap.Start();
        }
      }
    }

    /// <summary>
    /// Returns a 0..255 day weight for a map pixel: 255 when the sun is more than 3 degrees up, 0
    /// when it is 3 or more degrees down, and linear in between. An altitude of 0 gives (0+3)/6 =
    /// 0.5, which becomes 127. It leaves the sun engine's latitude and longitude set to that pixel.
    /// </summary>
    protected int ComputeDayNightInterpolation(int x, int y)
    {
      double dLatitude = 0.0;
      double dLongitude = 0.0;
      MapToLocation(x, y, out dLatitude, out dLongitude);

      m_Sun.SetLatitude(dLatitude);
      m_Sun.SetLongitude(dLongitude);

      float fInterp = 0.0f;
      double dAlt = m_Sun.FastAltitude;
      if (dAlt > TwilightZone)
        fInterp = 1.0f;
      else if (dAlt > -TwilightZone)
      {
        fInterp = (float)((dAlt + TwilightZone) / (TwilightZone * 2.0));
        if (fInterp > 1.0f)
          fInterp = 1.0f;
      }

      return (int)(fInterp * 255);
    }

    /// <summary>
    /// Longitude -180..180 spans the width with 0 at the middle, and latitude 90..-90 runs top to
    /// bottom, before the one-pixel offsets. On a 1000×500 map, longitude -122.3308 scales to
    /// -339.8, which becomes -339 after adding 0.5 and casting, so iMapX = 500 - 339 + 1 = 162.
    /// Latitude 47.6064 scales to 132.24, which becomes 132, so iMapY = 250 - 132 + 1 = 119.
    /// </summary>
    protected void LocationToMap(double dLatitude, double dLongitude, out int iMapX, out int iMapY)
    {
      double dX = dLongitude / 360.0;
      dX *= m_sizeMap.Width;
      iMapX = m_sizeMap.Width / 2 + (int)(dX + 0.5);

      // add in Greenwich offset.
      iMapX += MapGreenwich;

      // Latitude is held to ±89.9 degrees before scaling.
      if (dLatitude > 89.9)
        dLatitude = 89.9;
      if (dLatitude < -89.9)
        dLatitude = -89.9;
      double dY = dLatitude / 180.0;
      dY *= m_sizeMap.Height;
      iMapY = m_sizeMap.Height / 2 - (int)(dY + 0.5);

      iMapY += MapEquator;
    }

    /// <summary>
    /// Inverse of LocationToMap without rounding. On the 1000×500 map, pixel x 162 becomes 161 -
    /// 500 = -339, giving longitude -339/1000*360 = -122.04. Longitude wraps once into -180..180
    /// and latitude is clamped to ±90, so pixels past the bitmap edges still give degrees in range.
    /// </summary>
    protected void MapToLocation(int iMapX, int iMapY, out double dLatitude, out double dLongitude)
    {
      iMapX -= MapGreenwich;

      double dX = iMapX - m_sizeMap.Width / 2;
      dX /= m_sizeMap.Width;
      dLongitude = dX * 360.0;

      if (dLongitude < -180.0)
        dLongitude += 360.0;

      if (dLongitude > 180.0)
        dLongitude -= 360.0;

      iMapY -= MapEquator;
      double dY = m_sizeMap.Height / 2 - iMapY;
      dY /= m_sizeMap.Height;
      dLatitude = dY * 180.0;

      if (dLatitude < -90.0)
        dLatitude = -90.0;

      if (dLatitude > 90.0)
        dLatitude = 90.0;
    }
    #region UI Events

    /// <summary>
    /// Re-applies the clamp so the scroll offsets fit the new viewport size.
    /// </summary>
    private void CRhRdkMapCtrl_SizeChanged(object sender, EventArgs e)
    {
      SetScroll(m_iScrollX, m_iScrollY);
    }

    /// <summary>
    /// Copies a viewport-sized block of the bitmap, starting at the scroll offset, at 1:1 scale.
    /// The markers are drawn over the image, and when the control is disabled a half-transparent
    /// wash is drawn last, so it covers the markers too.
    /// </summary>
    private void CRhRdkMapCtrl_Paint(object sender, PaintEventArgs e)
    {
      Graphics g = e.Graphics;

      using (Brush brush = new SolidBrush(BackColor))
      {
        g.FillRectangle(brush, ClientRectangle);
      }

      if (null != m_MapBitmap)
      {
        Rectangle rect = RectViewport;

        int iDestX = rect.Left;
        int iDestY = rect.Top;
        int iDestWidth = rect.Width;
        int iDestHeight = rect.Height;

        int iSrcX = m_iScrollX;
        int iSrcY = m_iScrollY;
        int iSrcWidth = rect.Width;
        int iSrcHeight = rect.Height;

        System.Drawing.Drawing2D.InterpolationMode old_mode = g.InterpolationMode;
        g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
        g.DrawImage(m_MapBitmap, new Rectangle(iDestX, iDestY, iDestWidth, iDestHeight),
          iSrcX, iSrcY, iSrcWidth, iSrcHeight, GraphicsUnit.Pixel);

        g.InterpolationMode = old_mode;

        // start-up point?
        int iMapX = 0, iMapY = 0;
        // The nearest marker is skipped on the off phases of flashing.
        if (m_bDrawNearest)
        {
          LocationToMap(m_dNearestLatitude, m_dNearestLongitude, out iMapX, out iMapY);
          DrawLocationMarker(g, iMapX, iMapY, NearestMarkerColor);
        }

        // Current location
        LocationToMap(m_dLatitude, m_dLongitude, out iMapX, out iMapY);
        DrawLocationMarker(g, iMapX, iMapY, LocationMarkerColor);

        if (!Enabled)
        {
          using (Brush brush = new SolidBrush(Color.FromArgb(128, SystemColors.ControlLight)))
          {
            g.FillRectangle(brush, ClientRectangle);
          }
        }
      }
    }
    #endregion

    #region Drawing

    /// <summary>
    /// Fills one 1×1 rectangle, creating a new brush on each call.
    /// </summary>
    private void SetPixel(Graphics g, int x, int y, Color c)
    {
      using (Brush brush = new SolidBrush(c))
      {
        g.FillRectangle(brush, new Rectangle(x, y, 1, 1));
      }
    }

    /// <summary>
    /// One corner bracket of three pixels, at (2,2) and its two neighbours toward the centre,
    /// mirrored by the signs.
    /// </summary>
    private void DrawMarker(Graphics g, int iMapX, int iMapY, int iSignX, int iSignY, Color c)
    {
      SetPixel(g, iMapX + 2 * iSignX, iMapY + 2 * iSignY, c);
      SetPixel(g, iMapX + iSignX, iMapY + 2 * iSignY, c);
      SetPixel(g, iMapX + 2 * iSignX, iMapY + iSignY, c);
    }

    /// <summary>
    /// Subtracting the scroll offsets turns map coordinates into client coordinates. The four sign
    /// pairs give four corner brackets around a centre pixel, 13 pixels in all.
    /// </summary>
    private void DrawLocationMarker(Graphics g, int iMapX, int iMapY, Color c)
    {
      int iRealMapX = iMapX - m_iScrollX;
      int iRealMapY = iMapY - m_iScrollY;
      DrawMarker(g, iRealMapX, iRealMapY, 1, 1, c);
      DrawMarker(g, iRealMapX, iRealMapY, 1, -1, c);
      DrawMarker(g, iRealMapX, iRealMapY, -1, 1, c);
      DrawMarker(g, iRealMapX, iRealMapY, -1, -1, c);

      SetPixel(g, iRealMapX, iRealMapY, c);
    }

    private Color LocationMarkerColor
    {
      get
      {
        return Color.FromArgb(255, 64, 0);
      }
    }

    private Color NearestMarkerColor
    {
      get
      {
        return Color.FromArgb(0, 128, 255);
      }
    }
    #endregion

    #region Interaction

    /// <summary>
    /// The left button starts a drag and records the press point for click detection in MouseUp.
    /// </summary>
    private void CRhRdkMapCtrl_MouseDown(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Left)
      {
        m_ptClicked = m_ptOld = e.Location;
        m_bMouseIsDown = true;

        Refresh();
      }
    }

    /// <summary>
    /// Scrolls against the mouse movement so the map follows the pointer; m_ptOld is updated after
    /// each step so the deltas do not add up.
    /// </summary>
    private void CRhRdkMapCtrl_MouseMove(object sender, MouseEventArgs e)
    {
      if (m_bMouseIsDown)
      {
        Size size = new Size(e.X - m_ptOld.X, e.Y - m_ptOld.Y);
        SetScroll(m_iScrollX - size.Width, m_iScrollY - size.Height);
        m_ptOld = e.Location;
        Refresh();
      }
    }

    /// <summary>
    /// A release within 5 pixels of the press on both axes counts as a click; a larger move was a
    /// drag and only ends dragging.
    /// </summary>
    private void CRhRdkMapCtrl_MouseUp(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Left)
      {
        m_bMouseIsDown = false;

        if (Math.Abs(m_ptClicked.X - e.X) > 5)
          return;

        if (Math.Abs(m_ptClicked.Y - e.Y) > 5)
          return;

        // Client point plus the scroll offset gives the bitmap pixel.
        int iMapX = e.X + m_iScrollX;
        int iMapY = e.Y + m_iScrollY;

        // Writes the fields directly and bypasses the property setters, so a click does not
        // re-centre the map.
        MapToLocation(iMapX, iMapY, out m_dLatitude, out m_dLongitude);
        Refresh();

        FirePlaceChangedEvent();
      }
    }
    #endregion

    #region Events

    public event EventHandler PlaceChanged;
    /// <summary>
    /// Stops on every tick and reschedules itself at 10 ms only while the mouse button is held.
    /// </summary>
    private void timerMap_Tick(object sender, EventArgs e)
    {
      timerMap.Stop();

      if (m_bMouseIsDown)
      {
        timerMap.Interval = 10;
        timerMap.Start();
      }
    }

    /// <summary>
    /// Toggles the nearest marker on every tick. On the seventh tick the count passes 6, the timer
    /// stops and the marker is left shown.
    /// </summary>
    private void timerFlash_Tick(object sender, EventArgs e)
    {
      m_bDrawNearest = !m_bDrawNearest;

      m_iTimerCount++;
      if (m_iTimerCount > 6)
      {
        timerFlash.Stop();
        m_bDrawNearest = true;
      }

      Refresh();
    }
    #endregion    
  }
}
