/*
 * Shows and edits an elevation angle, kept between -π/2 and π/2 radians, as a pointer that swings
 * through a half-circle pivoting on the left edge. The angle comes in through the Altitude
 * property, a left-button press or drag, or an optional NumericUpDown buddy. Outside design mode
 * each of these goes through SetAltitude, which clamps the angle, mirrors it into the buddy and
 * invalidates. The m_bUpdateBuddy flag stops the buddy's ValueChanged from feeding a value back in
 * while the control itself is writing to it. OnPaint draws the half-disc and then calls PaintArrow
 * for the pointer, arrowhead and hotspot at the current angle.
 */
namespace MIROZO.WinForms {
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using System.ComponentModel;

    public class AltitudeDisplayButton : Button {
        public delegate void AltitudeChangedEventHandler(object sender, MouseEventArgs e);

        protected float m_Altitude;
        protected int m_AlBorder = 6;
        NumericUpDown m_NumericBuddy;
        /// <summary>
        /// Reentrancy guard: it is false while this control writes the buddy's Value, so
        /// NumericBuddy_ValueChanged ignores the echo of its own update.
        /// </summary>
        bool m_bUpdateBuddy = true;
        bool m_bDrawWhiteHotSpot = true;
        IContainer components = null;

        public AltitudeDisplayButton () {
            InitializeComponent ();
        }

        public float Altitude {
            get { return m_Altitude; }
            set {
                if (DesignMode) {
                    m_Altitude = value;
                    return;
                }

                SetAltitude (value);
            }
        }

        protected void SetAltitude (float value) {
            // The guard is saved and restored rather than set back to true.
            // NumericBuddy_ValueChanged calls this method with the guard already false, and the
            // guard must stay false until that handler finishes.
            bool bSaveUpdateBuddy = m_bUpdateBuddy;

            m_bUpdateBuddy = false;
            // Clamps to [-π/2, π/2]; for example, 2.0 becomes π/2 ≈ 1.5708 and -3.0 becomes -π/2.
            m_Altitude = Math.Max (-(float)Math.PI/2, Math.Min ((float)Math.PI/2, value));
            if (m_NumericBuddy != null)
                m_NumericBuddy.Value = RMAUI_Util.ClampDecimal (RMAUI_Util.RadianToDegree (m_Altitude));
            m_bUpdateBuddy = bSaveUpdateBuddy;
            Invalidate ();
        }

        public void SetBuddy (NumericUpDown buddy) {
            // Unhooks the previous buddy first. A new delegate for the same method and target
            // compares equal, so -= removes the earlier subscription.
            if (m_NumericBuddy != null)
                m_NumericBuddy.ValueChanged -= new EventHandler (NumericBuddy_ValueChanged);

            m_NumericBuddy = buddy;
            if (m_NumericBuddy != null) {
                // The buddy gets its range and is seeded from the current altitude before the
                // handler is attached, so the seeding raises no AltitudeChanged.
                RMAUI_Util.InitNumericUpDownControl (m_NumericBuddy, -180, 180, RMAUI_Util.RadianToDegree (Altitude));
                m_NumericBuddy.ValueChanged += new EventHandler (NumericBuddy_ValueChanged);
            }
        }

        void NumericBuddy_ValueChanged (object sender, EventArgs e) {
            if (m_bUpdateBuddy == false || m_NumericBuddy == null)
                return;

            m_bUpdateBuddy = false;
            // Typed values beyond ±90 degrees are clamped by SetAltitude. It then writes the
            // clamped value back into the buddy while the guard is still false, so no second event
            // follows.
            SetAltitude (RMAUI_Util.DegreeToRadian (decimal.ToSingle (m_NumericBuddy.Value)));

            if (AltitudeChanged != null)
                AltitudeChanged (sender, new MouseEventArgs (MouseButtons.None, 0, 0, 0, 0));

            Invalidate ();
            m_bUpdateBuddy = true;
        }

        public int AlBorder {
            get { return m_AlBorder; }
            set {
                // Rejects unchanged values and any value of a quarter of the width or more. With
                // Width 40 the limit is 10, so 9 is the largest border accepted.
                if (value >= Width / 4 || value == m_AlBorder)
                    return;
                m_AlBorder = value;
                if (Visible)
                    Refresh ();
            }
        }

