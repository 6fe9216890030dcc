/*
 * Shows and edits a heading angle in radians as a line on a circular dial, and can also shade a
 * view cone between ViewStart and ViewEnd. The azimuth comes in through the Azimuth property, a
 * left-button press or drag, or an optional NumericUpDown buddy. SetAzimuth stores the value
 * without clamping, mirrors it into the buddy under the m_bUpdateBuddy guard and invalidates.
 * OnPaint squares and insets the client area, then PaintGrid or PaintNormal draws the dial; both
 * call PaintTrackingLine for the line and DrawViewCone for the cone.
 */
namespace MIROZO.WinForms {
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using System.ComponentModel;


    public class AzDisplayButton : Button {
        /// <summary>
        /// Sentinel for ViewStart and ViewEnd meaning there is no view cone. Single.MinValue lies
        /// far below -π, so the range test in DrawViewCone rejects it.
        /// </summary>
        public const float UnsetValue = Single.MinValue;

        public delegate void AzimuthChangedEventHandler (object sender, MouseEventArgs e);

        protected float m_Azimuth;
        protected float m_ViewStart = UnsetValue;
        protected float m_ViewEnd = UnsetValue;
        protected int m_AzBorder = 2;
        protected bool m_bUseYAxisAsBase = true;
        bool m_bDrawGrid = true;
        bool m_bDrawWhiteHotSpot;
        bool m_bDrawArrow;
        NumericUpDown m_NumericBuddy;
        bool m_bUpdateBuddy = true;
        IContainer components = null;


        public AzDisplayButton () {
            InitializeComponent ();
        }

        public float Azimuth {
            get { return m_Azimuth; }
            set {
                if (DesignMode) {
                    m_Azimuth = value;
                    return;
                }

                SetAzimuth (value);
            }
        }

        protected void SetAzimuth (float value) {
            bool bSaveUpdateBuddy = m_bUpdateBuddy;

            m_bUpdateBuddy = false;
            // Stored as given, with no clamping or wrapping, so mouse angles in (-π, π] and buddy
            // values are kept unchanged.
            m_Azimuth = value;
            if (m_NumericBuddy != null)
                m_NumericBuddy.Value = RMAUI_Util.ClampDecimal (RMAUI_Util.RadianToDegree (m_Azimuth));
            m_bUpdateBuddy = bSaveUpdateBuddy;
            Invalidate ();
        }

        public float ViewStart {
            get {
                return m_ViewStart;
            }
            set {
                float newStart = UnsetValue;
                if (value != UnsetValue) {
                    newStart = value;
                    // Values above π are shifted down by one turn and then clamped to [-π, π];
                    // values below -π are clamped, not wrapped. Examples: 4.0 becomes ≈ -2.283,
                    // 7.0 becomes ≈ 0.717, 10.0 becomes ≈ 3.717 and then π, and -4.0 becomes -π.
                    if (newStart > Math.PI) {
                        newStart -= (float)Math.PI * 2;
                    }
                    newStart = (float)Math.Max (-Math.PI, Math.Min (Math.PI, newStart));
                }

                // UnsetValue passes through unchanged, so assigning it clears the cone. A repaint
                // is requested only when the stored value changes and the control is visible.
                if (newStart != m_ViewStart) {
                    m_ViewStart = newStart;
                    if (Visible)
                        Invalidate ();
                }
            }
        }

        public float ViewEnd {
            get {
                return m_ViewEnd;
            }
            set {
                float newEnd = UnsetValue;
                if (value != UnsetValue) {
                    newEnd = value;
                    // Normalised the same way as ViewStart.
                    if (newEnd > Math.PI) {
                        newEnd -= (float)Math.PI * 2;
                    }
                    newEnd = (float)Math.Max (-Math.PI, Math.Min (Math.PI, newEnd));
                }

                if (newEnd != m_ViewEnd) {
                    m_ViewEnd = newEnd;
                    if (Visible)
                        Invalidate ();
                }
            }
        }

        public int AzBorder {
            get { return m_AzBorder; }
            set {
                // Rejects borders of a quarter of the width or more. No repaint is requested, so a
                // new inset shows only on the next paint.
                if (value >= Width / 4)
                    return;
                m_AzBorder = value;
            }
        }

