/*
 * Builds a demo window that puts one instance of each library control into its own captioned group
 * box, stacked in a scrolling flow panel. The constructor creates and wires each control in turn,
 * and the small static helpers supply the layout panels, bitmaps and colour dialog it needs. Some
 * controls are tied to partners here, such as the city list to the map and the dial buttons to
 * their numeric boxes, so changing one side can be watched on the other.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MIROZO.WinForms;
using MIROZO.WinForms.RDK;

namespace MIROZO.WinForms.Example
{
    /// <summary>
    /// Shows every public control of the library on one form, each ready to use.
    /// </summary>
    public class ExampleForm : Form
    {
        /// <summary>
        /// Docked to fill the form and scrolling, so the form can stay at its fixed size however
        /// many groups Add puts in.
        /// </summary>
        FlowLayoutPanel m_Flow = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true };

        public ExampleForm()
        {
            Text = "MIROZO.WinForms example";
            ClientSize = new Size(1180, 760);
            Controls.Add(m_Flow);

            // Gives the library the colour-picker callback defined at the bottom of this class.
            // PickColor opens a standard colour dialog.
            RMAUI_Util.ColorPicker = PickColor;

            Add("Numeric up-down", new RMAUINumericUpDown { Maximum = 100, Value = 50, Width = 80 });
            Add("Colour control", new RMAUIColorControl());

            var grid = new RMAUIGridListView { Size = new Size(220, 110), GridList_DoubleClickToEdit = true };
            grid.Columns.Add("Name", 100);
            grid.Columns.Add("Value", 100);
            grid.Items.Add(new ListViewItem(new[] { "Width", "640" }));
            grid.Items.Add(new ListViewItem(new[] { "Height", "480" }));
            // When a cell reports a click, editing starts in the grid's own edit text box over
            // that item and sub-item.
            grid.GridList_SubItemClicked += (s, e) => grid.GridList_StartEditing(grid.GridList_EditTextBox, e.Item, e.SubItem);
            Add("Grid list view (double-click a cell)", grid);

            var tabs = new RMAUIExpandableTabCtrlPanel { Size = new Size(220, 160) };
            foreach (string name in new[] { "First", "Second" })
            {
                var tab = new RMAUIExpandableTabCtrlPanelTab { Width = 200 };
                tab.AddClientAreaUserControl(new CheckBox { Text = name + " option" }, name, true, false);
                tabs.AddTab(name, tab, true);
            }
            // Called once, after both tabs have been added.
            tabs.RecalcLayout();
            Add("Expandable tab panel", tabs);

            var check = new RMAUIBitmapCheckBox { Appearance = Appearance.Button };
            // Each button gets its own solid 24x24 swatch, and only then is SizeToBitmap called,
            // after the bitmap is in place.
            check.Helper.ButtonBitmap = Swatch(Color.SteelBlue);
            check.Helper.SizeToBitmap();
            var radio1 = new RMAUIBitmapRadioButton { Appearance = Appearance.Button, Checked = true };
            radio1.Helper.ButtonBitmap = Swatch(Color.IndianRed);
            radio1.Helper.SizeToBitmap();
            var radio2 = new RMAUIBitmapRadioButton { Appearance = Appearance.Button };
            radio2.Helper.ButtonBitmap = Swatch(Color.SeaGreen);
            radio2.Helper.SizeToBitmap();
            Add("Bitmap check box and radio buttons", Row(check, radio1, radio2));

            var histogram = new RMAUIBitmapHistogram { Size = new Size(220, 110) };
            histogram.SetHistogramBitmap(Gradient(64, 64));
            Add("Bitmap histogram", histogram);

            Add("Background image (drag it)", new RMAUIBackgroundImageUserControl { Size = new Size(220, 140), BitmapToPlace = Gradient(80, 60) });

            var map = new CRhRdkMapCtrl { Size = new Size(360, 180) };
            // The combo box is given the map through LinkedMapControl, and the label below prints
            // the map's position after each PlaceChanged, for example "12.35, -4.50".
            var cities = new RhRdkCityComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 360, LinkedMapControl = map };
            var place = new Label { AutoSize = true };
            map.PlaceChanged += (s, e) => place.Text = string.Format("{0:F2}, {1:F2}", map.Latitude, map.Longitude);
            Add("Map and city list", Column(cities, map, place));

            var az = new AzDisplayButton { Size = new Size(110, 110), DrawArrow = true, DrawGrid = true };
            var azValue = new NumericUpDown { DecimalPlaces = 1, Width = 70 };
            // The numeric box is registered as the dial's buddy, so the two can be compared while
            // either one changes.
            az.SetBuddy(azValue);
            Add("Azimuth", Column(az, azValue));

            var alt = new AltitudeDisplayButton { Size = new Size(70, 110) };
            var altValue = new NumericUpDown { DecimalPlaces = 1, Width = 70 };
            alt.SetBuddy(altValue);
            Add("Altitude", Column(alt, altValue));

            var width = new ImageWidthButton { Size = new Size(110, 110), WidthAngle = 1.0f };
            var widthAz = new NumericUpDown { DecimalPlaces = 1, Width = 70 };
            var widthAngle = new NumericUpDown { DecimalPlaces = 1, Width = 70 };
            width.NumericUpDownAzimuthBuddy = widthAz;
            width.NumericUpDownWidthAngleBuddy = widthAngle;
            Add("Image width", Column(width, widthAz, widthAngle));

            var expand = new ExpandPanelButton { Text = "Details", Size = new Size(160, 24) };
            var details = new Label { Text = "Shown while expanded", AutoSize = true, Visible = false };
            // Each click flips Expanded, then copies the new state to the label's visibility, so
            // the label stays in step with the button.
            expand.Click += (s, e) => { expand.Expanded = !expand.Expanded; details.Visible = expand.Expanded; };
            Add("Expand-panel button", Column(expand, details));

            Add("Separator label", new RMAUISeparatorLabel { Text = "Sun settings", Size = new Size(220, 20) });
        }

        void Add(string caption, Control c)
        {
            // AutoSize lets the box grow around its control, while MinimumSize keeps each box at
            // least 150 pixels wide.
            var box = new GroupBox { Text = caption, AutoSize = true, Padding = new Padding(6), MinimumSize = new Size(150, 0) };
            // Placed 20 pixels down so the control sits below the group box caption.
            c.Location = new Point(8, 20);
            box.Controls.Add(c);
            m_Flow.Controls.Add(box);
        }

        static Control Row(params Control[] controls)
        {
            var row = new FlowLayoutPanel { AutoSize = true };
            row.Controls.AddRange(controls);
            return row;
        }

        static Control Column(params Control[] controls)
        {
            // TopDown stacks the controls vertically, whereas Row keeps the default left-to-right
            // flow.
            var col = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.TopDown };
            col.Controls.AddRange(controls);
            return col;
        }

        static Bitmap Swatch(Color color)
        {
            var bitmap = new Bitmap(24, 24);
            using (Graphics g = Graphics.FromImage(bitmap))
                g.Clear(color);
            return bitmap;
        }

        /// <summary>
        /// Red rises with x and green with y, while blue stays at 128. The integer division keeps
        /// each channel below 255: for w = 64 and x = 63, red is 255 * 63 / 64 = 251.
        /// </summary>
        static Bitmap Gradient(int w, int h)
        {
            var bitmap = new Bitmap(w, h);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    bitmap.SetPixel(x, y, Color.FromArgb(255 * x / w, 255 * y / h, 128));
            return bitmap;
        }

        /// <summary>
        /// Returns false and leaves color as it was when the dialog ends any other way than OK.
        /// Only on OK is the chosen colour written back through the ref parameter.
        /// </summary>
        static bool PickColor(Control owner, ref Color color)
        {
            using (var dialog = new ColorDialog { Color = color })
            {
                if (dialog.ShowDialog(owner) != DialogResult.OK)
                    return false;
                color = dialog.Color;
                return true;
            }
        }

        /// <summary>
        /// Windows Forms dialogs such as the ColorDialog used by PickColor need the main thread to
        /// be single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new ExampleForm());
        }
    }
}
