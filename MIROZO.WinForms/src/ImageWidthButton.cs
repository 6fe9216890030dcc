/*
 * Draws a round angle picker on a button face and lets the user drag it. It shows an azimuth
 * direction, a wedge of WidthAngle radians centered on that direction with a draggable flag at
 * each edge, and an optional view cone between ViewStart and ViewEnd. RecalcLayout turns the
 * client size, Padding, FlagSize and CirclePadding into a cached center and rectangles; painting,
 * hit testing and dragging all read these, so it must run after any size change before they do.
 * Mouse down records which flag is grabbed, and move and up events feed MouseHandler, which turns
 * the pointer into new angles, raises AzimuthChanged or WidthAngleChanged, and repaints. Optional
 * NumericUpDown buddies mirror Azimuth and WidthAngle in degrees, with guard flags that stop each
 * side from re-entering the other.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace MIROZO.WinForms {
    /// <summary>
    /// encapsulates and image with a width clock
    /// </summary>
    public class ImageWidthButton : Button {
        /// <summary>
        /// Sentinel for "no value". ViewStart and ViewEnd start here, and because it lies far below
        /// -π the cone range check rejects it. It is also below zero, so a WidthAngle holding it
        /// skips the width wedge.
        /// </summary>
        public const float UnsetValue = float.MinValue;

        #region ImageWidthButton Private Variables
        /// <summary>
        /// Raised from MouseHandler when a drag changes Azimuth, and from the azimuth buddy's
        /// ValueChanged handler with a synthetic MouseEventArgs.
        /// </summary>
        public event AzimuthChangedEventHandler AzimuthChanged;
        /// <summary>
        /// Raised when a flag drag or the width buddy changes the wedge width.
        /// </summary>
        public event AzimuthChangedEventHandler WidthAngleChanged;

        /// <summary>
        /// Both events share this signature. During drags the MouseEventArgs carries the pointer,
        /// while buddy-driven changes pass Button None with zero coordinates, so handlers can tell
        /// the two apart.
        /// </summary>
        public delegate void AzimuthChangedEventHandler(object sender, MouseEventArgs e);

        /// <summary>
        /// Square around the largest circle that fits the padded client area; grid mode paints it
        /// as the background.
        /// </summary>
        private RectangleF m_Rectangle = new RectangleF();
        /// <summary>
        /// m_Rectangle shrunk by FlagSize + 2 on every side and then by CirclePadding. The angles,
        /// flags and cone are drawn on this circle, with room left outside it for the flag
        /// triangles.
        /// </summary>
        private RectangleF m_RectangleCircle = new RectangleF();
        private PointF m_Center = new PointF();
        private float m_Radius;
        private float m_Azimuth;
        /// <summary>
        /// Wedge width in radians; 1.57 is about a quarter turn. The setter keeps it within 0..2π
        /// or at UnsetValue.
        /// </summary>
        private float m_WidthAngle = 1.57f;
        private float m_ViewStart = UnsetValue;
        private float m_ViewEnd = UnsetValue;
        /// <summary>
        /// Flips the sign of the angles given to the vector rotations and of the azimuth computed
        /// from the pointer. It also selects how DrawViewCone2 builds the cone.
        /// </summary>
        private bool m_bUseYAxisAsBase = true;
        private bool m_bDrawWhiteHotSpot = false;
        private bool m_bDrawArrow = false;
        private bool m_bDrawGrid = true;
        /// <summary>
        /// Pixel length of each flag triangle; the property keeps it at 5 or more.
        /// </summary>
        private int m_FlagSize = 5;
        private NumericUpDown m_NumericUpDownAzimuthBuddy;
        private NumericUpDown m_NumericUpDownWidthAngleBuddy;
        /// <summary>
        /// Reentrancy guard. It is false while this control writes the buddy's Value itself, so the
        /// resulting ValueChanged is ignored instead of writing Azimuth back.
        /// </summary>
        private bool m_bUpdateAzimuthBuddy = true;
        private bool m_bUpdateWidthAngleBuddy = true;
        /// <summary>
        /// Extra inset between the flag margin and the drawn circle.
        /// </summary>
        private Padding m_CirclePadding = new Padding(3);
        private System.ComponentModel.IContainer components;
        #endregion

        #region ImageWidthButton Constructor
        public ImageWidthButton()
        {
            // Creates the components container that Dispose releases.
            InitializeComponent();
            // Layout is computed at once so that a paint or mouse event arriving before the first
            // resize has valid geometry.
            RecalcLayout();
        }
        #endregion

        #region ImageWidthButton Overrides
        /// <summary>
        /// Overriden. Recalculates size properties when the size of the control changes
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Every cached rectangle and the center depend on ClientRectangle, so they are rebuilt
            // on each resize before the next paint reads them.
            RecalcLayout();
        }

        /// <summary>
        /// Overriden. Perform our drawing
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;

            g.Clear(this.BackColor);

            if (this.DesignMode)
            {
                Rectangle r = this.ClientRectangle;
                // Width and height are reduced by one so the right and bottom edges of the
                // design-time outline fall inside the client area.
                r.Width -= 1; r.Height -= 1;
                g.DrawRectangle(Pens.Black, r);
            }

            // We want to use high quality smoothing for curves and lines
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

            // Grid mode draws a square background with grid lines and axes; otherwise PaintNormal
            // fills a disk.
            if (this.DrawGrid)
            {
                this.PaintGrid(g, BkGrndRectangle, DrawRectangle, DrawCenter);
            }
            else
            {
                this.PaintNormal(g, DrawRectangle, DrawCenter);
            }
        }

        /// <summary>
        /// Flag grabbed by the current left-button press, or kInvalid. It is set on mouse down and
        /// cleared on left mouse up, so the grabbed flag stays fixed for the whole drag even when
        /// the pointer leaves it.
        /// </summary>
        kWhichAngle m_MouseMode = kWhichAngle.kInvalid;

        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs mevent)
        {
            base.OnMouseDown(mevent);
            // Only a left press can grab a flag; any other button resets the mode, so MouseHandler
            // falls back to hit testing.
            m_MouseMode = mevent.Button == MouseButtons.Left ? HitTest(mevent.Location) : kWhichAngle.kInvalid;

            // The false only skips MouseHandler's own Invalidate; if the press changes Azimuth,
            // the Azimuth setter still repaints when visible. A left click away from both flags
            // and more than 4 pixels from the center turns the azimuth toward the click.
            this.MouseHandler(this, mevent, false);
        }
        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs mevent)
        {
            base.OnMouseUp(mevent);
            // Runs before the mode is cleared, so the release position is applied as the last step
            // of the drag, still using the grabbed flag.
            this.MouseHandler(this, mevent, true);

            if (mevent.Button == MouseButtons.Left)
            {
                m_MouseMode = kWhichAngle.kInvalid;
                // After release the cursor shows whether the pointer now rests over a flag.
                this.Cursor = this.HitTest(mevent.Location) == kWhichAngle.kInvalid ?
                        this.DefaultCursor : System.Windows.Forms.Cursors.Hand;
            }
        }

        protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs mevent)
        {
            base.OnMouseMove(mevent);
            // With the left button held this continues the drag; otherwise MouseHandler only
            // hit-tests to set the hover cursor.
            this.MouseHandler(this, mevent, true);
        }
        #endregion

        /// <summary>
        /// Order matters. HitTest casts 0 and 1 to kStart and kEnd, and MouseHandler treats any
        /// value below kInvalid as a grabbed flag.
        /// </summary>
        private enum kWhichAngle {
            kStart,
            kEnd,
            kInvalid
        }

        #region ImageWidthButton Private Methods
        private void PaintNormal(Graphics g, RectangleF r, PointF center)
        {
            // Enabled with a negative azimuth (UnsetValue included) gives red, an azimuth of zero
            // or more gives ForeColor, and disabled gives the gray text color.
            Color drawColor = Color.FromArgb(255, 255, 0, 0);
            if (this.Enabled == false)
            {
                drawColor = SystemColors.GrayText;
            }
            else if (this.Azimuth >= 0)
            {
                drawColor = this.ForeColor;
            }
            using (Pen p = new Pen(drawColor))
            {
                p.Width = 2;
                g.FillEllipse(Brushes.DarkGray, r);
                g.DrawEllipse(p, r);

                PointF ptCameraPoint, ptTargetPoint;
                // bUsePt2 is false, so the tracking line, plus the arrow when DrawArrow is set, is
                // always drawn here; the returned end points are not needed.
                PaintTrackingLine(g, r, center, p, false, out ptCameraPoint, out ptTargetPoint);

                // Tracking the Camera
                DrawViewCone(g, r, new PointF(r.Left + r.Width / 2f, r.Top + r.Height / 2f));
                // The wedge uses the cached DrawRectangle and DrawCenter, the same geometry
                // HitTest uses for the flags.
                DrawWidthAngle(g, this.DrawRectangle, this.DrawCenter);
            }
        }
        /// <summary>
        /// Paints in this order: background square and grid, a red axis to the right and a green
        /// axis upward from the center, circle outline, cone, width wedge, then the tracking line
        /// and a hotspot dot at its tip.
        /// </summary>
        private void PaintGrid(Graphics g, RectangleF backgroundRect, RectangleF rect, PointF center)
        {
            using (Pen p = new Pen(this.Enabled ? Color.White : SystemColors.GrayText, 1f))
            {
                Pen gridPen = Pens.Gray;
                Brush gridBrush = Brushes.DarkGray;

                g.FillRectangle(gridBrush, backgroundRect);
                g.DrawRectangle(gridPen, backgroundRect.Left, backgroundRect.Top, backgroundRect.Width, backgroundRect.Height);

                // The cell size is truncated to whole pixels. An 80-pixel square gives 13, with
                // lines at 13 through 65 and a wider last cell. The same step is used vertically,
                // which relies on the background being square.
                int incr = (int)(backgroundRect.Width / 6);

                for (int i = 1; i < 6; i++)
                {
                    g.DrawLine(gridPen, backgroundRect.Left + i * incr, backgroundRect.Top, backgroundRect.Left + i * incr, backgroundRect.Bottom);
                    g.DrawLine(gridPen, backgroundRect.Left, backgroundRect.Top + i * incr, backgroundRect.Right, backgroundRect.Top + i * incr);
                }
                // Center of the background square; it equals m_Center because RecalcLayout centers
                // m_Rectangle there.
                PointF myCenter = new PointF(backgroundRect.Left + backgroundRect.Width / 2f, backgroundRect.Top + backgroundRect.Height / 2f);

                g.DrawLine(Pens.Red, myCenter.X, myCenter.Y, backgroundRect.Right, myCenter.Y);
                g.DrawLine(Pens.Green, myCenter.X, myCenter.Y, myCenter.X, backgroundRect.Top);

                g.DrawEllipse(p, rect);



                this.DrawViewCone(g, rect, myCenter);

                this.DrawWidthAngle(g, rect, myCenter);

                PointF ptCameraPoint, ptTargetPoint;

                // With DrawArrow false, bUsePt2 is true, so no line is drawn and only the target
                // point is used, for the hotspot dot. With DrawArrow set, the line and arrow
                // triangle are drawn.
                this.PaintTrackingLine(g, rect, center, p, !this.DrawArrow, out ptCameraPoint, out ptTargetPoint);

                // Dot of HotSpotRadius around the target end: 4 pixels, or 6 with the arrow.
                RectangleF hotSpot = new RectangleF(ptTargetPoint.X - HotSpotRadius, ptTargetPoint.Y - HotSpotRadius, HotSpotRadius * 2f, HotSpotRadius * 2f);
                g.FillEllipse(HotspotBrush(true), hotSpot);
            }
        }

        /// <summary>
        /// if passed in a valid bitmap, draws the white or red spot 
        /// appropriate
        /// </summary>
        /// <param name="preview"></param>
        public void DrawHotSpotInPreview(Bitmap preview)
        {
            // A null bitmap is ignored. Otherwise a hotspot dot is drawn at the bitmap's center
            // with the control's hotspot color rules; the Graphics is disposed, but the bitmap
            // stays with the caller.
            if (preview != null)
            {
                using (Graphics g = Graphics.FromImage(preview))
                {
                    PointF myCenter = new PointF(preview.Width * .5f, preview.Height * .5f);
                    RectangleF hotSpot = new RectangleF(myCenter.X - HotSpotRadius, myCenter.Y - HotSpotRadius, HotSpotRadius * 2f, HotSpotRadius * 2f);
                    g.FillEllipse(HotspotBrush(true), hotSpot);
                }
            }
        }

        protected void GetAzimuthVectors(RectangleF r, PointF center, out RMAUI2dVector targetVector, out RMAUI2dVector cameraVector)
        {
            // The results are offsets from the center, not points. StartVector (0,-1) points up
            // because screen y grows downward; it is rotated by Azimuth, negated when
            // UseYAxisAsBase, and both vectors are scaled to half of r's width. The center
            // argument is not read.
            float radius = r.Width / 2f;

            targetVector = new RMAUI2dVector(StartVector);

            // Rotate the vector to the correct spot
            if (this.UseYAxisAsBase)
            {
                targetVector.Rotate(-Azimuth);
            }
            else
            {
                targetVector.Rotate(Azimuth);
            }

            targetVector.Unitize();

            // A copy of the unit target direction, turned by π so the camera vector points to the
            // opposite side of the circle.
            cameraVector = new RMAUI2dVector(targetVector.x, targetVector.y);
            cameraVector.Unitize();
            cameraVector.Rotate(Math.PI);

            targetVector = targetVector * radius;
            cameraVector = cameraVector * radius;
        }
        protected void PaintTrackingLine(Graphics g, RectangleF r, PointF center, Pen p, bool bUsePt2, out PointF cameraPoint, out PointF targetPoint)
        {
            RMAUI2dVector targetVector, cameraVector;
            this.GetAzimuthVectors(r, center, out targetVector, out cameraVector);

            // Offsets become absolute points here. Callers need the target point even when nothing
            // is drawn, as PaintGrid uses it for the hotspot dot.
            targetPoint = targetVector.PlusPoint(center);
            cameraPoint = cameraVector.PlusPoint(center);

            if (bUsePt2)
            {
                return;
            }
            else
            {
                g.DrawLine(p, center, targetPoint);

                if (DrawArrow)
                {
                    PointF ptArrow;
                    PointF pt1, pt2;

                    RMAUI2dVector unVector = RMAUI2dVector.SubtractPoints(targetPoint, center);
                    unVector.Unitize();
                    // The arrow triangle has its apex at the center and its base centered
                    // 2×HotSpotRadius out along the line, reaching HotSpotRadius to each side.
                    // With DrawArrow, HotSpotRadius is 6, so the base sits 12 pixels out and spans
                    // 12 pixels.
                    ptArrow = (unVector * (HotSpotRadius * 2f)).PlusPoint(center);
                    unVector.Rotate(Math.PI * .5);
                    unVector.Unitize();
                    pt1 = (unVector * HotSpotRadius).PlusPoint(ptArrow);
                    pt2 = ((-unVector) * HotSpotRadius).PlusPoint(ptArrow);

                    using (System.Drawing.Drawing2D.GraphicsPath graphicsPath = new System.Drawing.Drawing2D.GraphicsPath())
                    {
                        graphicsPath.AddLine(center, pt1);
                        graphicsPath.AddLine(pt1, pt2);
                        graphicsPath.AddLine(pt2, center);
                        using (Brush b = new SolidBrush(p.Color))
                        {
                            g.FillPath(b, graphicsPath);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Converts an angle into the arc angle DrawViewCone2 uses when UseYAxisAsBase: 3π/2 minus
        /// f. So f = 0 gives 3π/2, which is straight up in GDI+ angles (those run clockwise from
        /// +X), and f = π/2 gives π.
        /// </summary>
        float ComputeDrawArcAngle(float f)
        {
	        return (float)((Math.PI * 3.0 / 2.0) - f);
        }
        private void DrawViewCone(Graphics g, RectangleF r, PointF centerPoint)
        {
            // Both branches call DrawViewCone2, which handles the axis choice itself.
            if (this.UseYAxisAsBase)
            {
                this.DrawViewCone2(g, r, centerPoint);
            }
            else
            {
                this.DrawViewCone2(g, r, centerPoint);
            }
        }

        /// <summary>
        /// Fills a 75-alpha wedge by rotating StartVector directly by ±ViewStart and ±ViewEnd, then
        /// outlines the start edge in yellow and the end edge in orange.
        /// </summary>
        private void DrawViewCone1(Graphics g, RectangleF r, PointF ptCenter)
        {
            // These bounds reject UnsetValue. ViewEnd must be strictly below π, so a ViewEnd
            // clamped to exactly π draws no cone.
            if (this.ViewStart >= -Math.PI && this.ViewStart <= Math.PI &&
                        this.ViewEnd >= -Math.PI && this.ViewEnd < Math.PI)
            {
                RMAUI2dVector targetVectorStart, targetVectorEnd;

                targetVectorStart = new RMAUI2dVector(StartVector);

                // Rotate the vector to the correct spot
                if (this.UseYAxisAsBase)
                {
                    targetVectorStart.Rotate(-ViewStart);
                }
                else
                {
                    targetVectorStart.Rotate(ViewStart);
                }

                targetVectorEnd = new RMAUI2dVector(StartVector);

                // Rotate the vector to the correct spot
                if (this.UseYAxisAsBase)
                {
                    targetVectorEnd.Rotate(-ViewEnd);
                }
                else
                {
                    targetVectorEnd.Rotate(ViewEnd);
                }

                float radius = r.Width / 2f;

                using (System.Drawing.Drawing2D.GraphicsPath graphicsPath = new System.Drawing.Drawing2D.GraphicsPath())
                {
                    PointF ptStart = (targetVectorStart * radius).PlusPoint(ptCenter);
                    PointF ptEnd = (targetVectorEnd * radius).PlusPoint(ptCenter);

                    graphicsPath.AddLine(ptCenter, ptStart);
                    var startAngle = ComputeDrawArcAngle(ViewStart);
                    var endAngle = ComputeDrawArcAngle(ViewEnd);
                    // The sweep is startAngle - endAngle, which equals ViewEnd - ViewStart, and
                    // the arc is drawn from endAngle. AddArc takes degrees, hence the conversions.
                    var arcFovAngle = startAngle - endAngle;
                    graphicsPath.AddArc(r, RMAUI_Util.RadianToDegree(endAngle), RMAUI_Util.RadianToDegree(arcFovAngle));
                    graphicsPath.AddLine(ptEnd, ptCenter);
                    using (Brush b = new SolidBrush(Color.FromArgb(75, this.Enabled ? Color.Black : SystemColors.GrayText)))
                    {
                        g.FillPath(b, graphicsPath);
                    }

                    g.DrawLine(Pens.Yellow, ptCenter, ptStart);
                    g.DrawLine(Pens.Orange, ptCenter, ptEnd);
                }

            }
        }
        /// <summary>
        /// Fills the view cone as a 75-alpha wedge from centerPoint: one edge line, the arc along
        /// r, and the other edge line back to the center.
        /// </summary>
        private void DrawViewCone2(Graphics g, RectangleF r, PointF centerPoint)
        {
            if (ViewStart >= -Math.PI && ViewStart <= Math.PI &&
                        ViewEnd >= -Math.PI && ViewEnd < Math.PI)
            {
                // With UseYAxisAsBase, the angles pass through ComputeDrawArcAngle and rotate the
                // +X vector. Otherwise StartVector is rotated by the raw angles, with start and
                // end swapped.
                RMAUI2dVector baseVector =  UseYAxisAsBase ? new RMAUI2dVector(1, 0) : new RMAUI2dVector(StartVector);

                RMAUI2dVector vectorStart = new RMAUI2dVector(baseVector);
                float adjStart = UseYAxisAsBase ? ComputeDrawArcAngle(ViewStart) : ViewEnd;
                vectorStart.Rotate(adjStart);

                RMAUI2dVector vectorEnd = new RMAUI2dVector(baseVector);
                float adjEnd = UseYAxisAsBase ? ComputeDrawArcAngle(ViewEnd) : ViewStart;
                vectorEnd.Rotate(adjEnd);

                float radius = r.Width / 2f;

                PointF ptStart = (vectorStart * radius).PlusPoint(centerPoint);
                PointF ptEnd = (vectorEnd * radius).PlusPoint(centerPoint);

                using (System.Drawing.Drawing2D.GraphicsPath graphicsPath = new System.Drawing.Drawing2D.GraphicsPath())
                {

                    graphicsPath.AddLine(centerPoint, ptStart);
                    // Example with UseYAxisAsBase, ViewStart = -π/4 and ViewEnd = π/4: adjStart =
                    // 7π/4 and adjEnd = 5π/4, so the arc starts at 225° and sweeps 90°. Without
                    // the Y-axis base, 3π/2 is added, the GDI+ angle of the upward StartVector
                    // direction.
                    float arcStart = adjEnd + (UseYAxisAsBase ? 0 : (float)(Math.PI * 3.0f / 2.0f));
                    var arcFovAngle = adjStart - adjEnd;
                    graphicsPath.AddArc(r, RMAUI_Util.RadianToDegree(arcStart), RMAUI_Util.RadianToDegree(arcFovAngle));

                    graphicsPath.AddLine(ptEnd, centerPoint);
                    using (Brush b = new SolidBrush(Color.FromArgb(75, this.Enabled ? Color.Black : SystemColors.GrayText)))
                    {
                        g.FillPath(b, graphicsPath);
                    }
                }
            }

        }
        /// <summary>
        /// Fills a translucent blue wedge of WidthAngle between the two flags, then draws the start
        /// flag in magenta and the end flag in blue. Skipped when WidthAngle is 0 or UnsetValue.
        /// </summary>
        private void DrawWidthAngle(Graphics g, RectangleF r, PointF centerPoint)
        {
            if (WidthAngle > 0.0f)
            {
                RMAUI2dVector vectorStart, vectorEnd;

                GetFlagVectors(out vectorStart, out vectorEnd);

                using (System.Drawing.Drawing2D.GraphicsPath graphicsPath = new System.Drawing.Drawing2D.GraphicsPath())
                {
                    PointF ptStart = vectorStart.PlusPoint(centerPoint);
                    PointF ptEnd = vectorEnd.PlusPoint(centerPoint);

                    graphicsPath.AddLine(centerPoint, ptStart);

                    RMAUI2dVector zeroVector = new RMAUI2dVector(1, 0);
                    // The arc starts at the end flag's direction, as measured from +X by
                    // VectorAngle, and sweeps WidthAngle.
                    float arcStart = (float)RMAUI2dVector.VectorAngle(zeroVector, vectorEnd, false);

                    graphicsPath.AddArc(r, RMAUI_Util.RadianToDegree(arcStart), RMAUI_Util.RadianToDegree(WidthAngle));
                    graphicsPath.AddLine(ptEnd, centerPoint);
                    using (Brush b = new SolidBrush(Color.FromArgb(75, this.Enabled ? Color.Blue : SystemColors.GrayText)))
                    {
                        g.FillPath(b, graphicsPath);
                    }
                    // Draw the flags

                    DrawFlag(g, 
                                this.Enabled ? Brushes.Magenta : SystemBrushes.GrayText,
                                this.Enabled ? Pens.Magenta : SystemPens.GrayText,
                                kWhichAngle.kStart, ptStart);
                    DrawFlag(g,
                                this.Enabled ? Brushes.Blue : SystemBrushes.GrayText,
                                this.Enabled ? Pens.Blue : SystemPens.GrayText,
                                kWhichAngle.kEnd, ptEnd);
                }
            }
        }

        private void DrawFlag(Graphics g, Brush brush, Pen pen, kWhichAngle iWhichAngle, PointF pointOnCircle)
        {
            // pointOnCircle only places this spoke. The triangle is rebuilt by GetFlagPoints from
            // the current angles, the same path HitTest checks, so the drawn flag matches the area
            // that can be grabbed.
            g.DrawLine(pen, DrawCenter, pointOnCircle);

            // Both the path and the region are disposed after filling and outlining.
            using (System.Drawing.Drawing2D.GraphicsPath graphicsPath = GetFlagPoints(iWhichAngle))
            using (Region r = new Region(graphicsPath))
            {
                g.FillRegion(brush, r);
                g.DrawPath(pen, graphicsPath);
            }
        }
        /// <summary>
        ///  Calculates the points of the flag to draw
        /// </summary>
        private void GetFlagVectors(out RMAUI2dVector start, out RMAUI2dVector end)
        {
            // This calculates the points where the flag will point toward
            // We want these calculations to use the same geometry as
            // the clock we are encapsulating, so we calculate the 
            // start & stop angles then rotate half in either direction
            RMAUI2dVector targetVectorStart, targetVectorEnd;

            // Only the target vector places the flags; it already has a length of half
            // DrawRectangle's width.
            GetAzimuthVectors(this.DrawRectangle, this.DrawCenter, out targetVectorStart, out targetVectorEnd);

            targetVectorEnd.Unitize();

            start = new RMAUI2dVector(targetVectorStart.x, targetVectorStart.y);
            // Each flag sits half the width from the azimuth, the start flag at +half and the end
            // flag at -half. The default 1.57 puts them about 0.785 rad (45°) to each side.
            float halfWidthAngle = WidthAngle * 0.5f;
            start.Rotate(halfWidthAngle);

            end = new RMAUI2dVector(targetVectorStart.x, targetVectorStart.y);
            end.Rotate(-halfWidthAngle);

            start.Unitize();
            // Scaled back to the circle radius after Unitize, so both flags sit exactly on the
            // drawn circle.
            float r = this.DrawRectangle.Width * 0.5f;
            start = start * r;

            end.Unitize();
            end = end * r;
        }

        /// <summary>
        /// Absolute base point of one flag on the circle. kEnd selects the end vector; any other
        /// value, kInvalid included, selects the start vector.
        /// </summary>
        private PointF GetFlagPoint(kWhichAngle iWhichAngle)
        {
            RMAUI2dVector ptStartVector, ptEndVector;
            GetFlagVectors(out ptStartVector, out ptEndVector);

            // This returns the end point of the vector drawn as 
            // the flag for the specified angle
            RMAUI2dVector pt = iWhichAngle == kWhichAngle.kEnd ? ptEndVector : ptStartVector;

            return pt.PlusPoint(this.DrawCenter);
        }
        private System.Drawing.Drawing2D.GraphicsPath GetFlagPoints(kWhichAngle iWhichAngle)
        {
            // Overload that looks up the flag's base point first; DrawFlag and HitTest both use
            // it.
            PointF pointOnCircle = GetFlagPoint(iWhichAngle);
            return GetFlagPoints(iWhichAngle, pointOnCircle);
        }
        /// <summary>
        /// Builds a closed triangle from three points: the base point on the circle, a point
        /// FlagSize further out along the radius, and a point FlagSize sideways from that. The
        /// sideways turn has opposite sign for start and end. The caller owns the returned path and
        /// must dispose it.
        /// </summary>
        private System.Drawing.Drawing2D.GraphicsPath GetFlagPoints(kWhichAngle iWhichAngle, PointF pointOnCircle)
        {
            // This function calculates the actual geometry for the flag

            // First we take the vector from the center of the clock
            // to the point on the existing clock circle. i We use this 
            // to calculate this new vector AND one that is perpendicular
            // to it, or at least almost perpendicular
            RMAUI2dVector vector = RMAUI2dVector.SubtractPoints(pointOnCircle, DrawCenter);
            vector.Unitize();
            // With the default FlagSize of 5, the tip lands 5 pixels outside the circle, inside
            // the FlagSize + 2 margin RecalcLayout leaves.
            vector *= this.FlagSize;
            PointF end = vector.PlusPoint(pointOnCircle);

            // We want a vector _mostly_ perpendicular to the first. We calculate that
            // by using the rotate method
            switch (iWhichAngle)
            {
                case kWhichAngle.kEnd:
                    vector.Rotate(-Math.PI / 2f);
                    break;
                default:
                // kInvalid falls through to here and is shaped like the start flag.
                case kWhichAngle.kStart:
                    vector.Rotate(Math.PI / 2f);
                    break;
            }

            // we now have the points
            // The first we know, that is the point on the clock face circle
            // The second is the end vector
            // the third is the perpendicular vector, added to the end vector
            PointF[] pts = new PointF[]             {   pointOnCircle,
                                                        end,
                                                        vector.PlusPoint(end)  };

            // create & return the actual path
            var graphicsPath = new System.Drawing.Drawing2D.GraphicsPath();
            graphicsPath.AddLine(pts[0], pts[1]);
            graphicsPath.AddLine(pts[1], pts[2]);
            graphicsPath.AddLine(pts[2], pts[0]);

            return graphicsPath;
        }

        /// <summary>
        /// Returns kStart or kEnd depending
        /// on where the arrows are above if x & y == point
        /// </summary>
        private kWhichAngle HitTest(Point ptTest)
        {
            // Tests kStart and then kEnd, stopping at the first hit, so where the flags overlap
            // the start flag wins. A point outside both gives kInvalid.
            kWhichAngle result = kWhichAngle.kInvalid;
            for (int i = 0; i < 2 && result == kWhichAngle.kInvalid; i++)
            {
                using (var gp = GetFlagPoints((kWhichAngle)i))
                {
                    // IsVisible tests the point against the path's filled interior.
                    if (gp != null && gp.IsVisible(ptTest))
                    {
                        result = (kWhichAngle)i;
                    }
                }
            }
            return result;
        }

        private void MouseHandler(object sender, System.Windows.Forms.MouseEventArgs e, bool bInvalidate)
        {
            // During a left drag the flag recorded at mouse down is used; otherwise it is the flag
            // under the pointer. Either way the hand cursor shows while over or dragging a flag.
            kWhichAngle activeFlag = MouseButtons.Left == e.Button ? m_MouseMode : this.HitTest(e.Location);

            this.Cursor = activeFlag == kWhichAngle.kInvalid ? this.DefaultCursor :
                        System.Windows.Forms.Cursors.Hand;

            if (MouseButtons.Left == e.Button)
            {
                PointF ptMove = new PointF(e.X, e.Y);

                RMAUI2dVector unMoveVector = RMAUI2dVector.SubtractPoints(ptMove, DrawCenter);
                // Pointers within 4 pixels of the center are ignored, because the direction from
                // the center is unstable there.
                if (unMoveVector.Length() > 4d)
                {
                    double newAzimuth;

                    float myAzimuth = Azimuth;
                    float myWidthAngle = WidthAngle;

                    // A flag is grabbed. The new width is the angle from the other, fixed flag to
                    // the pointer, clamped to 0..2π. The pointer is then rotated back by half that
                    // width, so the azimuth computed below is the middle of the new wedge and the
                    // other flag stays in place.
                    if (m_MouseMode < kWhichAngle.kInvalid)
                    {
                        PointF ptOtherPoint;

                        unMoveVector.Unitize();

                        ptOtherPoint = GetFlagPoint(m_MouseMode == kWhichAngle.kStart ? kWhichAngle.kEnd : kWhichAngle.kStart);

                        RMAUI2dVector unOtherVector = RMAUI2dVector.SubtractPoints(ptOtherPoint, DrawCenter);
                        unOtherVector.Unitize();

                        // The last argument changes how VectorAngle measures, depending on whether
                        // the end flag is being dragged.
                        double dWidthAngle = RMAUI2dVector.VectorAngle(unOtherVector, unMoveVector, kWhichAngle.kEnd == m_MouseMode);

                        WidthAngle = (float)(Math.Max(0, Math.Min(2.0 * Math.PI, dWidthAngle)));

                        RMAUI2dVector tmp = RMAUI2dVector.SubtractPoints(ptMove, DrawCenter);

                        if (m_MouseMode == kWhichAngle.kStart)
                        {
                            tmp.Rotate(-WidthAngle * 0.5f);
                        }
                        else if (m_MouseMode == kWhichAngle.kEnd)
                        {
                            tmp.Rotate(WidthAngle * 0.5f);
                        }
                        ptMove = tmp.PlusPoint(DrawCenter);
                    }

                    // Angle of the pointer from straight up, with screen y flipped. Directly above
                    // the center gives atan2(0, d) = 0 and directly right gives π/2, which
                    // UseYAxisAsBase turns into -π/2 to match the negated rotation in
                    // GetAzimuthVectors.
                    newAzimuth = Math.Atan2(ptMove.X - DrawCenter.X, DrawCenter.Y - ptMove.Y);
                    if (this.UseYAxisAsBase)
                        newAzimuth = -newAzimuth;

                    myAzimuth = (float)newAzimuth;


                    // myWidthAngle holds the width from before this move, while WidthAngle may
                    // already have been updated above. Each event fires only for the value that
                    // actually changed.
                    if (Azimuth != myAzimuth || myWidthAngle != this.WidthAngle)
                    {
                        if (Azimuth != myAzimuth)
                        {
                            Azimuth = myAzimuth;
                            if (AzimuthChanged != null)
                            {
                                AzimuthChanged(sender, e);
                            }
                        }
                        if (myWidthAngle != this.WidthAngle)
                        {
                            if (WidthAngleChanged != null)
                            {
                                WidthAngleChanged(sender, e);
                            }
                        }

                        if (bInvalidate)
                            this.Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// Recalculates layout and redraws
        /// </summary>
        private void RecalcLayout()
        {
            // Client area minus Padding. The circle is the largest square that fits, centered in
            // it.
            Rectangle rClient = this.ClientRectangle;
            rClient.Offset(this.Padding.Left, this.Padding.Top);
            rClient.Width = rClient.Width - (this.Padding.Left + this.Padding.Right);
            rClient.Height = rClient.Height - (this.Padding.Top + this.Padding.Bottom);

            // Halving uses integers, so a 101-pixel width gives 50. Example: a 100x80 client with
            // no Padding and the defaults gives center (50,40), radius 40, m_Rectangle
            // (10,0,80,80), then (17,7,66,66) after the FlagSize + 2 inset and (20,10,60,60) after
            // CirclePadding.
            m_Center = new PointF((float)(rClient.Left + rClient.Width / 2), (float)(rClient.Top + rClient.Height / 2));
            m_Radius = Math.Min(rClient.Width, rClient.Height) * 0.5f;
            m_Rectangle = new RectangleF(m_Center.X - m_Radius, m_Center.Y - m_Radius, m_Radius * 2, m_Radius * 2);

            m_RectangleCircle = m_Rectangle;

            // Reserves FlagSize plus 2 pixels outside the circle so the flag triangles stay within
            // the background square.
            m_RectangleCircle.Inflate(-(FlagSize + 2), -(FlagSize + 2));

            m_RectangleCircle.X += CirclePadding.Left;
            m_RectangleCircle.Width -= CirclePadding.Left + CirclePadding.Right;
            m_RectangleCircle.Y += CirclePadding.Top;
            m_RectangleCircle.Height -= CirclePadding.Top + CirclePadding.Bottom;
        }

        #endregion

        #region ImageWidthButton Private Properties
        /// <summary>
        /// the center of the circle we draw
        /// </summary>
        private PointF DrawCenter
        {
            get { return this.m_Center; }
        }
        /// <summary>
        /// the rectangle for the circle we draw
        /// </summary>
        private RectangleF DrawRectangle
        {
            get { return this.m_RectangleCircle; }
        }
        /// <summary>
        /// the rectangle for the area where the background is drawn
        /// </summary>
        private RectangleF BkGrndRectangle
        {
            get { return this.m_Rectangle; }
        }
        /// <summary>
        /// a vector to assist in calculating things
        /// </summary>
        private RMAUI2dVector StartVector
        {
            // A new vector on each call, so callers can rotate and scale it freely without
            // affecting later calls.
            get { return new RMAUI2dVector(0, -1); }
        }

        /// <summary>
        /// returns a brush to draw the hot spot as per
        /// the current capabilities
        /// </summary>
        /// <param name="bCheckEnabled"></param>
        /// <returns></returns>
        private Brush HotspotBrush(bool bCheckEnabled)
        {
            // Gray when bCheckEnabled is set and the control is disabled; otherwise white or red
            // depending on DrawWhiteHotSpot.
            if (bCheckEnabled && this.Enabled == false)
            {
                return Brushes.Gray;
            }
            else
            {
                return DrawWhiteHotSpot ? Brushes.White : Brushes.Red;
            }
        }
        /// <summary>
        /// returns a pen to draw the hot spot as per
        /// the current capabilities
        /// </summary>
        /// <param name="bCheckEnabled"></param>
        /// <returns></returns>
        private Pen HotspotPen(bool bCheckEnabled)
        {
            Color hsColor = Color.Red;
            if (bCheckEnabled && this.Enabled == false)
            {
                hsColor = Color.Gray;
            }
            else if (DrawWhiteHotSpot)
            {
                hsColor = Color.White;
            }
            // Same color rules as HotspotBrush, at alpha 64. Each call returns a new Pen, which
            // the caller must dispose.
            return new Pen(Color.FromArgb(64, hsColor));

        }

        /// <summary>
        /// hook this up to a numeric up down control and as 
        /// long as the user doesn't enter a bogus value
        /// the numeric up down & this controls update each other
        /// </summary>
        public NumericUpDown NumericUpDownAzimuthBuddy
        {
            get { return m_NumericUpDownAzimuthBuddy; }
            set
            {
                if (m_NumericUpDownAzimuthBuddy != null)
                {
                    // Detaches from the previous control first, so an old NumericUpDown no longer
                    // drives this one.
                    m_NumericUpDownAzimuthBuddy.ValueChanged -= new EventHandler(NumericAzimuthBuddy_ValueChanged);
                }

                m_NumericUpDownAzimuthBuddy = value;

                if (m_NumericUpDownAzimuthBuddy != null)
                {
                    // The buddy gets a -180..180 range and the current azimuth in degrees before
                    // its ValueChanged is hooked, so this setup does not feed back.
                    RMAUI_Util.InitNumericUpDownControl(m_NumericUpDownAzimuthBuddy, -180, 180, RMAUI_Util.RadianToDegree(this.Azimuth));

                    m_NumericUpDownAzimuthBuddy.ValueChanged += new EventHandler(NumericAzimuthBuddy_ValueChanged);
                }
            }
        }
        /// <summary>
        /// keeps this in sync with our numeric up down control
        /// </summary>
        private void NumericAzimuthBuddy_ValueChanged(object sender, EventArgs e)
        {
            if (m_bUpdateAzimuthBuddy && m_NumericUpDownAzimuthBuddy != null)
            {
                // The guard stays off while Azimuth writes back to the buddy and while
                // AzimuthChanged handlers run, so neither can re-enter; it is turned back on at
                // the end.
                m_bUpdateAzimuthBuddy = false;

                this.Azimuth = RMAUI_Util.DegreeToRadian((float)m_NumericUpDownAzimuthBuddy.Value);

                if (AzimuthChanged != null)
                {
                    // Synthetic args with Button None and zero coordinates mark the change as
                    // coming from the buddy.
                    AzimuthChanged(sender, new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0));
                }
                this.Invalidate();
                m_bUpdateAzimuthBuddy = true;
            }
        }

        /// <summary>
        /// hook this up to a numeric up down control and as 
        /// long as the user doesn't enter a bogus value
        /// the numeric up down & this controls update each other
        /// </summary>
        public NumericUpDown NumericUpDownWidthAngleBuddy
        {
            get { return m_NumericUpDownWidthAngleBuddy; }
            set
            {
                if (m_NumericUpDownWidthAngleBuddy != null)
                {
                    m_NumericUpDownWidthAngleBuddy.ValueChanged -= new EventHandler(NumericWidthAngleBuddy_ValueChanged);
                }

                m_NumericUpDownWidthAngleBuddy = value;

                if (m_NumericUpDownWidthAngleBuddy != null)
                {
                    // This range is -180..180; the WidthAngle setter replaces it with 0..360
                    // whenever it writes a value.
                    RMAUI_Util.InitNumericUpDownControl(m_NumericUpDownWidthAngleBuddy, -180, 180, RMAUI_Util.RadianToDegree(this.WidthAngle));

                    m_NumericUpDownWidthAngleBuddy.ValueChanged += new EventHandler(NumericWidthAngleBuddy_ValueChanged);
                }
            }
        }
        /// <summary>
        /// keeps this in sync with our numeric up down control
        /// </summary>
        private void NumericWidthAngleBuddy_ValueChanged(object sender, EventArgs e)
        {
            // Same guarded pattern as the azimuth buddy: degrees are converted to radians, passed
            // through the clamping WidthAngle setter, and WidthAngleChanged is raised.
            if (m_bUpdateWidthAngleBuddy && m_NumericUpDownWidthAngleBuddy != null)
            {
                m_bUpdateWidthAngleBuddy = false;

                this.WidthAngle = RMAUI_Util.DegreeToRadian((float)m_NumericUpDownWidthAngleBuddy.Value);

                if (WidthAngleChanged != null)
                {
                    WidthAngleChanged(sender, new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0));
                }

                this.Invalidate();
                m_bUpdateWidthAngleBuddy = true;
            }
        }

        /// <summary>
        /// The azimuth display on the button. reflects the camera's horizontal measurement
        /// </summary>
        public float Azimuth
        {
            get { return this.m_Azimuth; }
            set
            {
                // The previous guard state is saved and restored rather than set back to true, so
                // a write started from NumericAzimuthBuddy_ValueChanged keeps its guard off.
                bool bSaveAndRestorebUpdateAzimuthBuddy = m_bUpdateAzimuthBuddy;
                m_bUpdateAzimuthBuddy = false;

                // Stored without a range check or a change test. Any value, UnsetValue included,
                // is accepted and repaints when visible.
                m_Azimuth = value;

                if (this.m_NumericUpDownAzimuthBuddy != null &&
                            this.m_Azimuth != UnsetValue)
                {
                    // Minimum and Maximum are reset before Value is assigned, since a
                    // NumericUpDown requires Value to lie between them; the degree value passes
                    // through ClampDecimal first.
                    m_NumericUpDownAzimuthBuddy.Minimum = -180;
                    m_NumericUpDownAzimuthBuddy.Maximum = 180;
                    this.m_NumericUpDownAzimuthBuddy.Value = RMAUI_Util.ClampDecimal(RMAUI_Util.RadianToDegree(this.m_Azimuth));
                }
                m_bUpdateAzimuthBuddy = bSaveAndRestorebUpdateAzimuthBuddy;
                if (this.Visible)
                    this.Invalidate();
            }
        }

        /// <summary>
        /// The camera normally casts a cone towards the horizontal target. This
        /// allows you to compute a view cone for somewhere else, etc..
        /// </summary>
        public float WidthAngle
        {
            get { return this.m_WidthAngle; }
            set
            {
                // UnsetValue passes through unclamped. Other values are limited to 0..2π, so 7
                // becomes about 6.283 and -1 becomes 0.
                float dCheck = UnsetValue;  // treated as unknown

                if (value != UnsetValue)
                {
                    dCheck = Math.Max(0, Math.Min(value, (float)(2.0f * Math.PI)));
                }

                // When the clamped value equals the current one, nothing happens, not even a
                // repaint.
                if (dCheck != m_WidthAngle)
                {
                    m_WidthAngle = dCheck;
                    bool bSaveUpdateWidthAngleBuddy = m_bUpdateWidthAngleBuddy;
                    m_bUpdateWidthAngleBuddy = false;

                    if (this.m_NumericUpDownWidthAngleBuddy != null &&
                                this.m_WidthAngle != UnsetValue)
                    {
                        m_NumericUpDownWidthAngleBuddy.Minimum = 0;
                        m_NumericUpDownWidthAngleBuddy.Maximum = 360;
                        this.m_NumericUpDownWidthAngleBuddy.Value = RMAUI_Util.ClampDecimal(RMAUI_Util.RadianToDegree(this.m_WidthAngle));
                    }
                    m_bUpdateWidthAngleBuddy = bSaveUpdateWidthAngleBuddy;
                    if (this.Visible)
                        this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Normally the button draws a growing, semi-transparent circle in the direction this button is pointing. 
        /// setting this property and the ViewEnd angle restricts the area that the  button will draw.
        /// Valid values (in radians) can be -M_PI to + M_PI <br />
        /// clamps the input into the range -PI (-180 degrees) to PI (180 degrees)
        /// </summary>
		public float ViewStart
        {
            get { return this.m_ViewStart; }
            set
            {
                float d = value;
                // Values above π are wrapped once by 2π and then clamped. For example, 4 becomes
                // about -2.283, 10 becomes 3.717 and is then clamped to π, and -4 is only clamped,
                // to -π. UnsetValue is stored unchanged, which hides the cone.
                if (value != UnsetValue)
                {
                    if (d > Math.PI)
                    {
                        d -= (float)(2 * Math.PI);
                    }
                    d = (float)Math.Max(-Math.PI, Math.Min(Math.PI, d));
                }

                if (d != m_ViewStart)
                {
                    m_ViewStart = d;
                        
                    if (this.Visible)
                        this.Invalidate();
                }
            }
        }
        /// <summary>
        /// Normally the button draws a growing, semi-transparent circle in the direction this button is pointing. 
        /// setting this property and the ViewStart angle restricts the area that the  button will draw.
        /// Valid values (in radians) can be -M_PI to + M_PI <br />
        /// clamps the input into the range -PI (-180 degrees) to PI (180 degrees)
        /// </summary>
		public float ViewEnd
        {
            get { return this.m_ViewEnd; }
            set
            {
                float d = value;

                // Same wrap and clamp as ViewStart. A result of exactly π is stored but fails the
                // cone's strict ViewEnd < π check.
                if (value != UnsetValue)
                {
                    if (d > Math.PI)
                    {
                        d -= (float)(2 * Math.PI);
                    }
                    d = (float)Math.Max(-Math.PI, Math.Min(Math.PI, d));
                }

                if (d != m_ViewEnd)
                {
                    m_ViewEnd = d;
                    if (this.Visible)
                        this.Invalidate();
                }
            }
        }

        public bool UseYAxisAsBase
        {
            get { return this.m_bUseYAxisAsBase; }
            set
            {
                if (value != m_bUseYAxisAsBase)
                {
                    m_bUseYAxisAsBase = value;
                    // Refresh repaints immediately, where Invalidate only queues a repaint.
                    if (this.Visible)
                        this.Refresh();
                }
            }
        }

        public bool DrawWhiteHotSpot
        {
            get { return this.m_bDrawWhiteHotSpot; }
            set
            {
                if (value != m_bDrawWhiteHotSpot)
                {
                    m_bDrawWhiteHotSpot = value;
                    if (this.Visible)
                        this.Refresh();
                }
            }
        }

        public bool DrawArrow
        {
            get { return this.m_bDrawArrow; }
            set
            {
                if (value != m_bDrawArrow)
                {
                    m_bDrawArrow = value;
                    if (this.Visible)
                        this.Refresh();
                }
            }
        }
        public bool DrawGrid
        {
            get { return this.m_bDrawGrid; }
            set
            {
                if (value != m_bDrawGrid)
                {
                    m_bDrawGrid = value;
                    if (this.Visible)
                        this.Refresh();
                }
            }
        }
        /// <summary>
        /// the size (in pixels) of the flag for the start and end angles
        /// </summary>
        public int FlagSize
        {
            get { return m_FlagSize; }
            set
            {
                // Values below 5 become 5. A change rebuilds the layout because the circle's inset
                // depends on FlagSize.
                int dCheck = Math.Max(5, value);
                if (m_FlagSize != dCheck)
                {
                    m_FlagSize = dCheck;
                    RecalcLayout();
                    if (this.Visible)
                        this.Invalidate();
                }
            }
        }

        /// <summary>
        /// use this to insert padding around the circle
        /// </summary>
        public Padding CirclePadding
        {
            get { return this.m_CirclePadding; }
            set
            {
                if (value != m_CirclePadding)
                {
                    m_CirclePadding = value;
                    // Layout is rebuilt only while visible. When hidden, the new padding takes
                    // effect at the next RecalcLayout, from a resize or a FlagSize change.
                    if (this.Visible)
                    {
                        RecalcLayout();
                        this.Refresh();
                }
            }
		}
        }

        public float HotSpotRadius
        {
            get
            {
                // Larger when the arrow is drawn, since this radius also sizes the arrow triangle.
                return this.DrawArrow ? 6 : 4;
            }
        }
        #endregion

        #region ImageWidthButton Disposal
        protected override void Dispose(bool disposing)
        {
            // components is released only on an explicit Dispose, not from the finalizer path.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region ImageWidthButton Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

    }


}