        /// <summary>
        /// When true, angles run counter-clockwise from the top of the dial; when false they run
        /// clockwise.
        /// </summary>
        public bool UseYAxisAsBase {
            get { return m_bUseYAxisAsBase; }
            set {
                if (value == m_bUseYAxisAsBase)
                    return;

                m_bUseYAxisAsBase = value;
                if (Visible)
                    Refresh ();
            }
        }

        RMAUI2dVector StartVector {
            get {
                // Points to the top of the dial in screen coordinates, where Y grows downward. A
                // new vector is returned on each call, so callers can rotate it in place without
                // affecting later calls.
                return new RMAUI2dVector (0, -1);
            }
        }

        /// <summary>
        /// Shrinks the longer side to match the shorter one and keeps the top-left corner: 120×80
        /// becomes 80×80, 60×90 becomes 60×60, and a square is left as it is.
        /// </summary>
        protected void MakeClientRectSquare (ref Rectangle r) {
            if (r.Width > r.Height) {
                r = new Rectangle (r.Left, r.Top, r.Height, r.Height);
                return;
            }

            if (r.Height > r.Width) {
                r = new Rectangle (r.Left, r.Top, r.Width, r.Width);
                return;
            }
        }


        protected override void OnPaint (PaintEventArgs pe) {
            try {
                Brush b;
                b = new SolidBrush (Color.FromArgb (255, BackColor));
                pe.Graphics.FillRectangle (b, ClientRectangle);
                b.Dispose ();

                pe.Graphics.SmoothingMode = SmoothingMode.HighQuality;

                Rectangle clientSize = ClientRectangle;
                MakeClientRectSquare (ref clientSize);

                // bkgrndRect keeps the full square for the grid background, while clientSize is
                // inset by AzBorder on every side for the dial. An 80×80 square with AzBorder 2
                // gives a 76×76 dial at (2, 2).
                Rectangle bkgrndRect = clientSize;
                clientSize.Size = new Size (clientSize.Width, clientSize.Width);
                clientSize.Size = clientSize.Size - new Size (AzBorder * 2, AzBorder * 2);
                clientSize.X = clientSize.X + AzBorder;
                clientSize.Y = clientSize.Y + AzBorder;

                if (DesignMode) {
                    Rectangle r;

                    r = ClientRectangle;
                    // One pixel is removed from each dimension because DrawRectangle covers
                    // width+1 by height+1 pixels; without this the outline's right and bottom
                    // edges would fall outside the client area.
                    r.Width -= 1;
                    r.Height -= 1;
                    pe.Graphics.DrawRectangle (Pens.Black, r);
                }

                if (DrawGrid)
                    PaintGrid (pe.Graphics, bkgrndRect, clientSize);
                else
                    PaintNormal (pe.Graphics, clientSize);
            } catch (Exception) {
            }
        }

        protected void PaintNormal (Graphics g, Rectangle r) {
            Pen p;
            Brush textBrush;

            {
                // An enabled dial is drawn red for negative azimuths and in ForeColor for zero or
                // positive ones; a disabled dial uses GrayText.
                Color penColor = Color.FromArgb (255, 0xff, 0, 0);

                if (Enabled == false)
                    penColor = SystemColors.GrayText;
                else if (Azimuth >= 0)
                    penColor = ForeColor;

                p = new Pen (penColor);
                p.Width = 2;
            }

            textBrush = Brushes.DarkGray;
            g.FillEllipse (textBrush, r);
            g.DrawEllipse (p, r);

            PointF ptTracking;
            PointF ptTracking2;
            PaintTrackingLine (g, r, p, false, out ptTracking, out ptTracking2);

            DrawViewCone (g, r, new PointF (r.Left + r.Width / 2, r.Top + r.Height / 2));
            p.Dispose ();
        }