        public bool DrawWhiteHotSpot {
            get { return m_bDrawWhiteHotSpot; }
            set {
                if (value != m_bDrawWhiteHotSpot) {
                    m_bDrawWhiteHotSpot = value;
                    if (Visible)
                        Refresh ();
                }
            }
        }

        /// <summary>
        /// Despite its name, this returns a rectangle twice as tall as it is wide, left-aligned and
        /// vertically centred in rSource, so a half-circle pivoting on its left edge fits inside.
        /// Example: a 100×60 source gives size = min(100, 30) = 30, a 30×60 rectangle at Y = top; a
        /// 20×100 source gives a 20×40 rectangle at Y = top + 30.
        /// </summary>
        protected RectangleF MakeClientRectSquare (RectangleF rSource) {
            float size;
            RectangleF r;

            size = Math.Min (rSource.Width, rSource.Height * .5f);
            r = new RectangleF (rSource.Left, rSource.Top, size, size * 2);
            r.Y = rSource.Y + (rSource.Height / 2) - size;

            return r;
        }

        protected override void OnPaint (PaintEventArgs pe) {
            try {
                Graphics g;
                Brush b;
                Brush textBrush;
                Pen linePen;
                RectangleF aVertExtentRect;

                g = pe.Graphics;
                g.SmoothingMode = SmoothingMode.HighQuality;

                b = new SolidBrush (Color.FromArgb (255, BackColor));
                pe.Graphics.FillRectangle (b, ClientRectangle);
                b.Dispose ();

                linePen = Pens.Gray;

                textBrush = Brushes.DarkGray;
                {
                    aVertExtentRect = MakeClientRectSquare (ClientRectangle);

                    g.FillRectangle (textBrush, aVertExtentRect);

                    PointF ptLC;
                    float gridLineIndent;

                    // The pivot ptLC sits on the left edge at half the height; every ray, the arc
                    // and the pointer start from it.
                    ptLC = new PointF (aVertExtentRect.Left, aVertExtentRect.Top + aVertExtentRect.Height / 2);
                    g.DrawLine (linePen, aVertExtentRect.Left, aVertExtentRect.Top, aVertExtentRect.Left, aVertExtentRect.Bottom);

                    gridLineIndent = 0;

                    g.DrawLine (linePen, ptLC.X, ptLC.Y, aVertExtentRect.Right, aVertExtentRect.Top + gridLineIndent);
                    g.DrawLine (linePen, ptLC.X, ptLC.Y, aVertExtentRect.Right, aVertExtentRect.Bottom - gridLineIndent);
                    g.DrawLine (linePen, ptLC.X, ptLC.Y, aVertExtentRect.Right, ptLC.Y);

                    float radius;

                    // The radius is the rectangle width less AlBorder, so the arc, 2×radius tall,
                    // stays inside the 2×width rectangle. For example, width 50 with AlBorder 6
                    // gives radius 44.
                    radius = aVertExtentRect.Width - AlBorder;
                    using (Pen arcPen = new Pen (this.Enabled ? Color.White: SystemColors.GrayText, 3)) {
                        // A start of -90 degrees with a 180-degree sweep draws the right half of
                        // the circle, from straight up through horizontal to straight down,
                        // matching the ±π/2 range.
                        g.DrawArc (arcPen, ptLC.X - radius, ptLC.Y - radius, radius * 2, radius * 2, -90, 180);
                        PaintArrow (g, ptLC, radius, arcPen);
                    }
                }
            } catch (Exception) {
            }
        }

        Brush HotspotBrush (bool bCheckEnabled) {
            if (bCheckEnabled && Enabled == false)
                return Brushes.Gray;

            if (DrawWhiteHotSpot)
                return Brushes.White;
            return Brushes.Red;
        }

