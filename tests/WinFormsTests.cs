/*
 * Exercises the WinForms helper library through xUnit facts: vector and colour arithmetic,
 * sun-position maths, city lookup, value clamping, and the custom controls' editing, mouse
 * handling, resources and painting. Control tests reach protected members through reflection.
 * KeyUp sends raw key messages, Mouse replays press, release and drag events, and Paint renders a
 * control into a bitmap so pixels can be checked. Each fact builds its own controls, so no state
 * is shared between them.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using MIROZO.WinForms;
using MIROZO.WinForms.RDK;
using Xunit;

public class WinFormsTests
{
    [Fact]
    public void VectorRotatesClockwiseOnScreenAndMeasuresAngles()
    {
        // (0, -1) points up in screen coordinates, where y grows downward, so a quarter turn that
        // lands on (1, 0) is clockwise on screen.
        var up = new RMAUI2dVector(0, -1);
        up.Rotate(Math.PI / 2);
        Assert.Equal(1.0, up.x, 9);
        Assert.Equal(0.0, up.y, 9);

        // The first point minus the second gives (3, 4), which has length 5 and unitizes to (0.6,
        // 0.8).
        var v = RMAUI2dVector.SubtractPoints(new PointF(13, 14), new PointF(10, 10));
        Assert.Equal(5.0, v.Length(), 9);
        v.Unitize();
        Assert.Equal(1.0, v.Length(), 9);
        // Tracing the numbers: 2 * (0.6, 0.8) + (1, 3) = (2.2, 4.6), and the negated vector added
        // to the origin is (-0.6, -0.8).
        PointF p = (v * 2).PlusPoint(new PointF(1, 3)), q = (-v).PlusPoint(PointF.Empty);
        Assert.Equal(new[] { 2.2f, 4.6f, -0.6f, -0.8f }, new[] { p.X, p.Y, q.X, q.Y });
        Assert.Equal(0.6, v * new RMAUI2dVector(1, 0), 9);

        var x = new RMAUI2dVector(1, 0);
        var y = new RMAUI2dVector(0, 1);
        Assert.Equal(Math.PI / 2, RMAUI2dVector.VectorAngle(x, y, false), 9);
        // The flag asks for the other way round the circle, PI/2 becoming 2*PI - PI/2; swapping
        // the arguments gives the same 1.5*PI.
        Assert.Equal(Math.PI * 1.5, RMAUI2dVector.VectorAngle(x, y, true), 9);
        Assert.Equal(Math.PI * 1.5, RMAUI2dVector.VectorAngle(y, x, false), 9);
        var r = new RMAUI2dVector(x);
        // Rotating x by its own measured angle to (-1, -1) must land on that direction's unit
        // vector, so Rotate and VectorAngle turn the same way.
        r.Rotate(RMAUI2dVector.VectorAngle(x, new RMAUI2dVector(-1, -1), false));
        Assert.Equal(-Math.Sqrt(0.5), r.x, 9);
        Assert.Equal(-Math.Sqrt(0.5), r.y, 9);
    }

    [Fact]
    public void ColorConvertsBetweenRgbAndHsv()
    {
        var red = new RMAUIOnColor(1, 0, 0);
        Assert.Equal(0.0, red.Hue, 9);
        Assert.Equal(1.0, red.Saturation, 9);
        Assert.Equal(1.0, red.Value, 9);
        // Hue is in radians, so pure green sits a third of the way round at 2*PI/3.
        Assert.Equal(2 * Math.PI / 3, new RMAUIOnColor(0, 1, 0).Hue, 9);
        Assert.Equal(0.0, new RMAUIOnColor(0.5, 0.5, 0.5).Saturation, 9);

        var c = new RMAUIOnColor();
        // A value of 0.5 on the blue hue gives 127.5, which is expected as 128 on the integer
        // channel.
        c.SetHSV(4 * Math.PI / 3, 1, 0.5);
        Assert.Equal(new[] { 0, 0, 128 }, new[] { c.Red, c.Green, c.Blue });

        var odd = new RMAUIOnColor(0.2, 0.7, 0.4);
        c.SetHSV(odd.Hue, odd.Saturation, odd.Value);
        Assert.Equal(0.2, c.FractionRed, 9);
        Assert.Equal(0.7, c.FractionGreen, 9);
        Assert.Equal(0.4, c.FractionBlue, 9);

        float r, g, b;
        // Converting to float channels and back must return the same ARGB value.
        RMAUI_Util.ColorToRGB(Color.FromArgb(255, 51, 0), out r, out g, out b);
        Assert.Equal(Color.FromArgb(255, 51, 0).ToArgb(), RMAUI_Util.ColorFromRGB(r, g, b).ToArgb());
    }

    [Fact]
    public void SunHelpersAndSunPosition()
    {
        // Unwind wraps degrees into [0, 360): -30 becomes 330 and 720 becomes 0.
        Assert.Equal(330.0, CLBPSunHelpers.Unwind(-30), 9);
        Assert.Equal(0.0, CLBPSunHelpers.Unwind(720), 9);
        Assert.Equal(0.5, CLBPSunHelpers.Sin(30), 9);
        Assert.Equal(45.0, CLBPSunHelpers.ArcTan2(1, 1), 9);
        Assert.Equal(90.0, CLBPSunHelpers.ArcSin(1), 9);
        // Int keeps the whole part of the value and Frac keeps the rest, 0.75 here.
        Assert.Equal(2451545.0, CLBPSunHelpers.Int(2451545.75));
        Assert.Equal(0.75, CLBPSunHelpers.Frac(2451545.75), 9);
        // 2000 is divisible by 400 and is a leap year; 1900 is divisible by 100 but not by 400, so
        // it is not.
        Assert.True(CLBPSunHelpers.IsLeapYear(2000) && CLBPSunHelpers.IsLeapYear(2024));
        Assert.False(CLBPSunHelpers.IsLeapYear(1900) || CLBPSunHelpers.IsLeapYear(2023));
        Assert.Equal(23.44, CLBPSunHelpers.ArcSin(CLBPSunHelpers.SinObliquity), 2);
        Assert.Equal(1.0, CLBPSunHelpers.SinObliquity * CLBPSunHelpers.SinObliquity + CLBPSunHelpers.CosObliquity * CLBPSunHelpers.CosObliquity, 9);

        // Seattle near solar noon: high in the south in June, low in December, below the horizon at midnight.
        var sun = new CLBPSun();
        Assert.True(sun.SetLatitude(47.6064) && sun.SetLongitude(-122.3308) && sun.SetTimeZoneHours(-8));
        // Time zone -8 with 60 minutes of daylight saving puts 13:00 local at 12:00 standard time,
        // near solar noon.
        Assert.True(sun.SetDaylightSavingMinutes(60) && sun.SetLocalDateTime(2020, 6, 21, 13.0));
        // The range brackets 90 - 47.6 + 23.44, about 65.8 degrees, the noon altitude at the June
        // solstice.
        Assert.InRange(sun.Altitude, 64.0, 67.0);
        Assert.InRange(sun.Azimuth, 170.0, 190.0);
        Assert.InRange(sun.FastAltitude, sun.Altitude - 1, sun.Altitude + 1);
        int year, month, day; double hours;
        sun.LocalDateTime(out year, out month, out day, out hours);
        Assert.Equal(new[] { 2020, 6, 21, 13 }, new[] { year, month, day, (int)Math.Round(hours) });
        // Its return value is not checked here; it turns off the daylight-saving hour before the
        // December readings.
        sun.SetDaylightSavingMinutes(0);
        sun.SetLocalDateTime(2020, 12, 21, 12.0);
        // The range brackets 90 - 47.6 - 23.44, about 19 degrees, the noon altitude at the
        // December solstice.
        Assert.InRange(sun.Altitude, 15.0, 20.0);
        sun.SetLocalDateTime(2020, 12, 21, 0.0);
        Assert.True(sun.Altitude < -40.0);
    }

    [Fact]
    public void NearestCityIsFoundFromTheList()
    {
        Assert.StartsWith("Seattle", CRhRdkCity.FindNearest(47.5, -122.0).Name);
        Assert.StartsWith("London", CRhRdkCity.FindNearest(51.4, 0.0).Name);
        Assert.StartsWith("Sydney", CRhRdkCity.FindNearest(-33.9, 151.0).Name);
        CRhRdkCity harare = CRhRdkCity.FindNearest(-17.8, 31.0);
        Assert.StartsWith("Harare", harare.Name);
        // The nearest city also carries its time zone, 2 hours for Harare.
        Assert.Equal(2.0, harare.TimeZone);
    }

    [Fact]
    public void ValuesAreClampedBeforeTheyReachAControl()
    {
        // NaN maps to zero, and magnitudes beyond decimal's range go to decimal.MaxValue or
        // decimal.MinValue.
        Assert.Equal(0m, RMAUI_Util.ClampDecimal(float.NaN));
        Assert.Equal(decimal.MaxValue, RMAUI_Util.ClampDecimal(1e30f));
        Assert.Equal(decimal.MinValue, RMAUI_Util.ClampDecimal(-1e30));
        Assert.Equal(1.5m, RMAUI_Util.ClampDecimal(1.5f));
        // Channels are clamped to [0, 1] before scaling, so 1.5 gives 255 and -1 gives 0.
        Assert.Equal(255, RMAUI_Util.ColorFromRGB(1.5f, -1f, 0.5f).R);
        Assert.Equal(0, RMAUI_Util.ColorFromRGB(1.5f, -1f, 0.5f).G);
        // Halves round away from zero here; Math.Round's default would give 2.
        Assert.Equal(3, RMAUI_Util.Round(2.5));
        Assert.Equal(90f, RMAUI_Util.RadianToDegree((float)Math.PI / 2), 4);

        var box = new NumericUpDown();
        // A start value of 500, outside [-180, 180], ends up at the maximum, and
        // SetNumericUpDownValue clamps -999 to the minimum.
        RMAUI_Util.InitNumericUpDownControl(box, -180, 180, 500.0);
        Assert.Equal(180m, box.Value);
        RMAUI_Util.SetNumericUpDownValue(box, -999);
        Assert.Equal(-180m, box.Value);

        var alt = new AltitudeDisplayButton();
        var buddy = new NumericUpDown();
        alt.SetBuddy(buddy);
        // The altitude is kept in radians and limited to PI/2, while the buddy box shows the same
        // value in degrees.
        alt.Altitude = 2.0f;
        Assert.Equal(Math.PI / 2, alt.Altitude, 5);
        Assert.Equal(90.0, (double)buddy.Value, 3);
        // Editing the buddy feeds back into the button: -30 degrees reads as -PI/6 radians.
        buddy.Value = -30;
        Assert.Equal(-Math.PI / 6, alt.Altitude, 5);
    }

    [Fact]
    public void GridListNumberEditorKeepsTheNumberTyped()
    {
        var grid = new RMAUIGridListView { Parent = new Form() };
        grid.Columns.Add("Value");
        grid.Items.Add("640");
        // The numeric editor opens on item 0, column 0; EndEditing(true) writes its text back into
        // the cell.
        grid.GridList_StartEditing(grid.GridList_EditNumericUpDown, grid.Items[0], 0);
        grid.GridList_EditNumericUpDown.Text = "-3.5";
        grid.GridList_EndEditing(true);
        Assert.Equal(-3.5m, decimal.Parse(grid.Items[0].Text));
    }

    [Fact]
    public void GridListEditorsEndOnEscapeReleasedNotOnEight()
    {
        var grid = new RMAUIGridListView { Parent = new Form() };
        grid.Columns.Add("Value");
        grid.Items.Add("640");
        grid.GridList_EditComboBox.Items.AddRange(new object[] { "640", "720" });
        foreach (Control editor in new Control[] { grid.GridList_EditTextBox, grid.GridList_EditComboBox, grid.GridList_EditNumericUpDown })
        {
            // Releasing 8 (scan code 0x09) leaves the edit open; releasing Escape (0x01) discards it.
            grid.GridList_StartEditing(editor, grid.Items[0], 0);
            editor.Text = "720";
            // 0x0101 is WM_KEYUP. In this lParam, bits 16 to 23 hold the scan code, the top two
            // bits mark a key release, and the low word is a repeat count of 1.
            KeyUp(editor, 0xC0090001);
            KeyUp(editor, 0xC0010001);
            grid.GridList_EndEditing(true);
            // Escape undid the edit, so committing afterwards leaves the old text.
            Assert.Equal("640", grid.Items[0].Text);

            grid.GridList_StartEditing(editor, grid.Items[0], 0);
            editor.Text = "720";
            KeyUp(editor, 0xC0090001);
            grid.GridList_EndEditing(true);
            Assert.Equal(720m, decimal.Parse(grid.Items[0].Text));
            // Puts the cell back to its starting text so the next editor starts from the same
            // state.
            grid.Items[0].Text = "640";
        }
    }

    static void KeyUp(Control c, long lParam)
    {
        // Reading Handle creates the window if needed, so the message carries a real handle.
        Protected(c, "WndProc", Message.Create(c.Handle, 0x0101, IntPtr.Zero, new IntPtr(lParam)));
    }

    /// <summary>Runs the protected Control method named (its override, if any) with one argument.</summary>
    static void Protected(Control c, string method, object argument)
    {
        // The method is looked up on Control, but Invoke dispatches virtually, so a control's
        // override runs.
        typeof(Control).GetMethod(method, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(c, new[] { argument });
    }

    /// <summary>Presses the left button at (x0, y0), then moves to (x1, y1) or, with no move, releases it there.</summary>
    static void Mouse(Control c, int x0, int y0, int? x1 = null, int? y1 = null)
    {
        Protected(c, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, x0, y0, 0));
        // With no target point, the button goes down and up in one place, a click. Otherwise the
        // button is still held when the move arrives, as in a drag.
        if (x1 == null)
            Protected(c, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, x0, y0, 0));
        else
            Protected(c, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, x1.Value, y1.Value, 0));
    }

    [Fact]
    public void ExpandablePanelCaptionClickCollapsesAfterAResize()
    {
        var tab = new RMAUIExpandableTabCtrlPanelTab { Height = 200 };
        tab.RMAUI_Expanded = false;
        tab.RMAUI_Expanded = true;
        // Collapsing and re-expanding, then resizing, checks that a caption click still collapses
        // using the new height.
        tab.Height = 150;
        Mouse(tab, 5, 5);
        Assert.False(tab.RMAUI_Expanded);
        // Collapsed, the tab is exactly as tall as its caption.
        Assert.Equal(tab.TabCaptionRectangle.Height, tab.Height);
        Mouse(tab, 5, 5);
        Assert.True(tab.RMAUI_Expanded);
    }

    [Fact]
    public void ResourcesLoadUnderTheNamesTheControlsAsk()
    {
        using (var s = RMAUI_Util.GetEmbeddedResourceStream("res.NumericUpDownTrack.cur"))
            Assert.True(s != null && s.Length > 0);

        var map = new CRhRdkMapCtrl();
        // The map's background image is twice as wide as it is tall.
        Assert.Equal(2 * map.BackgroundImage.Height, map.BackgroundImage.Width);

        var expand = new ExpandPanelButton();
        Image collapsed = expand.Image;
        expand.Expanded = true;
        Assert.NotNull(collapsed);
        // Expanding swaps in a different image object than the collapsed one.
        Assert.NotSame(collapsed, expand.Image);

        // The colour control lays itself out from its .resx: a 5 x 4 table with labelled fields.
        var color = new RMAUIColorControl();
        var table = color.Controls.OfType<TableLayoutPanel>().Single();
        Assert.Equal(5, table.ColumnCount);
        // The labels are sorted before comparing, so their layout order does not matter.
        Assert.Equal(new[] { "B:", "G:", "H:", "R:", "S:", "V:" }, table.Controls.OfType<Label>().Select(l => l.Text).OrderBy(t => t));
        color.SetRGB(1f, 0f, 0f);
        Assert.Equal(Color.Red.ToArgb(), color.GetColor().ToArgb());
    }

    static Bitmap Paint(Control c)
    {
        // The caller owns the returned bitmap and disposes it.
        var bmp = new Bitmap(c.Width, c.Height);
        c.DrawToBitmap(bmp, new Rectangle(Point.Empty, c.Size));
        return bmp;
    }

    [Fact]
    public void AzimuthDialShadesTheViewConeBetweenItsLines()
    {
        // Without the Y axis as base, angles turn clockwise: the cone from 0 to PI/2 is the upper right quarter.
        var az = new AzDisplayButton { Size = new Size(100, 100), DrawGrid = false, UseYAxisAsBase = false, Azimuth = (float)Math.PI };
        az.ViewStart = 0;
        az.ViewEnd = (float)Math.PI / 2;
        using (Bitmap bmp = Paint(az))
            Assert.True(bmp.GetPixel(79, 21).R > bmp.GetPixel(21, 21).R + 10);
    }

    [Fact]
    public void BackgroundImageIsPaintedDraggedAndTiled()
    {
        // The scene is the middle third of a 301 x 301 control: 100 to 200 both ways.
        var blue = new Bitmap(100, 100);
        using (Graphics g = Graphics.FromImage(blue))
            g.Clear(Color.Blue);
        var image = new RMAUIBackgroundImageUserControl { Size = new Size(301, 301), BitmapToPlace = blue };
        using (Bitmap bmp = Paint(image))
            Assert.Equal(Color.Blue.ToArgb(), bmp.GetPixel(150, 150).ToArgb());

        // Only the bottom edge moves: top stays 100 and bottom follows the pointer from 200 to
        // 230.
        Mouse(image, 150, 200, 150, 230);  // the bottom border, 30 pixels down
        Assert.Equal(new[] { 100f, 230f }, new[] { image.ImageRectangle.Top, image.ImageRectangle.Bottom });

        // A one pixel tall control gives an empty picture; painting its tiles must still end.
        var tiles = new Thread(() => Paint(new RMAUIBackgroundImageUserControl { Size = new Size(100, 1), TileImage = true }).Dispose()) { IsBackground = true };
        tiles.Start();
        Assert.True(tiles.Join(10000));
    }

    [Fact]
    public void ImageWidthFlagsCanBeDragged()
    {
        // Dial centre (55, 55); the start flag sits half the width angle clockwise from the top,
        // its triangle centred near (80, 13). Dragging it to 1 radian widens the angle to 1.5.
        var width = new ImageWidthButton { Padding = Padding.Empty, Size = new Size(110, 110), WidthAngle = 1.0f };
        Mouse(width, 80, 13, 89, 33);
        // The flag moves about half a radian out from its starting place, widening the angle to
        // about 1.5.
        Assert.InRange(width.WidthAngle, 1.4f, 1.6f);
    }

    [Fact]
    public void ColorWheelShrunkToNoWidthStillTakesAColor()
    {
        var wheel = new RMAUIColorWheel { Size = new Size(50, 50) };
        // CreateControl builds the handle at 50 x 50 first, so the later width of 0 is a resize of
        // a live control.
        wheel.CreateControl();
        wheel.Width = 0;
        wheel.SetRGB(1.0, 0.0, 0.0);
        Assert.Equal(Color.Red.ToArgb(), wheel.GetColor().ToArgb());
    }
}