        protected void PaintTrackingLine (Graphics g, Rectangle r, Pen p, bool bUsePt2,
            out PointF ptTracking, out PointF ptTracking2) {
            float radius, contrRadius;

            // contrRadius adds the border back so that ptCenter, measured from the client origin,
            // lands on the dial's centre. A 76-wide dial with AzBorder 2 gives radius 38,
            // contrRadius 40 and centre (40, 40). This relies on OnPaint insetting the dial by
            // AzBorder from the top-left corner.
            radius = r.Width / 2f;
            contrRadius = r.Width / 2f + AzBorder;

            PointF ptCenter = new PointF (ClientRectangle.Left + contrRadius,
                                          ClientRectangle.Top + contrRadius);


            RMAUI2dVector sv = StartVector;
            // The rotation sign follows UseYAxisAsBase, so the same azimuth points to opposite
            // sides of the vertical axis in the two modes.
            if (UseYAxisAsBase)
                sv.Rotate (-Azimuth);
            else
                sv.Rotate (Azimuth);
            // sv2 is sv turned half a turn. ptTracking2 is therefore the rim point in the azimuth
            // direction, ptTracking is the point opposite it, and bUsePt2 picks which of the two
            // the line is drawn to.
            RMAUI2dVector sv2 = new RMAUI2dVector (sv.x, sv.y);
            sv2.Unitize ();
            sv2.Rotate (Math.PI);
            ptTracking2 = (sv * radius).PlusPoint (ptCenter);
            ptTracking = (sv2 * radius).PlusPoint (ptCenter);

            if (bUsePt2)
                g.DrawLine (p, ptCenter, ptTracking);
            else {
                g.DrawLine (p, ptCenter, ptTracking2);
                // The arrowhead has its apex at the centre and its base 2×HotSpotRadius out along
                // the line, with half-width HotSpotRadius; it is filled in the pen colour.
                if (DrawArrow) {
                    RMAUI2dVector lv = RMAUI2dVector.SubtractPoints (ptTracking2, ptCenter);

                    lv.Unitize ();
                    PointF pt1 = (lv * (HotSpotRadius * 2)).PlusPoint (ptCenter);
                    lv.Rotate (Math.PI / 2);
                    lv.Unitize ();
                    PointF pt2 = (lv * HotSpotRadius).PlusPoint (pt1);
                    PointF pt3 = (-lv * HotSpotRadius).PlusPoint (pt1);

                    using (GraphicsPath gp = new GraphicsPath ()) {
                        gp.AddLine (ptCenter, pt2);
                        gp.AddLine (pt2, pt3);
                        gp.AddLine (pt3, ptCenter);

                        using (Brush b = new SolidBrush (p.Color)) {
                            g.FillPath (b, gp);
                        }
                    }
                }
            }
        }

        protected void PaintGrid (Graphics g, Rectangle rBkGrnd, Rectangle r) {
            using (Pen pen = new Pen (this.Enabled ? Color.White : SystemColors.GrayText, 3)) {
                Pen linePen = Pens.Gray;

                Brush textBrush = Brushes.DarkGray;
                g.FillRectangle (textBrush, rBkGrnd);
                g.DrawRectangle (linePen, rBkGrnd);

                // Integer division spaces five interior lines. An 80-wide square gives deltaGrid
                // 13 and lines at 13, 26, 39, 52 and 65, leaving a 15-pixel last cell.
                int deltaGrid = rBkGrnd.Width / 6;
                for (int i = 1; i < 6; ++i) {
                    g.DrawLine (linePen, rBkGrnd.Left + i * deltaGrid, rBkGrnd.Top,
                        rBkGrnd.Left + i * deltaGrid, rBkGrnd.Bottom);
                    g.DrawLine (linePen, rBkGrnd.Left, rBkGrnd.Top + i * deltaGrid,
                        rBkGrnd.Right, rBkGrnd.Top + i * deltaGrid);
                }

                PointF ptCenter = new PointF (rBkGrnd.Left + rBkGrnd.Width / 2f, rBkGrnd.Top + rBkGrnd.Height * .5f);

                g.DrawLine (Pens.Red, ptCenter.X, ptCenter.Y, rBkGrnd.Right, ptCenter.Y);
                g.DrawLine (Pens.Green, ptCenter.X, ptCenter.Y, ptCenter.X, rBkGrnd.Top);
                g.DrawEllipse (pen, r);

                // Drawn after the circle and before the tracking line, so the line and the hotspot
                // sit on top of the shaded cone.
                DrawViewCone (g, r, ptCenter);

                PointF ptTracking;
                PointF ptTracking2;
                // With DrawArrow off, bUsePt2 is true and the line goes to ptTracking; with
                // DrawArrow on, the line and arrowhead go to ptTracking2. In both cases the
                // hotspot below is placed at ptTracking2.
                PaintTrackingLine (g, r, pen, !DrawArrow, out ptTracking, out ptTracking2);
                {
                    RectangleF eRect = new RectangleF (ptTracking2.X - HotSpotRadius, ptTracking2.Y - HotSpotRadius, HotSpotRadius * 2, HotSpotRadius * 2);
                    g.FillEllipse (HotspotBrush (true), eRect);
                }
            }
        }