        protected void PaintArrow (Graphics g, PointF ptLC, float radius, Pen pen) {
            float dx;
            float dy;

            // Sine is negated because screen Y grows downward. For example, altitude π/6 with
            // radius 44 gives dx ≈ 38.1 and dy = -22, a tip up and to the right of the pivot.
            dx = (float)Math.Cos (Altitude) * radius;
            dy = -(float)Math.Sin (Altitude) * radius;

            // The tip is placed relative to the pivot ptLC.
            PointF ptTracking = new PointF (ptLC.X + dx, ptLC.Y + dy);

            g.DrawLine (pen, ptLC, ptTracking);

            RMAUI2dVector lv = RMAUI2dVector.SubtractPoints (ptTracking, ptLC);

            // The arrowhead is a triangle with its apex at the pivot. pt1 lies 2×HotSpotRadius
            // (12) along the pointer, and pt2 and pt3 lie HotSpotRadius (6) to either side of pt1,
            // along the direction rotated a quarter turn.
            lv.Unitize ();
            PointF pt1 = (lv * (HotSpotRadius * 2)).PlusPoint (ptLC);
            lv.Rotate (Math.PI / 2);
            lv.Unitize ();
            PointF pt2 = (lv * HotSpotRadius).PlusPoint (pt1);
            PointF pt3 = (-lv * HotSpotRadius).PlusPoint (pt1);

            using (GraphicsPath gp = new GraphicsPath ()) {
                gp.AddLine (ptLC, pt2);
                gp.AddLine (pt2, pt3);
                gp.AddLine (pt3, ptLC);

                using (Brush b = new SolidBrush (pen.Color)) {
                    g.FillPath (b, gp);
                }
            }

            RectangleF eRect = new RectangleF (ptTracking.X - HotSpotRadius, ptTracking.Y - HotSpotRadius, HotSpotRadius * 2, HotSpotRadius * 2);
            g.FillEllipse (HotspotBrush (true), eRect);
        }

        public float HotSpotRadius {
            get {
                return 6;
            }
        }

        public void DrawHotSpotInPreview (Bitmap preview) {
            if (preview != null) {
                using (Graphics g = Graphics.FromImage (preview)) {
                    PointF center = new PointF (preview.Width * .5f, preview.Height * .5f);
                    RectangleF eRect = new RectangleF (center.X - HotSpotRadius, center.Y - HotSpotRadius, HotSpotRadius * 2, HotSpotRadius * 2);
                    g.FillEllipse (HotspotBrush (true), eRect);
                }
            }
        }

        public event AltitudeChangedEventHandler AltitudeChanged;

        void MyMouseHandler (object sender, MouseEventArgs e, bool bInvalidate) {
            if (MouseButtons.Left != e.Button)
                return;

            RectangleF clientSize;
            int zeroY, zeroX;
            int sx, sy;

            clientSize = MakeClientRectSquare (ClientRectangle);
            zeroX = 0;
            // The pivot is at X 0 and the middle of the computed rectangle, as painted. Screen Y is
            // flipped so that above the pivot gives a positive angle.
            zeroY = RMAUI_Util.Round (clientSize.Top) + (RMAUI_Util.Round (clientSize.Height) >> 1);
            sx = e.X - zeroX;
            sy = zeroY - e.Y;
            SetAltitude ((float)Math.Atan2 (sy, sx));

            {
                if (bInvalidate)
                    Refresh ();
                // Raised on every left-button press or move, whether or not the clamped angle
                // changed.
                if (AltitudeChanged != null)
                    AltitudeChanged (sender, e);

                return;
            }
        }

        private void AltitudeDisplayButton_MouseDown (object sender, MouseEventArgs e) {
            MyMouseHandler (sender, e, false);
        }

        private void AltitudeDisplayButton_MouseMove (object sender, MouseEventArgs e) {
            MyMouseHandler (sender, e, true);
        }

        protected override void Dispose (bool disposing) {
            if (disposing && components != null)
                components.Dispose ();
            base.Dispose (disposing);
        }

        private void InitializeComponent () {
            this.SuspendLayout ();
            this.MouseMove += new MouseEventHandler (AltitudeDisplayButton_MouseMove);
            this.MouseDown += new MouseEventHandler (AltitudeDisplayButton_MouseDown);
            this.ResumeLayout (false);
        }
    }
}
