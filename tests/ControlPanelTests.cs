/*
 * Exercises the Flamingo control panel command and the sky page of its lighting background
 * control, reading every result back from the active document's sun, flags and dock bar. Run
 * executes the command with the given command-line input and reports whether the dock bar is
 * visible afterwards. NewSkyPage makes a fresh context and lets a test preset the sun before the
 * page is initialised from the document, so the page loads those values. The tests then set named
 * child controls and check the sun, the modified flags and the page's other controls. Building a
 * second page on the same document checks that a value survives being shown again.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ArNxtToolkit;
using FlamingoNXtNet;
using FlamingoNXtNet.Commands;
using MIROZO.Rhino;
using MIROZO.UI;
using MIROZO.WinForms;
using MIROZO.WinForms.RDK;
using Xunit;

public class ControlPanelTests
{
  /// <summary>
  /// The command must succeed before visibility is read, so a failing run shows up as this
  /// assertion and not as a wrong visibility.
  /// </summary>
  static bool Run(string input)
  {
    Assert.Equal(IRhinoCommand.result.success, new CCommandFlamingoNXtControlPanel().FlamingoRunCommand(TestHost.NewContext(input)));
    return MRhinoDockBarManager.IsDockBarVisible(FlamingoNXtDockBar.ID());
  }

  [Fact]
  public void ControlPanelShowsHidesAndTogglesTheDockBarWithTheSkyPage()
  {
    Assert.NotNull(TestHost.App);
    // The application's DockBar must be the very instance the dock bar manager finds under the
    // Flamingo ID.
    Assert.Same(CFlamingoNXtNetApp.DockBar, MRhinoDockBarManager.FindDockBar(FlamingoNXtDockBar.ID()));
    Assert.True(Run("_Show"));
    // The dock bar's content is a TabControl, and the control on its first tab page must be the
    // lighting background control.
    Assert.IsType<FlamingoNXtUserControlLightingBackground>(((TabControl)((MRhinoUiDockBar)CFlamingoNXtNetApp.DockBar).Content).TabPages[0].Controls[0]);
    // Toggle hides a visible bar, the next Toggle shows it again, and Hide leaves it hidden.
    Assert.False(Run("_Toggle"));
    Assert.True(Run("_Toggle"));
    Assert.False(Run("_Hide"));
  }

  /// <summary>
  /// setup runs on doc.Sun before InitializeLightingBackground, so whatever it sets is what the
  /// page loads.
  /// </summary>
  static FlamingoNXtUserControlLightingBackgroundSky NewSkyPage(out CFlamingoNXtArDoc doc, Action<MArSun> setup = null)
  {
    TestHost.NewContext();
    doc = Util.ActiveDoc();
    // With no setup, the page loads the fresh document's own sun.
    setup?.Invoke(doc.Sun);
    var sky = new FlamingoNXtUserControlLightingBackground().Sky;
    sky.InitializeLightingBackground(doc, 0);
    return sky;
  }

  /// <summary>
  /// Recomputes azimuth and altitude from the sun's date, time, daylight flag, location and time
  /// zone with the toolkit's calculator, and expects the stored angles to match to 4 decimals. The
  /// date is passed as sun.Date + 1, while the sun's own day is zero-based.
  /// </summary>
  static void AssertSunAtComputedPosition(MArSun sun)
  {
    float az = 0, alt = 0;
    Util.Toolkit().SolarAngleCalculator(sun.Date + 1, sun.Time, sun.DaylightTime ? 1 : 0, sun.Latitude, sun.Longitude, sun.TimeZone, ref az, ref alt);
    Assert.Equal(az, sun.Azimuth, 4);
    Assert.Equal(alt, sun.Altitude, 4);
  }

  [Fact]
  public void SkyPageWritesAPickedCityDateAndTimeIntoTheDocumentsSun()
  {
    CFlamingoNXtArDoc doc;
    var sky = NewSkyPage(out doc);
    MArSun sun = doc.Sun;
    Assert.False(doc.RhinoDoc.IsModified());

    // Single requires exactly one city whose name starts with "Sydney".
    CRhRdkCity sydney = CRhRdkCity.Cities.Single(c => c.Name.StartsWith("Sydney"));
    ((RhRdkCityComboBox)sky.Controls["comboBoxMap"]).SelectedCity = sydney;
    // The sun is compared to 3 decimals, and the Latitude box's decimal value to 2.
    Assert.Equal((float)sydney.Latitude, sun.Latitude, 3);
    Assert.Equal((float)sydney.Longitude, sun.Longitude, 3);
    Assert.Equal((float)sydney.Latitude, (float)((NumericUpDown)sky.Controls["Latitude"]).Value, 2);
    // The document was unmodified right after loading, so picking the city is what marks it
    // modified.
    Assert.True(doc.RhinoDoc.IsModified());

    ((DateTimePicker)sky.Controls["Date"]).Value = new DateTime(2021, 12, 21);
    // 21 December is day 355 of 2021, and the sun stores it zero-based as 354.
    Assert.Equal(354, sun.Date);
    ((DateTimePicker)sky.Controls["Time"]).Value = new DateTime(2000, 1, 1, 9, 30, 0);
    // The time is stored in minutes after midnight: 9 × 60 + 30 = 570. The track bar uses the same
    // scale.
    Assert.Equal(570, sun.Time);
    Assert.Equal(570, ((TrackBar)sky.Controls["TimeTrackBar"]).Value);
    ((NumericUpDown)sky.Controls["TimeZone"]).Value = 10;
    Assert.Equal(10f, sun.TimeZone);
    AssertSunAtComputedPosition(sun);
    // Altitude is in radians here, so 0.5 is about 29 degrees above the horizon.
    Assert.True(sun.Altitude > 0.5f); // a December morning in the southern summer
  }

  [Fact]
  public void SkyPageTickedManualStaysManualWhenShownAgain()
  {
    // The Manual tick is stored in the document, because a second page built on the same document
    // loads it ticked.
    CFlamingoNXtArDoc doc;
    ((CheckBox)NewSkyPage(out doc).Controls["Manual"]).Checked = true;
    var again = new FlamingoNXtUserControlLightingBackground().Sky;
    again.InitializeLightingBackground(doc, 0);
    Assert.True(((CheckBox)again.Controls["Manual"]).Checked);
  }

  [Fact]
  public void SkyPageWritesTheAnglesIntoTheSunOnlyWhileManual()
  {
    CFlamingoNXtArDoc doc;
    var sky = NewSkyPage(out doc);
    var azimuth = (NumericUpDown)sky.Controls["Azimuth"];
    float computed = doc.Sun.Azimuth;
    // With Manual off, typing an azimuth leaves the computed sun angle untouched.
    azimuth.Value = 10;
    Assert.Equal(computed, doc.Sun.Azimuth);
    ((CheckBox)sky.Controls["Manual"]).Checked = true;
    azimuth.Value = 100;
    ((NumericUpDown)sky.Controls["Altitude"]).Value = 20;
    // The boxes take degrees and the sun stores radians, so 100 degrees arrives as about 1.745.
    Assert.Equal(100.0, doc.Sun.Azimuth * 180 / Math.PI, 3);
    Assert.Equal(20.0, doc.Sun.Altitude * 180 / Math.PI, 3);
  }

  [Fact]
  public void SkyPageLoadsTheDaylightSavingBox()
  {
    CFlamingoNXtArDoc doc;
    // setup turns daylight saving on before the page loads, and the box must show it.
    Assert.True(((CheckBox)NewSkyPage(out doc, sun => sun.DaylightTime = true).Controls["DaylightTime"]).Checked);
  }

  [Fact]
  public void SkyPageKeepsADateAfterFebruaryOfALeapYear()
  {
    CFlamingoNXtArDoc doc;
    ((DateTimePicker)NewSkyPage(out doc).Controls["Date"]).Value = new DateTime(2024, 3, 1);
    // 1 March 2024 is stored as 59, the same day number as in a year without 29 February. Showing
    // the page again must still give 1 March.
    Assert.Equal(59, doc.Sun.Date);
    var again = new FlamingoNXtUserControlLightingBackground().Sky;
    again.InitializeLightingBackground(doc, 0);
    DateTime date = ((DateTimePicker)again.Controls["Date"]).Value;
    // Month and day are compared together, so a mismatch shows both values.
    Assert.Equal(new[] { 3, 1 }, new[] { date.Month, date.Day });
  }

  [Fact]
  public void SkyPageKeepsATypedLatitudeAndLongitude()
  {
    CFlamingoNXtArDoc doc;
    var sky = NewSkyPage(out doc);
    ((NumericUpDown)sky.Controls["Latitude"]).Value = 50.5m;
    ((NumericUpDown)sky.Controls["Longitude"]).Value = -100.25m;
    // 50.5 and −100.25 are exact in binary, so the floats can be compared without a tolerance.
    Assert.Equal(new[] { 50.5f, -100.25f }, new[] { doc.Sun.Latitude, doc.Sun.Longitude });
    Assert.Equal(50.5, ((CRhRdkMapCtrl)sky.Controls["mapCtrl"]).Latitude, 3);
    // The city box follows typed coordinates to the nearest known city.
    Assert.Same(CRhRdkCity.FindNearest(50.5, -100.25), ((RhRdkCityComboBox)sky.Controls["comboBoxMap"]).SelectedCity);
  }

  [Fact]
  public void SkyPageDialShowsAMorningSunEast()
  {
    CFlamingoNXtArDoc doc;
    var sky = NewSkyPage(out doc, sun => sun.Time = 8 * 60);
    // A separate 60 × 60 dial serves as the reference. Its protected OnMouseDown is called through
    // reflection with a press at (59, 30), the middle of its right edge.
    var dial = new AzDisplayButton { Size = new System.Drawing.Size(60, 60) };
    // A press on the dial's right (east) edge gives the dial's own angle for east.
    typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dial, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 59, 30, 0) });
    // A sun preset to 8:00, which is 480 minutes, must put the page's dial within 0.8 either side
    // of that east reading.
    Assert.InRange(((AzDisplayButton)sky.Controls["buttonAzimuth"]).Azimuth, dial.Azimuth - 0.8f, dial.Azimuth + 0.8f);
  }

  [Fact]
  public void SkyPageLoadsTheSunsZeroBasedDayAndChangesChannelsOnlyWhenDifferent()
  {
    CFlamingoNXtArDoc doc;
    // 1439 minutes is 23:59, the last minute of the day.
    var sky = NewSkyPage(out doc, sun => { sun.Date = 59; sun.Time = 1439; });
    Assert.Equal(59, doc.Sun.Date);
    DateTime date = ((DateTimePicker)sky.Controls["Date"]).Value;
    Assert.Equal(new[] { 3, 1 }, new[] { date.Month, date.Day });
    Assert.Equal(new TimeSpan(23, 59, 0), ((DateTimePicker)sky.Controls["Time"]).Value.TimeOfDay);

    var channel = (ComboBox)sky.Controls["comboBoxChannel"];
    // The channel box offers 8 channels.
    Assert.Equal(8, channel.Items.Count);
    // Reselecting the channel the sun already has must not set LightModified.
    channel.SelectedIndex = doc.Sun.Channel;
    Assert.False(doc.ModifiedFlags.LightModified);
    // A different index is written to the sun and sets the flag.
    channel.SelectedIndex = 3;
    Assert.Equal(3, doc.Sun.Channel);
    Assert.True(doc.ModifiedFlags.LightModified);
    ((ComboBox)sky.Controls["comboBoxSkyChannel"]).SelectedIndex = 7;
    Assert.Equal(7, doc.SkyChannel);
  }
}