        protected void DrawViewCone (Graphics g, RectangleF r, PointF ptCenter) {
            // Skips the cone while either end is still UnsetValue or out of range; ViewEnd is also
            // rejected when it equals π.
            if (ViewStart < -Math.PI || ViewStart > Math.PI || ViewEnd < -Math.PI || ViewEnd >= Math.PI)
                return;
            RMAUI2dVector aLine1, aLine2;

            aLine1 = StartVector;
            if (UseYAxisAsBase)
                aLine1.Rotate (-ViewStart);
            else
                aLine1.Rotate (ViewStart);

            aLine2 = StartVector;
            if (UseYAxisAsBase)
                aLine2.Rotate (-ViewEnd);
            else
                aLine2.Rotate (ViewEnd);

            float radius = r.Width / 2;

            using (GraphicsPath gp = new GraphicsPath()) {
                PointF ptStart = (aLine1 * radius).PlusPoint (ptCenter);
                PointF ptEnd = (aLine2 * radius).PlusPoint (ptCenter);

                gp.AddLine (ptCenter, ptStart);
                // In clockwise mode the angles are negated before conversion. Example with
                // UseYAxisAsBase true, ViewStart 0.5 and ViewEnd -0.5: startArcAngle = 1.5π - 0.5
                // and endArcAngle = 1.5π + 0.5. The arc then starts at endArcAngle with a -1
                // radian sweep, passed through RadianToDegree, which GDI+ traces
                // counter-clockwise.
                float startArcAngle = ComputeDrawArcAngle (UseYAxisAsBase ? ViewStart : -ViewStart);
                float endArcAngle = ComputeDrawArcAngle (UseYAxisAsBase ? ViewEnd : -ViewEnd);
                gp.AddArc (r, RMAUI_Util.RadianToDegree (endArcAngle), RMAUI_Util.RadianToDegree (startArcAngle - endArcAngle));
                gp.AddLine (ptEnd, ptCenter);

                // Alpha 75 lets the grid and dial show through the cone, and the two edges are
                // then outlined in opaque white.
                using (Brush b = new SolidBrush (Color.FromArgb (75, Enabled ? Color.White : SystemColors.GrayText))) {
                    g.FillPath (b, gp);
                }
                g.DrawLine (Pens.White, ptCenter, ptStart);
                g.DrawLine (Pens.White, ptCenter, ptEnd);
            }
        }

        /// <summary>
        /// Converts an angle measured counter-clockwise from the top into a GDI+ arc angle: 1.5*PI - f.
        /// For example, 0 gives 270 degrees, which is straight up.
        /// </summary>
        protected float ComputeDrawArcAngle (float f) {
            return (float)(Math.PI * 1.5 - f);
        }

        Brush HotspotBrush (bool bCheckEnabled) {
            if (bCheckEnabled && Enabled == false) {
                return Brushes.Gray;
            }

            if (DrawWhiteHotSpot) {
                return Brushes.White;
            }
            return Brushes.Red;
        }

        public void DrawHotSpotInPreview (Bitmap preview) {
            if (preview != null) {
                using (Graphics g = Graphics.FromImage (preview)) {
                    PointF center = new PointF (preview.Width*.5f, preview.Height*.5f);
                    RectangleF eRect = new RectangleF (center.X - HotSpotRadius, center.Y - HotSpotRadius, HotSpotRadius * 2, HotSpotRadius * 2);
                    g.FillEllipse (HotspotBrush (true), eRect);
                }
            }
        }

        public float HotSpotRadius {
            // This radius sizes both the arrowhead and the hotspot circle: 4 pixels without an
            // arrow and 6 with one.
            get {
                if (DrawArrow == false)
                    return 4;

                return 6;
            }
        }

