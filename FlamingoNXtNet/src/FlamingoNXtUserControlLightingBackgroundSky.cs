/*
 * Edits a document's sun and sky settings in a WinForms panel. The sun is placed either by manual
 * azimuth and altitude or by a place, date and time from which the toolkit computes the angles.
 * InitializeLightingBackground and ResetSunControls load the protected fields from the document
 * through InitSunControls, then push those fields into the controls. Each control's handler gets
 * the active document from OnChangeEnabled, writes the field and the matching sun property, calls
 * Sun.Init and marks the document modified. Place and time handlers also recompute the angles
 * through CalcSunAngles. The m_bEnableOnChange flag is the shared guard that keeps values the code
 * sets itself from being written back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using MIROZO.OpenNURBS;
using MIROZO.Rhino;
using MIROZO.WinForms;
using MIROZO.WinForms.RDK;
using ArNxtToolkit;

namespace FlamingoNXtNet
{
  public class FlamingoNXtUserControlLightingBackgroundSky : UserControl
  {
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label labelAzimuth;
    private MIROZO.WinForms.RMAUINumericUpDown Azimuth;
    private System.Windows.Forms.Label labelAltitude;
    private MIROZO.WinForms.RMAUINumericUpDown Altitude;
    private System.Windows.Forms.Label label7;
    private System.Windows.Forms.Label label6;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label labelTime;
    private System.Windows.Forms.Label labelTimeZone;
    private System.Windows.Forms.Label labelLongitude;
    private System.Windows.Forms.Label labelLatitude;
    private System.Windows.Forms.DateTimePicker Date;
    private MIROZO.WinForms.RMAUINumericUpDown Longitude;
    private MIROZO.WinForms.RMAUINumericUpDown TimeZone;
    private System.Windows.Forms.TrackBar TimeTrackBar;
    private MIROZO.WinForms.RMAUINumericUpDown Latitude;
    private System.Windows.Forms.CheckBox DaylightTime;
    private System.Windows.Forms.DateTimePicker Time;
    private MIROZO.WinForms.RMAUINumericUpDown Cloudiness;
    private MIROZO.WinForms.RMAUINumericUpDown AutoSkyIntensity;
    private MIROZO.WinForms.RMAUINumericUpDown Intensity;
    private System.Windows.Forms.CheckBox Manual;
    private MIROZO.WinForms.RMAUISeparatorLabel rmauiSeparatorLabel1;
    private MIROZO.WinForms.RMAUISeparatorLabel separatorSunSettings;
    private MIROZO.WinForms.AltitudeDisplayButton buttonAltitude;
    private MIROZO.WinForms.AzDisplayButton buttonAzimuth;
    private System.Windows.Forms.Label labelChannel;
    private System.Windows.Forms.ComboBox comboBoxChannel;
    private System.Windows.Forms.ToolTip toolTip1;
    private System.Windows.Forms.ComboBox comboBoxSkyChannel;
    private System.Windows.Forms.Label labelSkyChannel;
    private MIROZO.WinForms.RDK.CRhRdkMapCtrl mapCtrl;
    private MIROZO.WinForms.RDK.RhRdkCityComboBox comboBoxMap;
    private System.Windows.Forms.Label labelNASACredits;
    private System.Windows.Forms.Label labelNASA_URL;
    private System.Windows.Forms.ToolTip toolTip2;
    private FlamingoNXtSetupFormOrUserControlComponent m_SetUpComponent;

    /// <summary>
    /// The page given to the constructor, returned by LightingBackground; DoPostChange does nothing
    /// while it is null.
    /// </summary>
    protected FlamingoNXtUserControlLightingBackground m_LightingBackground;
    /// <summary>
    /// Starts false, so the handlers raised while InitializeComponent sets design values all return
    /// early; it first becomes true at the end of InitializeLightingBackground.
    /// </summary>
    protected bool m_bEnableOnChange;

    /// <summary>
    /// Set by InitializeLightingBackground, and -1 until then.
    /// </summary>
    protected int m_iWhich = -1;

    /// <summary>
    /// The last computed sun angles, written by CalcSolarAngles through ref. InitSunControls never
    /// loads them from the sun.
    /// </summary>
    protected float m_Altitude = 0.7f;
    protected float m_Azimuth = -1.0f;

    /// <summary>
    /// The manual angles, loaded from the sun and, in Angle_ValueChanged, converted from the degree
    /// boxes to radians before being stored.
    /// </summary>
    protected float m_ManualAlt = 0.7f;
    protected float m_ManualAz = -1.0f;
    protected bool m_bManual = true;

    /// <summary>
    /// Minutes since midnight, 0 to 1439, matching TimeTrackBar's range. A value of 1440 or more
    /// would make the DateTime built from it throw.
    /// </summary>
    protected int m_Minutes = 900; /* 15 hours */
    /// <summary>
    /// One-based day of year, counted on the non-leap month table, so Date_ValueChanged keeps it at
    /// 365 or less.
    /// </summary>
    protected int m_DayOfYear = 182;
    protected int m_Year = -1; /* -1 - invalid */
    /// <summary>
    /// Place, time zone and daylight flag fed to the solar angle calculator; InitSunControls resets
    /// them to these same values when there is no sun.
    /// </summary>
    protected float m_Latitude = 47.45f;
    protected float m_Longitude = -122.3f;
    protected float m_TimeZone = -8.0f;
    protected bool m_Daylight = true;

    /// <summary>
    /// Days per month of a non-leap year, used only by DayOfYear_To_MMDD.
    /// </summary>
    protected int[] m_MonthTable = new int[12] { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };

    /// <summary>
    /// The tooltips were created on components, so disposing the container also releases them.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Sets up the designer controls, taking layout and text from resources. The decimal bit arrays
    /// give the ranges: Azimuth and Longitude run from -180 to 180, Altitude and Latitude from -90
    /// to 90, and TimeZone from -12 to 12. Cloudiness runs from 0 to 1 and both intensities from 0
    /// to 10000, each with a step of 0.01. TimeTrackBar covers 0 to 1439 with hourly ticks.
    /// Handlers wired here fire as values are set, but m_bEnableOnChange is still false then.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FlamingoNXtUserControlLightingBackgroundSky));
      this.labelAzimuth = new System.Windows.Forms.Label();
      this.Azimuth = new MIROZO.WinForms.RMAUINumericUpDown();
      this.labelAltitude = new System.Windows.Forms.Label();
      this.Altitude = new MIROZO.WinForms.RMAUINumericUpDown();
      this.label7 = new System.Windows.Forms.Label();
      this.label6 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.labelTime = new System.Windows.Forms.Label();
      this.labelTimeZone = new System.Windows.Forms.Label();
      this.labelLongitude = new System.Windows.Forms.Label();
      this.labelLatitude = new System.Windows.Forms.Label();
      this.Date = new System.Windows.Forms.DateTimePicker();
      this.Longitude = new MIROZO.WinForms.RMAUINumericUpDown();
      this.TimeZone = new MIROZO.WinForms.RMAUINumericUpDown();
      this.TimeTrackBar = new System.Windows.Forms.TrackBar();
      this.Latitude = new MIROZO.WinForms.RMAUINumericUpDown();
      this.DaylightTime = new System.Windows.Forms.CheckBox();
      this.Time = new System.Windows.Forms.DateTimePicker();
      this.Cloudiness = new MIROZO.WinForms.RMAUINumericUpDown();
      this.AutoSkyIntensity = new MIROZO.WinForms.RMAUINumericUpDown();
      this.Intensity = new MIROZO.WinForms.RMAUINumericUpDown();
      this.Manual = new System.Windows.Forms.CheckBox();
      this.rmauiSeparatorLabel1 = new MIROZO.WinForms.RMAUISeparatorLabel();
      this.separatorSunSettings = new MIROZO.WinForms.RMAUISeparatorLabel();
      this.buttonAltitude = new MIROZO.WinForms.AltitudeDisplayButton();
      this.buttonAzimuth = new MIROZO.WinForms.AzDisplayButton();
      this.labelChannel = new System.Windows.Forms.Label();
      this.comboBoxChannel = new System.Windows.Forms.ComboBox();
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this.comboBoxSkyChannel = new System.Windows.Forms.ComboBox();
      this.labelSkyChannel = new System.Windows.Forms.Label();
      this.mapCtrl = new MIROZO.WinForms.RDK.CRhRdkMapCtrl();
      this.comboBoxMap = new MIROZO.WinForms.RDK.RhRdkCityComboBox();
      this.labelNASACredits = new System.Windows.Forms.Label();
      this.labelNASA_URL = new System.Windows.Forms.Label();
      this.toolTip2 = new System.Windows.Forms.ToolTip(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.Azimuth)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.Altitude)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.Longitude)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.TimeZone)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.TimeTrackBar)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.Latitude)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.Cloudiness)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.AutoSkyIntensity)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.Intensity)).BeginInit();
      this.SuspendLayout();
      // 
      // labelAzimuth
      // 
      resources.ApplyResources(this.labelAzimuth, "labelAzimuth");
      this.labelAzimuth.Name = "labelAzimuth";
      // 
      // Azimuth
      // 
      this.Azimuth.DecimalPlaces = 2;
      resources.ApplyResources(this.Azimuth, "Azimuth");
      this.Azimuth.Maximum = new decimal(new int[] { 180, 0, 0, 0 });
      this.Azimuth.Minimum = new decimal(new int[] { 180, 0, 0, -2147483648 });
      this.Azimuth.Name = "Azimuth";
      this.Azimuth.Value = new decimal(new int[] { 180, 0, 0, 0 });
      this.Azimuth.ValueChanged += new System.EventHandler(this.Angle_ValueChanged);
      // 
      // labelAltitude
      // 
      resources.ApplyResources(this.labelAltitude, "labelAltitude");
      this.labelAltitude.Name = "labelAltitude";
      // 
      // Altitude
      // 
      this.Altitude.DecimalPlaces = 2;
      resources.ApplyResources(this.Altitude, "Altitude");
      this.Altitude.Maximum = new decimal(new int[] { 90, 0, 0, 0 });
      this.Altitude.Minimum = new decimal(new int[] { 90, 0, 0, -2147483648 });
      this.Altitude.Name = "Altitude";
      this.Altitude.Value = new decimal(new int[] { 90, 0, 0, 0 });
      this.Altitude.ValueChanged += new System.EventHandler(this.Angle_ValueChanged);
      // 
      // label7
      // 
      resources.ApplyResources(this.label7, "label7");
      this.label7.Name = "label7";
      // 
      // label6
      // 
      resources.ApplyResources(this.label6, "label6");
      this.label6.Name = "label6";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // labelTime
      // 
      resources.ApplyResources(this.labelTime, "labelTime");
      this.labelTime.Name = "labelTime";
      // 
      // labelTimeZone
      // 
      resources.ApplyResources(this.labelTimeZone, "labelTimeZone");
      this.labelTimeZone.Name = "labelTimeZone";
      // 
      // labelLongitude
      // 
      resources.ApplyResources(this.labelLongitude, "labelLongitude");
      this.labelLongitude.Name = "labelLongitude";
      // 
      // labelLatitude
      // 
      resources.ApplyResources(this.labelLatitude, "labelLatitude");
      this.labelLatitude.Name = "labelLatitude";
      // 
      // Date
      // 
      this.Date.Format = System.Windows.Forms.DateTimePickerFormat.Short;
      resources.ApplyResources(this.Date, "Date");
      this.Date.Name = "Date";
      this.Date.ValueChanged += new System.EventHandler(this.Date_ValueChanged);
      // 
      // Longitude
      // 
      this.Longitude.DecimalPlaces = 2;
      resources.ApplyResources(this.Longitude, "Longitude");
      this.Longitude.Maximum = new decimal(new int[] { 180, 0, 0, 0 });
      this.Longitude.Minimum = new decimal(new int[] { 180, 0, 0, -2147483648 });
      this.Longitude.Name = "Longitude";
      this.Longitude.Value = new decimal(new int[] { 180, 0, 0, 0 });
      this.Longitude.ValueChanged += new System.EventHandler(this.Longitude_ValueChanged);
      // 
      // TimeZone
      // 
      this.TimeZone.DecimalPlaces = 2;
      resources.ApplyResources(this.TimeZone, "TimeZone");
      this.TimeZone.Maximum = new decimal(new int[] { 12, 0, 0, 0 });
      this.TimeZone.Minimum = new decimal(new int[] { 12, 0, 0, -2147483648 });
      this.TimeZone.Name = "TimeZone";
      this.TimeZone.Value = new decimal(new int[] { 12, 0, 0, 0 });
      this.TimeZone.ValueChanged += new System.EventHandler(this.TimeZone_ValueChanged);
      // 
      // TimeTrackBar
      // 
      resources.ApplyResources(this.TimeTrackBar, "TimeTrackBar");
      this.TimeTrackBar.BackColor = System.Drawing.SystemColors.Window;
      this.TimeTrackBar.LargeChange = 60;
      this.TimeTrackBar.Maximum = 1439;
      this.TimeTrackBar.MaximumSize = new System.Drawing.Size(200, 30);
      this.TimeTrackBar.Name = "TimeTrackBar";
      this.TimeTrackBar.TickFrequency = 60;
      this.TimeTrackBar.Value = 720;
      this.TimeTrackBar.Scroll += new System.EventHandler(this.TimeTrackBar_Scroll);
      // 
      // Latitude
      // 
      this.Latitude.DecimalPlaces = 2;
      resources.ApplyResources(this.Latitude, "Latitude");
      this.Latitude.Maximum = new decimal(new int[] { 90, 0, 0, 0 });
      this.Latitude.Minimum = new decimal(new int[] { 90, 0, 0, -2147483648 });
      this.Latitude.Name = "Latitude";
      this.Latitude.Value = new decimal(new int[] { 90, 0, 0, 0 });
      this.Latitude.ValueChanged += new System.EventHandler(this.Latitude_ValueChanged);
      // 
      // DaylightTime
      // 
      resources.ApplyResources(this.DaylightTime, "DaylightTime");
      this.DaylightTime.Name = "DaylightTime";
      this.DaylightTime.UseVisualStyleBackColor = true;
      this.DaylightTime.CheckedChanged += new System.EventHandler(this.DaylightTime_CheckedChanged);
      // 
      // Time
      // 
      this.Time.Format = System.Windows.Forms.DateTimePickerFormat.Time;
      resources.ApplyResources(this.Time, "Time");
      this.Time.Name = "Time";
      this.Time.ShowUpDown = true;
      this.Time.ValueChanged += new System.EventHandler(this.Time_ValueChanged);
      // 
      // Cloudiness
      // 
      this.Cloudiness.DecimalPlaces = 2;
      this.Cloudiness.Increment = new decimal(new int[] { 1, 0, 0, 131072 });
      resources.ApplyResources(this.Cloudiness, "Cloudiness");
      this.Cloudiness.Maximum = new decimal(new int[] { 1, 0, 0, 0 });
      this.Cloudiness.Name = "Cloudiness";
      this.Cloudiness.ValueChanged += new System.EventHandler(this.Cloudiness_ValueChanged);
      // 
      // AutoSkyIntensity
      // 
      this.AutoSkyIntensity.DecimalPlaces = 3;
      this.AutoSkyIntensity.Increment = new decimal(new int[] { 1, 0, 0, 131072 });
      resources.ApplyResources(this.AutoSkyIntensity, "AutoSkyIntensity");
      this.AutoSkyIntensity.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
      this.AutoSkyIntensity.Name = "AutoSkyIntensity";
      this.AutoSkyIntensity.ValueChanged += new System.EventHandler(this.AutoSkyIntensity_ValueChanged);
      // 
      // Intensity
      // 
      this.Intensity.DecimalPlaces = 3;
      this.Intensity.Increment = new decimal(new int[] { 1, 0, 0, 131072 });
      resources.ApplyResources(this.Intensity, "Intensity");
      this.Intensity.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
      this.Intensity.Name = "Intensity";
      this.Intensity.ValueChanged += new System.EventHandler(this.Intensity_ValueChanged);
      // 
      // Manual
      // 
      resources.ApplyResources(this.Manual, "Manual");
      this.Manual.Name = "Manual";
      this.Manual.UseVisualStyleBackColor = true;
      this.Manual.CheckedChanged += new System.EventHandler(this.Manual_CheckedChanged);
      // 
      // rmauiSeparatorLabel1
      // 
      resources.ApplyResources(this.rmauiSeparatorLabel1, "rmauiSeparatorLabel1");
      this.rmauiSeparatorLabel1.ForeColor = System.Drawing.SystemColors.ControlText;
      this.rmauiSeparatorLabel1.Name = "rmauiSeparatorLabel1";
      this.rmauiSeparatorLabel1.RMAUI_UseSpecialColor = false;
      // 
      // separatorSunSettings
      // 
      resources.ApplyResources(this.separatorSunSettings, "separatorSunSettings");
      this.separatorSunSettings.ForeColor = System.Drawing.SystemColors.ControlText;
      this.separatorSunSettings.Name = "separatorSunSettings";
      this.separatorSunSettings.RMAUI_UseSpecialColor = false;
      // 
      // buttonAltitude
      // 
      this.buttonAltitude.AlBorder = 6;
      this.buttonAltitude.Altitude = 0F;
      this.buttonAltitude.BackColor = System.Drawing.SystemColors.Window;
      this.buttonAltitude.DrawWhiteHotSpot = true;
      resources.ApplyResources(this.buttonAltitude, "buttonAltitude");
      this.buttonAltitude.Name = "buttonAltitude";
      this.buttonAltitude.UseVisualStyleBackColor = false;
      // 
      // buttonAzimuth
      // 
      this.buttonAzimuth.AzBorder = 6;
      this.buttonAzimuth.Azimuth = 0F;
      this.buttonAzimuth.BackColor = System.Drawing.SystemColors.Window;
      this.buttonAzimuth.DrawArrow = true;
      this.buttonAzimuth.DrawGrid = true;
      this.buttonAzimuth.DrawWhiteHotSpot = true;
      resources.ApplyResources(this.buttonAzimuth, "buttonAzimuth");
      this.buttonAzimuth.Name = "buttonAzimuth";
      this.buttonAzimuth.UseVisualStyleBackColor = false;
      // 
      // labelChannel
      // 
      resources.ApplyResources(this.labelChannel, "labelChannel");
      this.labelChannel.Name = "labelChannel";
      // 
      // comboBoxChannel
      // 
      this.comboBoxChannel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxChannel.FormattingEnabled = true;
      this.comboBoxChannel.Items.AddRange(new object[] {
            resources.GetString("comboBoxChannel.Items"),
            resources.GetString("comboBoxChannel.Items1"),
            resources.GetString("comboBoxChannel.Items2"),
            resources.GetString("comboBoxChannel.Items3"),
            resources.GetString("comboBoxChannel.Items4"),
            resources.GetString("comboBoxChannel.Items5"),
            resources.GetString("comboBoxChannel.Items6"),
            resources.GetString("comboBoxChannel.Items7")});
      resources.ApplyResources(this.comboBoxChannel, "comboBoxChannel");
      this.comboBoxChannel.Name = "comboBoxChannel";
      this.comboBoxChannel.SelectedIndexChanged += new System.EventHandler(this.comboBoxChannel_SelectedIndexChanged);
      // 
      // toolTip1
      // 
      this.toolTip1.IsBalloon = true;
      // 
      // comboBoxSkyChannel
      // 
      this.comboBoxSkyChannel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxSkyChannel.FormattingEnabled = true;
      this.comboBoxSkyChannel.Items.AddRange(new object[] {
            resources.GetString("comboBoxSkyChannel.Items"),
            resources.GetString("comboBoxSkyChannel.Items1"),
            resources.GetString("comboBoxSkyChannel.Items2"),
            resources.GetString("comboBoxSkyChannel.Items3"),
            resources.GetString("comboBoxSkyChannel.Items4"),
            resources.GetString("comboBoxSkyChannel.Items5"),
            resources.GetString("comboBoxSkyChannel.Items6"),
            resources.GetString("comboBoxSkyChannel.Items7")});
      resources.ApplyResources(this.comboBoxSkyChannel, "comboBoxSkyChannel");
      this.comboBoxSkyChannel.Name = "comboBoxSkyChannel";
      this.comboBoxSkyChannel.SelectedIndexChanged += new System.EventHandler(this.comboBoxSkyChannel_SelectedIndexChanged);
      // 
      // labelSkyChannel
      // 
      resources.ApplyResources(this.labelSkyChannel, "labelSkyChannel");
      this.labelSkyChannel.Name = "labelSkyChannel";
      // 
      // mapCtrl
      // 
      resources.ApplyResources(this.mapCtrl, "mapCtrl");
      this.mapCtrl.DayNightDisplay = true;
      this.mapCtrl.Latitude = 47.6064;
      this.mapCtrl.Longitude = -122.3308;
      this.mapCtrl.Name = "mapCtrl";
      // 
      // comboBoxMap
      // 
      this.comboBoxMap.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxMap.FormattingEnabled = true;
      this.comboBoxMap.LinkedMapControl = this.mapCtrl;
      resources.ApplyResources(this.comboBoxMap, "comboBoxMap");
      this.comboBoxMap.Name = "comboBoxMap";
      this.comboBoxMap.SelectedCity = null;
      this.comboBoxMap.Sorted = true;
      // 
      // labelNASACredits
      // 
      resources.ApplyResources(this.labelNASACredits, "labelNASACredits");
      this.labelNASACredits.Name = "labelNASACredits";
      // 
      // labelNASA_URL
      // 
      resources.ApplyResources(this.labelNASA_URL, "labelNASA_URL");
      this.labelNASA_URL.Name = "labelNASA_URL";
      // 
      // toolTip2
      // 
      this.toolTip2.IsBalloon = true;
      // 
      // FlamingoNXtUserControlLightingBackgroundSky
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.labelNASA_URL);
      this.Controls.Add(this.comboBoxMap);
      this.Controls.Add(this.labelNASACredits);
      this.Controls.Add(this.mapCtrl);
      this.Controls.Add(this.comboBoxSkyChannel);
      this.Controls.Add(this.labelSkyChannel);
      this.Controls.Add(this.comboBoxChannel);
      this.Controls.Add(this.labelChannel);
      this.Controls.Add(this.labelAzimuth);
      this.Controls.Add(this.Azimuth);
      this.Controls.Add(this.labelAltitude);
      this.Controls.Add(this.Altitude);
      this.Controls.Add(this.label7);
      this.Controls.Add(this.label6);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.labelTime);
      this.Controls.Add(this.labelTimeZone);
      this.Controls.Add(this.labelLongitude);
      this.Controls.Add(this.labelLatitude);
      this.Controls.Add(this.Date);
      this.Controls.Add(this.Longitude);
      this.Controls.Add(this.TimeZone);
      this.Controls.Add(this.TimeTrackBar);
      this.Controls.Add(this.Latitude);
      this.Controls.Add(this.DaylightTime);
      this.Controls.Add(this.Time);
      this.Controls.Add(this.Cloudiness);
      this.Controls.Add(this.AutoSkyIntensity);
      this.Controls.Add(this.Intensity);
      this.Controls.Add(this.Manual);
      this.Controls.Add(this.rmauiSeparatorLabel1);
      this.Controls.Add(this.separatorSunSettings);
      this.Controls.Add(this.buttonAltitude);
      this.Controls.Add(this.buttonAzimuth);
      this.MinimumSize = new System.Drawing.Size(279, 442);
      this.Name = "FlamingoNXtUserControlLightingBackgroundSky";
      ((System.ComponentModel.ISupportInitialize)(this.Azimuth)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.Altitude)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.Longitude)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.TimeZone)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.TimeTrackBar)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.Latitude)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.Cloudiness)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.AutoSkyIntensity)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.Intensity)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    /// <summary>
    /// InitializeComponent runs before PlaceChanged is hooked, so the map's design-time location
    /// never reaches mapCtrl_PlaceChanged. The dial buttons are then paired with their numeric
    /// boxes, and m_SetUpComponent is created on the same container that Dispose releases.
    /// </summary>
    public FlamingoNXtUserControlLightingBackgroundSky(FlamingoNXtUserControlLightingBackground main_page)
    {
      m_LightingBackground = main_page;

      InitializeComponent();

      mapCtrl.PlaceChanged += new EventHandler(mapCtrl_PlaceChanged);

      buttonAltitude.SetBuddy(Altitude);
      buttonAzimuth.SetBuddy(Azimuth);

      if (components == null)
        components = new System.ComponentModel.Container();

      m_SetUpComponent = new FlamingoNXtSetupFormOrUserControlComponent(components);
      m_SetUpComponent.AttachedToUserControl = this;
    }

    public FlamingoNXtUserControlLightingBackground LightingBackground
    {
      get
      {
        return (m_LightingBackground);
      }
    }

    /// <summary>
    /// Returns -1 until InitializeLightingBackground has run.
    /// </summary>
    public int Which
    {
      get
      {
        return (m_iWhich);
      }
    }

    /// <summary>
    /// Fields are loaded before any control is set, and Manual is set before SunFormEnableControls
    /// reads it. With a null document only m_iWhich changes, and change handling is still switched
    /// on at the end.
    /// </summary>
    public void InitializeLightingBackground(CFlamingoNXtArDoc doc, int iWhich)
    {
      m_iWhich = iWhich;
      // Loading the controls below raises their change events. While this flag is false,
      // OnChangeEnabled returns null, so those handlers do nothing and the document is neither
      // written to nor marked as changed.
      m_bEnableOnChange = false;

      if (doc != null)
      {
        InitSunControls(ref doc);

        Manual.Checked = m_bManual;

        if (m_Year == -1)
          m_Year = Date.Value.Year;

        int iMonth;
        int iDay;
        DayOfYear_To_MMDD(m_DayOfYear, out iMonth, out iDay);

        // The year comes from the picker's current value; the month and day come from m_DayOfYear.
        // Because the month table has 28 days for February, this never builds February 29.
        Date.Value = new DateTime(Date.Value.Year, iMonth, iDay);

        Latitude.Value = Util.ClampDecimal(m_Latitude);
        Longitude.Value = Util.ClampDecimal(m_Longitude);
        TimeZone.Value = Util.ClampDecimal(m_TimeZone);
        DaylightTime.Checked = m_Daylight;
	      // Runs after the latitude and longitude fields are set, because it reads them rather
	      // than the boxes.
	      SynchMapControls();

        // Example: 900 minutes gives hour 15, minute 0. The date part is only a carrier, because
        // the Time picker shows the time alone.
        int min = m_Minutes % 60;
        int hour = m_Minutes / 60;
        Time.Value = new DateTime(2000, 1, 1, hour, min, 0);
        TimeTrackBar.Value = m_Minutes;

        // In manual mode the dials show the stored angles. Otherwise the angles are computed from
        // the place and time fields just loaded.
        if (m_bManual)
        {
          buttonAzimuth.Azimuth = m_ManualAz;
          buttonAltitude.Altitude = m_ManualAlt;
        }
        else
        {
          CalcSunAngles(ref doc);
        }

        MArSun sun = (doc!= null)?doc.Sun:null;
        Intensity.Value = Util.ClampDecimal(sun != null ? sun.Intensity : 0.0f);
        AutoSkyIntensity.Value = Util.ClampDecimal(doc != null ? doc.SkyIntensity : 0.0f);
        Cloudiness.Value = Util.ClampDecimal(sun != null ? sun.Cloudiness : 0.0f);
        // Without a sun, -1 clears the selection. Any other value must be within the 8 entries, or
        // the SelectedIndex setter throws.
        comboBoxChannel.SelectedIndex = (sun == null ? -1 : sun.Channel);
        // The sky channel has 8 entries as well, so the same range rule applies.
        comboBoxSkyChannel.SelectedIndex = (doc.SkyChannel);

        SunFormEnableControls();
      }

      // Switched on only after every control holds its loaded value.
      m_bEnableOnChange = true;
    }

    /// <summary>
    /// Restoring the saved flag instead of setting it to true keeps it false when this runs during
    /// loading.
    /// </summary>
    private void SynchMapControls()
    {
      // The list moves the map to the nearest city; its place-changed handler must not write that
      // city over the typed position.
      bool bEnableOnChange = m_bEnableOnChange;
      m_bEnableOnChange = false;
      comboBoxMap.SelectedCity = CRhRdkCity.FindNearest(m_Latitude, m_Longitude);
      mapCtrl.SetLocation(m_Latitude, m_Longitude, true);
      m_bEnableOnChange = bEnableOnChange;
    }

    /// <summary>
    /// Fills only the fields, not the controls. With no document or no sun it restores the same
    /// defaults as the field initializers.
    /// </summary>
    protected void InitSunControls(ref CFlamingoNXtArDoc doc)
    {
      if (doc == null || doc.Sun == null)
      {
        m_Altitude = 0.7f;
        m_Azimuth = -1.0f;

        m_ManualAlt = 0.7f;
        m_ManualAz = -1.0f;
        m_bManual = true;

        m_Latitude = 47.45f;
        m_Longitude = -122.3f;
        m_TimeZone = -8.0f;
        m_Daylight = true;

        m_DayOfYear = 182;
        m_Year = -1;
        m_Minutes = 900;

        return;
      }

      MArSun sun = doc.Sun;

      // Only the manual angles come from the sun. The computed pair is left for CalcSunAngles to
      // refresh.
      m_ManualAlt = sun.Altitude;
      m_ManualAz = sun.Azimuth;
      // Bit 0 of the sun's flags selects manual placement.
      m_bManual = ((sun.Flags & 1) != 0);

      m_Longitude = sun.Longitude;
      m_Latitude = sun.Latitude;
      m_TimeZone = sun.TimeZone;
      m_Daylight = sun.DaylightTime;

      // Sun.Date is zero-based and the panel's day of year is one-based. Date_ValueChanged
      // subtracts the 1 again when writing back.
      m_DayOfYear = sun.Date + 1;
      // Reset so the caller takes the year from the Date picker.
      m_Year = -1;
      // Used as minutes since midnight with no range check here, so it must already lie in 0 to
      // 1439 before it reaches TimeTrackBar.
      m_Minutes = sun.Time;
    }
    
    /// <summary>
    /// Reloads the panel from the document. Unlike InitializeLightingBackground it leaves
    /// m_bEnableOnChange as it is, so the control updates here run their handlers when it is true.
    /// </summary>
    private void ResetSunControls(ref CFlamingoNXtArDoc doc)
    {
      InitSunControls(ref doc);

      Manual.Checked = m_bManual;

      if (m_Year == -1)
        m_Year = Date.Value.Year;

      int iMonth;
      int iDay;
      DayOfYear_To_MMDD(m_DayOfYear, out iMonth, out iDay);
      // With change handling on, each of these setters runs its handler, which writes the same
      // value back to the active document's sun.
      Date.Value = new DateTime(Date.Value.Year, iMonth, iDay);

      Latitude.Value = Util.ClampDecimal(m_Latitude);
      Longitude.Value = Util.ClampDecimal(m_Longitude);
      TimeZone.Value = Util.ClampDecimal(m_TimeZone);
      DaylightTime.Checked = m_Daylight;
      SynchMapControls();

      int min = m_Minutes % 60;
      int hour = m_Minutes / 60;
      Time.Value = new DateTime(2000, 1, 1, hour, min, 0);
      TimeTrackBar.Value = m_Minutes;

      if (m_bManual)
      {
        buttonAzimuth.Azimuth = m_ManualAz;
        buttonAltitude.Altitude = m_ManualAlt;
      }
      else
      {
        CalcSunAngles(ref doc);
      }

      MArSun sun = (doc != null) ? doc.Sun : null;
      Intensity.Value = Util.ClampDecimal(sun != null ? sun.Intensity : 0.0f);
      AutoSkyIntensity.Value = Util.ClampDecimal(doc != null ? doc.SkyIntensity : 0.0f);
      Cloudiness.Value = Util.ClampDecimal(sun != null ? sun.Cloudiness : 0.0f);
      comboBoxChannel.SelectedIndex = (sun == null ? -1 : sun.Channel);
      comboBoxSkyChannel.SelectedIndex = (doc.SkyChannel);

      SunFormEnableControls();
    }

    /// <summary>
    /// Maps a one-based day of year to month and day, using the non-leap month table. Example: day
    /// 60 becomes zero-based 59. That passes January (31) and February (total 59), so the result is
    /// March 1. Day 0 gives January 1, and any day past 365 gives December 31.
    /// </summary>
    protected void DayOfYear_To_MMDD(int iDayOfYear, out int iMonth, out int iDay)
    {
      iDayOfYear--;

      int iTotalDays = 0;
      int iLocalMonth = 0;

      // The loop stops at the first month whose running end passes the zero-based day; iTotalDays
      // then holds the days before that month.
      for (; iLocalMonth < 12; iLocalMonth++)
      {
        if (iDayOfYear < iTotalDays + m_MonthTable[iLocalMonth])
        {
          break;
        }

        iTotalDays += m_MonthTable[iLocalMonth];
      }

      // If the loop runs through all 12 months, iLocalMonth is 12 and the month is clamped from 13
      // to 12.
      iMonth = Math.Max(1, Math.Min(12, iLocalMonth + 1));
      iDay = (iDayOfYear - iTotalDays + 1);
      // Example: day 400 becomes zero-based 399, minus 365 gives 34, plus 1 gives 35, which is
      // clamped to 31.
      iDay = Math.Max(1, Math.Min(31, iDay));
    }
    
    /// <summary>
    /// The solar angles are always recomputed, even in manual mode, but only shown when not manual.
    /// This keeps m_Azimuth and m_Altitude current, so Manual_CheckedChanged can copy them when
    /// switching to manual.
    /// </summary>
    protected void CalcSunAngles(ref CFlamingoNXtArDoc doc)
    {
      // Reads only fields, so callers must update the fields before calling.
      CalcSolarAngles();

      if (!m_bManual)
      {
        buttonAltitude.Altitude = m_Altitude;
        buttonAzimuth.Azimuth = m_Azimuth;
      }
    }

    /// <summary>
    /// Uses no control values, so it gives the same result whatever the panel shows.
    /// </summary>
    protected void CalcSolarAngles()
    {
      // The calculator writes the results straight into m_Azimuth and m_Altitude. Daylight saving
      // is passed as 1 or 0.
      Util.FlamingoNXt().Toolkit.SolarAngleCalculator(m_DayOfYear, m_Minutes,
                          m_Daylight ? 1 : 0, m_Latitude, m_Longitude, m_TimeZone,
                          ref m_Azimuth, ref m_Altitude);
    }

    /// <summary>
    /// Manual mode enables only the angle inputs, and computed mode enables only the place and time
    /// inputs. This reads Manual.Checked, so Manual must be set first.
    /// </summary>
    protected void SunFormEnableControls()
    {
      Azimuth.Enabled = Manual.Checked;
      labelAzimuth.Enabled = Manual.Checked;
      Altitude.Enabled = Manual.Checked;
      labelAltitude.Enabled = Manual.Checked;
      buttonAzimuth.Enabled = Manual.Checked;
      buttonAltitude.Enabled = Manual.Checked;

      Longitude.Enabled = !Manual.Checked;
      labelLongitude.Enabled = !Manual.Checked;
      Latitude.Enabled = !Manual.Checked;
      labelLatitude.Enabled = !Manual.Checked;
      // mapCtrl_PlaceChanged reads this Enabled state to tell manual mode apart.
      mapCtrl.Enabled = !Manual.Checked;
      comboBoxMap.Enabled = !Manual.Checked;
      labelNASA_URL.Enabled = !Manual.Checked;
      labelNASACredits.Enabled = !Manual.Checked;

      TimeZone.Enabled = !Manual.Checked;
      labelTimeZone.Enabled = !Manual.Checked;
      DaylightTime.Enabled = !Manual.Checked;
      Date.Enabled = !Manual.Checked;
      Time.Enabled = !Manual.Checked;
      labelTime.Enabled = !Manual.Checked;
      TimeTrackBar.Enabled = !Manual.Checked;
    }

    /// <summary>
    /// Returns the active document only when change handling is on, and null while the panel is
    /// loading its values.
    /// </summary>
    private CFlamingoNXtArDoc OnChangeEnabled()
    {
      if (m_bEnableOnChange)
        return (Util.ActiveDoc());

      return (null);
    }

    private void DoPostChange(CFlamingoNXtArDoc doc)
    {
      if (LightingBackground != null)
      {
        LightingBackground.PostValueChanged(doc, true);
      }
    }

    private void Manual_CheckedChanged(object sender, EventArgs e)
    {
      CFlamingoNXtArDoc doc = OnChangeEnabled();

      if (doc != null)
      {
        // The field changes before CalcSunAngles runs, which decides whether the computed angles
        // reach the dials.
        m_bManual = Manual.Checked;

        // Bit 0 of Sun.Flags is the manual flag (see InitSunControls). It is set first, so the
        // manual angles written below stay.
        if (doc.Sun != null)
          doc.Sun.Flags = m_bManual ? (doc.Sun.Flags | 1) : (doc.Sun.Flags & ~1);

        if (m_bManual)
        {
          // On the first switch to manual after a sync request, the manual angles start from the
          // last computed sun position. The request is then cleared, so later switches keep the
          // user's own manual angles.
          if (doc.SyncManualSunSettings)
          {
            m_ManualAz = m_Azimuth;
            m_ManualAlt = m_Altitude;

            if (doc.Sun != null)
            {
              doc.Sun.Azimuth = m_Azimuth;
              doc.Sun.Altitude = m_Altitude;
            }

            doc.SyncManualSunSettings = false;
          }

          buttonAzimuth.Azimuth = m_ManualAz;
          buttonAltitude.Altitude = m_ManualAlt;
        }

        // Enabled states are switched before the angles are recomputed. In computed mode
        // CalcSunAngles then puts the solar angles on the dials.
        SunFormEnableControls();

        CalcSunAngles(ref doc);

        if (doc.Sun != null)
        {
          // Without a sun, only the panel's fields and controls change; the document is not marked
          // modified.
          doc.Sun.Init();
          doc.SetRhinoDocModifiedFlag(true);
        }
      }
    }

    /// <summary>
    /// The Azimuth and Altitude boxes (and their dials) place the sun only while it is manual.
    /// </summary>
    private void Angle_ValueChanged(object sender, EventArgs e)
    {
      CFlamingoNXtArDoc doc = OnChangeEnabled();

      if (doc != null && m_bManual && doc.Sun != null)
      {
        // Example: 90 in the Altitude box is stored as about 1.5708 radians in both m_ManualAlt
        // and Sun.Altitude.
        if (sender == Azimuth)
          doc.Sun.Azimuth = m_ManualAz = RMAUI_Util.DegreeToRadian(Decimal.ToSingle(Azimuth.Value));
        else
          doc.Sun.Altitude = m_ManualAlt = RMAUI_Util.DegreeToRadian(Decimal.ToSingle(Altitude.Value));
        doc.Sun.Init();
        doc.SetRhinoDocModifiedFlag(true);
      }
    }

    private void Date_ValueChanged(object sender, EventArgs e)
    {
      CFlamingoNXtArDoc doc = OnChangeEnabled();

      if (doc != null)
      {
        DateTime dt = Date.Value;

        // The day is counted as in the non-leap month table that DayOfYear_To_MMDD reads back, so
        // in a leap year a day after February counts one less; day 366 is then stored as 365.
        m_DayOfYear = Math.Min(365, dt.DayOfYear - ((DateTime.IsLeapYear(dt.Year) && dt.Month > 2) ? 1 : 0));

        if (doc.Sun != null)
        {
          // Stored zero-based, the inverse of the +1 in InitSunControls.
          doc.Sun.Date = m_DayOfYear - 1;
          doc.Sun.Init();
          doc.SetRhinoDocModifiedFlag(true);
        }

        // Recomputed from the fields, so it runs after m_DayOfYear is updated.
        CalcSunAngles(ref doc);
      }
    }

    private void Time_ValueChanged(object sender, EventArgs e)
    {
      CFlamingoNXtArDoc doc = OnChangeEnabled();

      if (doc != null)
      {
        // Keeps the handlers from acting on values this method sets itself.
        m_bEnableOnChange = false;

        DateTime dt = Time.Value;

        // Seconds are dropped, because the sun's time is kept in whole minutes.
        m_Minutes = (int)dt.TimeOfDay.TotalMinutes;
        // Example: 15:30:45 gives 930 minutes, and the slider moves to 930.
        TimeTrackBar.Value = m_Minutes;

        if (doc.Sun != null)
        {
          doc.Sun.Time = m_Minutes;
          doc.Sun.Init();
          doc.SetRhinoDocModifiedFlag(true);
        }

        CalcSunAngles(ref doc);

        // Set to true, not restored, because OnChangeEnabled returns a document only while the
        // flag is true.
        m_bEnableOnChange = true;
      }
    }

    /// <summary>
    /// Only the Time picker is updated here. Its ValueChanged handler then stores the minutes in
    /// the sun and recomputes the angles.
    /// </summary>
    private void TimeTrackBar_Scroll(object sender, EventArgs e)
    {
      CFlamingoNXtArDoc doc = OnChangeEnabled();

      if (doc != null)
      {
        m_Minutes = TimeTrackBar.Value;

        int min = m_Minutes % 60;
        int hour = m_Minutes / 60;
        // Example: the slider at 1439 gives hour 23 and minute 59.
        DateTime dt = new DateTime(2000, 1, 1, hour, min, 0);
        Time.Value = dt;
      }
    }

    /// <summary>
    /// Stores the box's value and recenters the map, then updates the sun and recomputes the
    /// angles. SynchMapControls runs with change handling off, so the map's own PlaceChanged does
    /// nothing here.
    /// </summary>
    private void Latitude_ValueChanged(object sender, EventArgs e)
    {
      CFlamingoNXtArDoc doc = OnChangeEnabled();

      if (doc != null)
      {
        m_Latitude = Decimal.ToSingle(Latitude.Value);
	      SynchMapControls();

        if (doc.Sun != null)
        {
          doc.Sun.Latitude = m_Latitude;
          doc.Sun.Init();
          doc.SetRhinoDocModifiedFlag(true);
        }

        CalcSunAngles(ref doc);
      }
    }

	  private void mapCtrl_PlaceChanged(object sender, EventArgs e)
	  {
		  CFlamingoNXtArDoc doc = OnChangeEnabled();

		  // The map is disabled in manual mode, so a place change arriving then leaves the stored
		  // location alone.
		  if ((doc != null) && mapCtrl.Enabled)
		  {
        // Setting Latitude and Longitude below would otherwise run their handlers. Those call
        // SynchMapControls, which moves the map again from within its own PlaceChanged event.
        m_bEnableOnChange = false;
			  // The map gives doubles; they are narrowed to float to match the fields and the sun.
			  m_Latitude = (float)mapCtrl.Latitude;
			  m_Longitude = (float)mapCtrl.Longitude;

        Latitude.Value = Util.ClampDecimal(m_Latitude);
        Longitude.Value = Util.ClampDecimal(m_Longitude);

			  if (doc.Sun != null)
			  {
				  doc.Sun.Longitude = m_Longitude;
				  doc.Sun.Latitude = m_Latitude;
				  doc.Sun.Init();
				  doc.SetRhinoDocModifiedFlag(true);
			  }

			  CalcSunAngles(ref doc);
        // Valid as true because a document is only returned while the flag is true.
        m_bEnableOnChange = true;
      }
	  }

    /// <summary>
    /// Mirrors Latitude_ValueChanged for longitude, including the map sync before the sun update.
    /// </summary>
    private void Longitude_ValueChanged(object sender, EventArgs e)
    {
      CFlamingoNXtArDoc doc = OnChangeEnabled();

      if (doc != null)
      {
        m_Longitude = Decimal.ToSingle(Longitude.Value);
	      SynchMapControls();

        if (doc.Sun != null)
        {
          doc.Sun.Longitude = m_Longitude;
          doc.Sun.Init();
          doc.SetRhinoDocModifiedFlag(true);
        }

        CalcSunAngles(ref doc);
      }
    }

    /// <summary>
    /// The time zone, in hours, changes the sun only through the recomputed angles and the stored
    /// Sun.TimeZone.
    /// </summary>
    private void TimeZone_ValueChanged(object sender, EventArgs e)
    {
      CFlamingoNXtArDoc doc = OnChangeEnabled();

      if (doc != null)
      {
        m_TimeZone = Decimal.ToSingle(TimeZone.Value);

        if (doc.Sun != null)
        {
          doc.Sun.TimeZone = m_TimeZone;
          doc.Sun.Init();
          doc.SetRhinoDocModifiedFlag(true);
        }

        CalcSunAngles(ref doc);
      }
    }

    /// <summary>
    /// The calculator receives this flag as 1 or 0 on the next CalcSunAngles.
    /// </summary>
    private void DaylightTime_CheckedChanged(object sender, EventArgs e)
    {
      CFlamingoNXtArDoc doc = OnChangeEnabled();

      if (doc != null)
      {
        m_Daylight = DaylightTime.Checked;

        if (doc.Sun != null)
        {
          doc.Sun.DaylightTime = m_Daylight;
          doc.Sun.Init();
          doc.SetRhinoDocModifiedFlag(true);
        }

        CalcSunAngles(ref doc);
      }
    }

    /// <summary>
    /// Cloudiness is not a calculator input, so the angles are not recomputed. Without a sun the
    /// change is dropped.
    /// </summary>
    private void Cloudiness_ValueChanged(object sender, EventArgs e)
    {
      CFlamingoNXtArDoc doc = OnChangeEnabled();

      if (doc != null)
      {
        if (doc.Sun != null)
        {
          doc.Sun.Cloudiness = Decimal.ToSingle(Cloudiness.Value);
          doc.Sun.Init();
          doc.SetRhinoDocModifiedFlag(true);
        }
      }
    }

    /// <summary>
    /// Like Cloudiness_ValueChanged, this writes only to the sun, and only when one exists.
    /// </summary>
    private void Intensity_ValueChanged(object sender, EventArgs e)
    {
      CFlamingoNXtArDoc doc = OnChangeEnabled();

      if (doc != null)
      {
        if (doc.Sun != null)
        {
          doc.Sun.Intensity = Decimal.ToSingle(Intensity.Value);
          doc.Sun.Init();
          doc.SetRhinoDocModifiedFlag(true);
        }
      }
    }

    /// <summary>
    /// Sky intensity belongs to the document, so it is stored even without a sun and needs no
    /// Sun.Init.
    /// </summary>
    private void AutoSkyIntensity_ValueChanged(object sender, EventArgs e)
    {
      CFlamingoNXtArDoc doc = OnChangeEnabled();

      if (doc != null)
      {
        doc.SkyIntensity = Decimal.ToSingle(AutoSkyIntensity.Value);
        doc.SetRhinoDocModifiedFlag(true);
      }
    }

    private void comboBoxChannel_SelectedIndexChanged(object sender, EventArgs e)
    {
      CFlamingoNXtArDoc doc = OnChangeEnabled();

      if (doc != null)
      {
        if (doc.Sun != null)
        {
          // There are 8 channel entries, so the index is kept to 0 to 7. No selection (-1) becomes
          // channel 0.
          int new_channel = Math.Max(0, Math.Min(7, comboBoxChannel.SelectedIndex));

          // Picking the channel that is already set does not mark the document as changed.
          if (doc.Sun.Channel != new_channel)
          {
            // Besides the document's modified flag, this also sets the light flags in
            // ModifiedFlags.
            doc.Sun.Channel = new_channel;
            doc.Sun.Init();
            doc.SetRhinoDocModifiedFlag(true);
            doc.ModifiedFlags.SetLightFlags(true);
            doc.ModifiedFlags.SetLightFlags(true);
          }
        }
      }
    }

    private void comboBoxSkyChannel_SelectedIndexChanged(object sender, EventArgs e)
    {
      CFlamingoNXtArDoc doc = OnChangeEnabled();

      if (doc != null)
      {
        // Uses the same 0 to 7 clamp as the sun channel, but needs no sun because the value is
        // kept on the document.
        int new_channel = Math.Max(0, Math.Min(7, comboBoxSkyChannel.SelectedIndex));

        if (doc.SkyChannel != new_channel)
        {
          doc.SkyChannel = new_channel;
          doc.SetRhinoDocModifiedFlag(true);
          doc.ModifiedFlags.SetLightFlags(true);
          doc.ModifiedFlags.SetLightFlags(true);
        }
      }
    }
  }
}