        public bool DrawGrid {
            get { return m_bDrawGrid; }
            set {
                if (value != m_bDrawGrid) {
                    m_bDrawGrid = value;
                    if (Visible)
                        Refresh ();
                }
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

        public bool DrawArrow {
            get { return m_bDrawArrow; }
            set {
                if (value != m_bDrawArrow) {
                    m_bDrawArrow = value;
                    if (Visible)
                        Refresh ();
                }
            }
        }

        public event AzimuthChangedEventHandler AzimuthChanged;

        /// <summary>
        /// Detaches the old buddy's handler before taking the new buddy. The buddy is given its
        /// range and seeded from the current azimuth before the handler is attached, so the seeding
        /// raises no AzimuthChanged.
        /// </summary>
        public void SetBuddy (NumericUpDown buddy) {
            if (m_NumericBuddy != null)
                m_NumericBuddy.ValueChanged -= new EventHandler (NumericBuddy_ValueChanged);

            m_NumericBuddy = buddy;
            if (m_NumericBuddy != null) {
                RMAUI_Util.InitNumericUpDownControl (m_NumericBuddy, -180, 180, RMAUI_Util.RadianToDegree(Azimuth));
                m_NumericBuddy.ValueChanged += new EventHandler (NumericBuddy_ValueChanged);
            }
        }

        void NumericBuddy_ValueChanged (object sender, EventArgs e) {
            if (m_bUpdateBuddy == false || m_NumericBuddy == null)
                return;

            m_bUpdateBuddy = false;
            // SetAzimuth writes back to the buddy while the guard is false. The event is then
            // raised with the buddy as sender and empty mouse args.
            SetAzimuth (RMAUI_Util.DegreeToRadian (decimal.ToSingle(m_NumericBuddy.Value)));

            if (AzimuthChanged != null)
                AzimuthChanged (sender, new MouseEventArgs (MouseButtons.None, 0, 0, 0, 0));

            Invalidate ();
            m_bUpdateBuddy = true;
        }

        void MyMouseHandler (object sender, MouseEventArgs e, bool bInvalidate) {
            if (MouseButtons.Left == e.Button) {
                float currAzimuth;
                Rectangle clientSize;
                int zeroY, zeroX;
                int sx, sy;

                currAzimuth = Azimuth;
                clientSize = ClientRectangle;
                MakeClientRectSquare (ref clientSize);
                // The centre is half the squared width on both axes. This matches the painted
                // centre because the dial is inset equally on every side.
                zeroX = clientSize.Width / 2; zeroY = clientSize.Width / 2;
                sx = e.X - zeroX;
                sy = zeroY - e.Y;

                // Because Atan2 takes (sx, sy), the angle is measured from straight up. A point
                // directly above gives 0, and a point directly to the right gives π/2, which is
                // negated to -π/2 when UseYAxisAsBase is true. Assigning through the Azimuth
                // property means design mode stores the raw angle.
                Azimuth = UseYAxisAsBase ? 
                    -(float)Math.Atan2 (sx, sy):
                    (float)Math.Atan2 (sx, sy);

                // The repaint and the event happen only when the angle changed; a press relies on
                // the Invalidate inside SetAzimuth.
                if (Azimuth != currAzimuth) {
                    if (bInvalidate)
                        Invalidate ();
                    if (AzimuthChanged != null)
                        AzimuthChanged (sender, e);
                }

                return;
            }
        }

        private void AzDisplayButton_MouseDown (object sender, MouseEventArgs e) {
            MyMouseHandler (sender, e, false);
        }

        private void AzDisplayButton_MouseMove (object sender, MouseEventArgs e) {
            MyMouseHandler (sender, e, true);
        }

        protected override void Dispose (bool disposing) {
            if (disposing && components != null)
                components.Dispose ();
            base.Dispose (disposing);
        }

        private void InitializeComponent () {
            this.SuspendLayout ();
            this.MouseMove += new MouseEventHandler (AzDisplayButton_MouseMove);
            this.MouseDown += new MouseEventHandler (AzDisplayButton_MouseDown);
            this.ResumeLayout (false);
        }
    }
}
