/*
 * Implements a Windows Forms color picker that paints a hue ring around a saturation/value square
 * into a cached 32-bit ARGB bitmap the size of the client area, then overlays markers for the
 * current color. The current color is held as hue, saturation and value: hue is an angle in
 * radians around the ring, counterclockwise on screen from the positive x axis, and saturation and
 * value run from 0 to 1. Rebuilding the bitmap runs SetColorWheel first, because it computes the
 * center, radii and square rectangle that SetColorSquare, the hit test and the markers all read. A
 * left-button press records which region was hit, and later moves and the release keep updating
 * hue or saturation/value only while the pointer stays in that region. SetHue, SetRGB, SetColor
 * and mouse tracking all repaint and raise ColorWheelColorChanged with the new values.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace MIROZO.WinForms
{
    public class RMAUIColorWheel : Control
    {
        private const double EPS_DIVIDE = 0.000001;
        /// <summary>
        /// Tolerance below which both components of a vector count as zero in IsEmptyVector2d.
        /// </summary>
        private const double EPS_MEDIUM = 0.0000000001;

        /// <summary>
        /// Carries the hue, saturation and value at the moment the event is raised, exposed through
        /// get-only properties.
        /// </summary>
        public class ColorWheelEventArgs : EventArgs
        {
            protected double m_H;
            protected double m_S;
            protected double m_V;

            public ColorWheelEventArgs(double hue, double sat, double val)
            {
                m_H = hue;
                m_S = sat;
                m_V = val;
            }

            public double Hue
            {
                get
                {
                    return m_H;
                }
            }
            public double Sat
            {
                get
                {
                    return m_S;
                }
            }
            public double Val
            {
                get
                {
                    return m_V;
                }
            }
        }

        public delegate void ColorWheelColorChangedEventHandler(Object sender, ColorWheelEventArgs e);

        /// <summary>
        /// Cached rendering of ring and square, recreated whenever its size differs from the client
        /// area and released in Dispose.
        /// </summary>
        protected Bitmap m_Bitmap;
        private double m_H;
        private double m_S;
        private double m_V;
        /// <summary>
        /// Wheel geometry in pixels, computed by SetColorWheel from the bitmap size and zero until
        /// then: the center serves for both x and y, the radius is the ring's outer edge, the min
        /// radius its inner edge, and the square increment is half the side of the square.
        /// </summary>
        private double m_nCenter;
        private double m_nRadius;
        private double m_nMinRadius;
        private double m_nThickness;
        private double m_nSquareInc;

        protected enum kHitTest { kHitNothing, kHitColorSquare, kHitColorCircle };
        /// <summary>
        /// Region under the pointer at the last left-button press; tracking applies only while the
        /// current hit matches it, and the release resets it to kHitNothing.
        /// </summary>
        protected kHitTest m_HitTest;

        /// <summary>
        /// ColorCallback pushes no value to this field; edit_none lets all six fields be written.
        /// </summary>
        public EditField m_EditField = EditField.edit_none;

        public enum EditField { edit_r, edit_g, edit_b, edit_h, edit_s, edit_v, edit_none };

        private System.ComponentModel.IContainer components;

        public RMAUIColorWheel()
        {
            this.InitializeComponent();
        }

        public event ColorWheelColorChangedEventHandler ColorWheelColorChanged;

        public delegate void SetDlgItemIntEventNotification(EditField field, int i);

        /// <summary>
        /// Optional callback through which ColorCallback pushes integer values; when null nothing
        /// is pushed.
        /// </summary>
        public SetDlgItemIntEventNotification SetDlgItemInt;

        private System.Drawing.Bitmap WheelBitmap
        {
            get
            {
                return m_Bitmap;
            }
        }

        public double Hue
        {
            get
            {
                return m_H;
            }
            // Rebuilds the square for the new hue but neither repaints nor raises
            // ColorWheelColorChanged; SetHue does both and also clamps.
            set
            {
                m_H = value;
                SetColorSquare(m_H);
            }
        }
        public float HueF
        {
            get
            {
                return (float)Hue;
            }
        }

        public double Sat
        {
            get
            {
                return m_S;
            }
            // Stores only, with no repaint or event, so callers such as OnSquareMouseTrack repaint
            // themselves.
            set
            {
                m_S = value;
            }
        }
        public float SatF
        {
            get
            {
                return (float)Sat;
            }
        }

        public double Val
        {
            get
            {
                return m_V;
            }
            set
            {
                m_V = value;
            }
        }
        public float ValF
        {
            get
            {
                return (float)Val;
            }
        }

        private bool m_bDrawSquareColorBlip = true;

        /// <summary>
        /// Setting this flag invalidates the control so the marker appears or disappears on the
        /// next paint.
        /// </summary>
        private bool DrawColorSquareBlip
        {
            get
            {
                return m_bDrawSquareColorBlip;
            }
            set
            {
                m_bDrawSquareColorBlip = value;
                Invalidate();
            }
        }

        private bool m_bDrawCircleBlip = true;

        private bool DrawCircleBlip
        {
            get
            {
                return m_bDrawCircleBlip;
            }
            set
            {
                m_bDrawCircleBlip = value;
                Invalidate();
            }
        }

        /// <summary>
        /// All painting happens in the background pass, drawing the cached wheel and markers onto
        /// the supplied Graphics.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
            DrawColorWheel(pevent.Graphics);
        }

        /// <summary>
        /// With a null argument a Graphics is created for the control and disposed at the end; this
        /// is how the setters repaint at once, outside a paint event.
        /// </summary>
        public void DrawColorWheel(Graphics graphics)
        {
            bool doDispose = false;
            if (graphics == null)
            {
                graphics = CreateGraphics();
                doDispose = graphics != null;
            }

            // In the designer only a black fill is drawn, so no bitmap is built there.
            if (graphics != null && DesignMode)
            {
                graphics.Clear(Color.Black);
            }
            //	draw the color wheel
            else if (graphics != null)
            {
                graphics.SmoothingMode = SmoothingMode.HighQuality;

                // Rebuilding on a size change keeps the bitmap exactly as large as the client area
                // before it is drawn at the origin.
                if (WheelBitmap == null || ClientRectangle.Width != WheelBitmap.Width || ClientRectangle.Height != WheelBitmap.Height)
                {
                    CreateWheelBitmap();
                }

                // Stays null when no bitmap has been built yet because the client area had no
                // area; nothing is drawn then.
                if (WheelBitmap != null)
                {
                    //	draw the wheel
                    graphics.DrawImage(WheelBitmap, 0, 0);

                    //	draw Hue blip ?
                    if (DrawCircleBlip)
                    {
                        Point outer = new Point(0, 0);
                        Point inner = new Point(0, 0);

                        // The hue marker is a black line from the inner edge of the ring halfway
                        // into it, along the hue angle.
                        GetHueBlip(ref outer, ref inner);

                        graphics.DrawLine(Pens.Black, outer, inner);
                    }

                    //	draw color blip ?
                    if (DrawColorSquareBlip)
                    {
                        //	draw color wheel blip
                        Point p = ColorBlip;

                        // Two concentric white circles of diameter 8 and 10 centered on the
                        // saturation/value point.
                        graphics.DrawEllipse(Pens.White, p.X - 4, p.Y - 4, 8, 8);
                        graphics.DrawEllipse(Pens.White, p.X - 5, p.Y - 5, 10, 10);
                    }
                }

            }

            // Only a Graphics created here is disposed; one passed in by a paint event belongs to
            // the caller.
            if (doDispose)
            {
                graphics.Dispose();
            }

        }

        /// <summary>
        /// Replaces the cached bitmap with a black one the size of the client area, then paints the
        /// ring and the square for the current hue.
        /// </summary>
        protected bool CreateWheelBitmap()
        {
            // A bitmap cannot have no width or height; the old one is kept until the wheel has an area.
            if (ClientRectangle.Width < 1 || ClientRectangle.Height < 1)
            {
                return false;
            }

            //	delete existing bitmap first
            if (WheelBitmap != null)
            {
                m_Bitmap.Dispose();
            }

            // Format32bppArgb gives 4 bytes per pixel, which the byte-offset arithmetic in
            // SetColorWheel and SetColorSquare relies on.
            m_Bitmap = new Bitmap(ClientRectangle.Width, ClientRectangle.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            if (m_Bitmap != null)
            {

                //	clear the bitmap to black
                Graphics graphics = Graphics.FromImage(m_Bitmap);
                // Opaque black stays in every pixel the ring pass does not write, such as the
                // corners outside the ring.
                graphics.Clear(Color.Black);
                graphics.Dispose();

                // Order matters: SetColorWheel sets the geometry and m_Square that SetColorSquare
                // fills, and it blackens the inside of the ring, which would erase a square drawn
                // before it.
                SetColorWheel();
                SetColorSquare(m_H);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns V limited to the inclusive range L to H.
        /// </summary>
        protected double CLAMP(double V, double L, double H)
        {
            if (V < L) { return L; }
            if (V > H) { return H; }
            return V;
        }

        protected int CLAMP(int V, int L, int H)
        {
            if (V < L) { return L; }
            if (V > H) { return H; }
            return V;
        }

        /// <summary>
        /// Blends linearly from L at A = 0 to H at A = 1; LERP(0.5, 72, 96) gives 84.
        /// </summary>
        private double LERP(double A, double L, double H)
        {
            return (L + ((H - L) * A));
        }

        public void GetRGB(out double r, out double g, out double b)
        {
            HSVToRGB(Hue, Sat, Val, out r, out g, out b);
        }
        public void GetRGB(out float r, out float g, out float b)
        {
            double rr, gg, bb;

            HSVToRGB(Hue, Sat, Val, out rr, out gg, out bb);

            r = (float)rr;
            g = (float)gg;
            b = (float)bb;
        }

        public Color GetColor()
        {
            double R = 0.0;
            double G = 0.0;
            double B = 0.0;

            HSVToRGB(Hue, Sat, Val, out R, out G, out B);

            return ColorFromFractionalRGB(R, G, B);
        }

        public Color ColorFromFractionalRGB(float r, float g, float b)
        {
            return ColorFromFractionalRGB((double)r, (double)g, (double)b);
        }

        /// <summary>
        /// Each fraction is scaled by 255, rounded and clamped to 0..255 with alpha fixed at 255,
        /// so 1.2 gives 306 and then 255, and a negative fraction gives 0.
        /// </summary>
        public Color ColorFromFractionalRGB(double r, double g, double b)
        {
            return Color.FromArgb(255,
                Math.Max(0, Math.Min(255, RMAUI_Util.Round(r * 255))),
                Math.Max(0, Math.Min(255, RMAUI_Util.Round(g * 255))),
                Math.Max(0, Math.Min(255, RMAUI_Util.Round(b * 255))));
        }

        /// <summary>
        /// Writes the converted values straight into the fields, bypassing the property setters,
        /// then rebuilds the square, repaints and raises the change event.
        /// </summary>
        public void SetRGB(double r, double g, double b)
        {
            RGBToHSV(r, g, b, out m_H, out m_S, out m_V);

            SetColorSquare(Hue);
            DrawColorWheel(null);
            FireColorWheelColorChangedEvent();
        }

        public void SetRGB(float r, float g, float b)
        {
            SetRGB((double)r, (double)g, (double)b);
        }


        /// <summary>
        /// Values are stored as given, without clamping, before the square is rebuilt, the control
        /// repainted and the event raised.
        /// </summary>
        public void SetColor(double h, double s, double v)
        {
            m_H = h;
            m_S = s;
            m_V = v;

            SetColorSquare(Hue);
            DrawColorWheel(null);
            FireColorWheelColorChangedEvent();
        }

        public void RGBToHSV(double r, double g, double b, out double h, out double s, out double v)
        {
            RMAUIOnColor oncol = new RMAUIOnColor(r, g, b);
            h = oncol.Hue;
            s = oncol.Saturation;
            v = oncol.Value;

        }

        public void HSVToRGB(double h, double s, double v, out double r, out double g, out double b)
        {
            RMAUIOnColor oncol = new RMAUIOnColor();
            oncol.SetHSV(h, s, v);
            r = oncol.FractionRed;
            g = oncol.FractionGreen;
            b = oncol.FractionBlue;
        }
        /// <summary>
        /// Same conversion as HSVToRGB, but returns RMAUIOnColor's integer channels instead of
        /// fractions.
        /// </summary>
        public void HSVToRGBInt(double h, double s, double v, out int r_out, out int g_out, out int b_out)
        {
            RMAUIOnColor oncol = new RMAUIOnColor();
            oncol.SetHSV(h, s, v);
            r_out = oncol.Red;
            g_out = oncol.Green;
            b_out = oncol.Blue;
        }

        /// <summary>
        /// Sizes the square so its corners sit at 97% of the ring's inner radius, leaving a gap
        /// between square and ring.
        /// </summary>
        private double SquareMultiplier
        {
            get
            {
                return (0.97);
            }
        }

        /// <summary>
        /// Recomputes the wheel geometry from the bitmap size and rewrites the ring pixels,
        /// blackening everything inside the inner radius; the whole bitmap is copied into a managed
        /// byte array under LockBits, edited there and copied back.
        /// </summary>
        protected void SetColorWheel()
        {
            if (WheelBitmap == null || WheelBitmap.Width < 1 || WheelBitmap.Height < 1)
            {
                return;
            }

            Rectangle rect = new Rectangle(0, 0, m_Bitmap.Width, m_Bitmap.Height);

            System.Drawing.Imaging.BitmapData bits = m_Bitmap.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, m_Bitmap.PixelFormat);
            IntPtr ptr = bits.Scan0;
            int width = m_Bitmap.Width;
            int height = m_Bitmap.Height;
            // 32bpp rows need no padding, so the stride is width*4, and bytes 0 to 3 of a pixel
            // hold blue, green, red and alpha.
            int stride = width * (4);
            int nBytes = width * height * 4;
            byte[] rgbValues = new byte[nBytes];
            System.Runtime.InteropServices.Marshal.Copy(ptr, rgbValues, 0, nBytes);

            // The smaller side sets the size so the wheel fits; at 200×200 the center is 100,
            // radius 96, thickness 24, inner radius 72 and half side 72×0.97/√2 ≈ 49.38, giving
            // m_Square at (50, 50) with side 98.
            int min = Math.Min(width, height);

            m_nCenter = min / 2.0;
            m_nRadius = m_nCenter - 4.0;
            double radius2 = (m_nRadius * m_nRadius);
            m_nThickness = m_nRadius * 0.25;
            m_nMinRadius = m_nRadius - m_nThickness;
            double minradius2 = (m_nMinRadius * m_nMinRadius);
            m_nSquareInc = (m_nMinRadius * SquareMultiplier) / RMAUI_Util.SQRT2;

            Point pt;
            pt = new Point();
            pt.Y = pt.X = (int)(m_nCenter - m_nSquareInc);
            m_Square = new Rectangle(pt, new System.Drawing.Size((int)(2 * m_nSquareInc), (int)(2 * m_nSquareInc)));

            // The loops cover the bounding box of the outer circle, clipped to the bitmap; at
            // 200×200 rows and columns 3 through 196 are visited.
            int boxsize = (int)(m_nCenter);
            int boxsize1 = (int)(m_nRadius + 1);

            RMAUI2dVector v0 = new RMAUI2dVector(1, 0);
            RMAUI2dVector v1 = new RMAUI2dVector(1, 0);

            double dx = 0;
            double dy = 0;
            double distance2 = 0;
            double distance = 0;
            double dot = 0;
            double ang = 0;
            double r, g, b;
            double scale = 0;

            for (int i = Math.Max(0, boxsize - boxsize1); i < Math.Min(height, boxsize + boxsize1); i++)
            {
                for (int j = Math.Max(0, boxsize - boxsize1); j < Math.Min(width, boxsize + boxsize1); j++)
                {
                    dx = j - m_nCenter;
                    dy = i - m_nCenter;

                    distance2 = (dx * dx) + (dy * dy);

                    // Pixels strictly between the two radii get a ring color; pixels exactly on a
                    // radius or beyond the outer one keep their existing bytes.
                    if (distance2 > minradius2 && distance2 < radius2)
                    {
                        //	distance from center
                        distance = Math.Sqrt(distance2);

                        //	scale distance to get an antialiased edge
                        if ((m_nRadius - distance) < 3)
                        {
                            // With radius 96, a pixel at distance 94.5 gets value 0.5; the inner
                            // edge fades the same way over its first 3 pixels.
                            scale = (m_nRadius - distance) / 3;
                        }
                        else if ((distance - m_nMinRadius) < 3)
                        {
                            scale = (distance - m_nMinRadius) / 3;
                        }
                        else
                        {
                            scale = 1;
                        }

                        // Hue is the angle between the pixel's direction and +x; acos yields 0..π,
                        // and pixels in array rows above the center (dy < 0) are moved into π..2π.
                        v1.x = dx / distance;
                        v1.y = dy / distance;
                        dot = v1 * v0; //	want to know angle hue is rotated by
                        dot = CLAMP(dot, -1, 1);
                        ang = Math.Acos(dot);
                        if (v1.y < 0)
                        {
                            ang = (2 * Math.PI) - ang;
                        }

                        HSVToRGB(ang, 1, scale, out r, out g, out b);

                        // Color bytes go to the mirrored row height-i-1, so array rows above the
                        // center appear below it; with the angle flip above, hue increases
                        // counterclockwise on screen, matching GetHueBlip and CalculateHue.
                        rgbValues[((height - i - 1) * stride) + (j * (4)) + 2] = (byte)(RMAUI_Util.Round(r * 255));
                        rgbValues[((height - i - 1) * stride) + (j * (4)) + 1] = (byte)(RMAUI_Util.Round(g * 255));
                        rgbValues[((height - i - 1) * stride) + (j * (4))] = (byte)(RMAUI_Util.Round(b * 255));
                        rgbValues[(i * stride) + (j * (4)) + 3] = 255;
                    }
                    else if (distance2 < minradius2)
                    {
                        // Inside the inner radius is blackened, which also clears the previous
                        // square before SetColorSquare paints a new one.
                        rgbValues[((height - i - 1) * stride) + (j * (4)) + 2] = 0;
                        rgbValues[((height - i - 1) * stride) + (j * (4)) + 1] = 0;
                        rgbValues[((height - i - 1) * stride) + (j * (4))] = 0;
                        rgbValues[(i * stride) + (j * (4)) + 3] = 255;
                    }

                }
            }


            // Copy the RGB values back to the bitmap
            System.Runtime.InteropServices.Marshal.Copy(rgbValues, 0, ptr, nBytes);

            m_Bitmap.UnlockBits(bits);
        }

        /// <summary>
        /// Fills m_Square for hue h: each row holds one value, and across the row the color moves
        /// linearly in RGB from the fully saturated color at the left to the saturation-0 gray at
        /// the right. Nothing is drawn while there is no bitmap.
        /// </summary>
        public void SetColorSquare(double h)
        {
            if (WheelBitmap == null || WheelBitmap.Width < 1 || WheelBitmap.Height < 1)
            {
                return;
            }
            Rectangle r = new Rectangle(0, 0, m_Bitmap.Width, m_Bitmap.Height);

            System.Drawing.Imaging.BitmapData bits = m_Bitmap.LockBits(r, System.Drawing.Imaging.ImageLockMode.ReadWrite, m_Bitmap.PixelFormat);
            IntPtr ptr = bits.Scan0;
            int ncomps = 4;
            int nBytes = m_Bitmap.Width * m_Bitmap.Height * ncomps;
            int height = m_Bitmap.Height;
            int stride = m_Bitmap.Width * (ncomps);
            byte[] rgbValues = new byte[nBytes];

            System.Runtime.InteropServices.Marshal.Copy(ptr, rgbValues, 0, nBytes);

            int l = m_Square.Left;
            int t = m_Square.Top;
            int r1 = l + m_Square.Width;
            int b = t + m_Square.Height;

            // Steps use the unrounded side, so with side 98 and dMul ≈ 98.77 the value reaches
            // about 0.98 on the last row and the last column stops just short of the gray end.
            double dMul = m_nSquareInc * 2;
            double incAmt = 1 / dMul;
            double value = 0;
            double dRg = 0, dRh = 0, dGg = 0, dGh = 0, dBg = 0, dBh = 0, dR = 0, dG = 0, dB = 0;

            double dRi = 0, dGi = 0, dBi = 0;

            int iRow = 0;

            // Value starts at 0 on row t, but rows are written mirrored, so value rises upward on
            // screen, matching ColorBlip and OnSquareMouseTrack.
            for (value = 0, iRow = t; iRow < b; value += incAmt, iRow++)
            {
                HSVToRGB(h, 1, value, out dRg, out dGg, out dBg);
                HSVToRGB(h, 0, value, out dRh, out dGh, out dBh);

                dRg *= 255; dGg *= 255; dBg *= 255;
                dRh *= 255; dGh *= 255; dBh *= 255;

                // Per-column step from the saturated color toward the gray, computed once per row.
                dRi = ((dRh - dRg) / dMul);
                dGi = ((dGh - dGg) / dMul);
                dBi = ((dBh - dBg) / dMul);

                dR = dRg; dG = dGg; dB = dBg;
                int i = 0;
                for (i = l; i < r1; i++)
                {
                    rgbValues[(height - iRow - 1) * stride + i * ncomps + 2] = (byte)(RMAUI_Util.Round(dR));
                    rgbValues[(height - iRow - 1) * stride + i * ncomps + 1] = (byte)(RMAUI_Util.Round(dG));
                    rgbValues[(height - iRow - 1) * stride + i * ncomps] = (byte)(RMAUI_Util.Round(dB));
                    if (ncomps > 3) { rgbValues[iRow * stride + i * ncomps + 3] = 255; }
                    dR += dRi; dG += dGi; dB += dBi;
                }
            }

            System.Runtime.InteropServices.Marshal.Copy(rgbValues, 0, ptr, nBytes);

            m_Bitmap.UnlockBits(bits);
        }

        /// <summary>
        /// Copies the geometry cached by SetColorWheel; with no bitmap the outputs keep the
        /// caller's values, which every caller initializes to 0.
        /// </summary>
        private void GetColorRadius(ref double radius_out, ref double minradius_out, ref double xcen_out, ref double ycen_out)
        {
            if (WheelBitmap != null)
            {
                radius_out = m_nRadius;
                minradius_out = m_nMinRadius;
                ycen_out = xcen_out = m_nCenter;
            }
        }

        /// <summary>
        /// Screen rectangle of the saturation/value square, set by SetColorWheel and Empty until
        /// the first bitmap is built.
        /// </summary>
        private Rectangle m_Square = Rectangle.Empty;

        protected Rectangle ColorRect
        {
            get
            {
                return m_Square;
            }
        }

        /// <summary>
        /// Maps saturation 1 to the left edge and 0 to the right, value 1 to the top and 0 to the
        /// bottom, clamped to the rectangle; with the square at (50, 50) and side 98, Sat 0.5 and
        /// Val 1 give (99, 50). Returns Point.Empty before any geometry exists.
        /// </summary>
        protected Point ColorBlip
        {
            get
            {
                Rectangle r = ColorRect;

                if (r.IsEmpty)
                {
                    return Point.Empty;
                }

                double x = LERP(Sat, r.Right, r.Left);
                double y = LERP(Val, r.Bottom, r.Top);

                return (new Point((Math.Max(r.Left, Math.Min(r.Left + r.Width, (int)x))),
                                    (Math.Max(r.Top, Math.Min(r.Top + r.Height, (int)y)))));
            }
        }

        /// <summary>
        /// Both points lie along the hue angle, with y negated for screen coordinates: p0 on the
        /// ring's inner edge and p1 halfway to the outer edge. At 200×200 with hue 0, p0 is (172,
        /// 100) and p1 is (184, 100); with no bitmap the points are left unchanged.
        /// </summary>
        protected void GetHueBlip(ref Point p0, ref Point p1)
        {
            if (WheelBitmap != null)
            {
                double hue = Hue;
                double r = 0.0;
                double innerR = 0.0;
                double cx = 0.0;
                double cy = 0.0;

                GetColorRadius(ref r, ref innerR, ref cx, ref cy);

                double innerRadiusR = LERP(0.5, innerR, r);
                double dbX = (innerR) * Math.Cos(hue) + (cx);
                double dbY = ((innerR) * Math.Sin(hue) * (-1) + (cy));

                p0.X = (int)(dbX);
                p0.Y = (int)(dbY);

                dbX = (innerRadiusR) * Math.Cos(hue) + cx;
                dbY = (innerRadiusR) * Math.Sin(hue) * (-1) + (cy);

                p1.X = (int)dbX;
                p1.Y = (int)dbY;
            }
        }

        /// <summary>
        /// Checks in order: strictly inside the square, within 8 pixels of the saturation/value
        /// marker (so the marker can be grabbed on or just outside the square's edge), then
        /// strictly between the ring's radii. Returns kHitNothing before any geometry exists.
        /// </summary>
        private kHitTest ColorHitTest(int x, int y)
        {
            double r = 0.0;
            double minR = 0.0;
            double dx = 0.0;
            double dy = 0.0;
            double cx = 0.0;
            double cy = 0.0;
            double len = 0.0;

            Rectangle b = ColorRect;
            Point pt;

            //	quick check for the cursor over the displayed color
            if (b.IsEmpty)
            {
                return (kHitTest.kHitNothing);
            }

            if ((x > b.Left) && (x < b.Right) && (y > b.Top) && (y < b.Bottom))
            {
                return kHitTest.kHitColorSquare;
            }

            pt = ColorBlip;

            if ((x > (pt.X - 8)) && (x < (pt.X + 8)) && (y > (pt.Y - 8)) && (y < (pt.Y + 8)))
            {
                return (kHitTest.kHitColorSquare);
            }

            GetColorRadius(ref r, ref minR, ref cx, ref cy);

            dx = (x - cx);
            dy = (y - cy);
            len = Math.Sqrt(dx * dx + dy * dy);

            if (len < r && len > minR)
            {
                return kHitTest.kHitColorCircle;
            }

            return (kHitTest.kHitNothing);
        }

        protected void FireColorWheelColorChangedEvent()
        {
            if (ColorWheelColorChanged != null)
            {
                ColorWheelColorChanged(this, new ColorWheelEventArgs(Hue, Sat, Val));
            }
        }

        /// <summary>
        /// Clamps the point to the square, edges included, so the left edge gives Sat 1, the right
        /// edge 0, the top Val 1 and the bottom 0; with the square's left at 50 and width 98, x =
        /// 99 gives Sat 0.5.
        /// </summary>
        protected void OnSquareMouseTrack(int x, int y)
        {
            if (WheelBitmap != null)
            {
                double adjustedx = 0.0;
                double adjustedy = 0.0;
                double widthf = 0.0;
                double heightf = 0.0;

                Rectangle r = ColorRect;
                x = CLAMP(x, r.Left, r.Right);
                y = CLAMP(y, r.Top, r.Bottom);

                x -= (r.Left);
                y -= (r.Top);

                widthf = r.Right - r.Left;
                heightf = r.Bottom - r.Top;

                adjustedx = x;
                adjustedy = y;

                Sat = 1.0 - (adjustedx / widthf);
                Val = 1.0 - (adjustedy / heightf);

                DrawColorWheel(null);
                FireColorWheelColorChangedEvent();
            }
        }

        /// <summary>
        /// True when both components are within EPS_MEDIUM of zero.
        /// </summary>
        protected bool IsEmptyVector2d(double x, double y)
        {
            if (Math.Abs(x) < EPS_MEDIUM && Math.Abs(y) < EPS_MEDIUM) { return true; }

            else return false;
        }

        //	converts x,y to hue
        protected double CalculateHue(int x, int y)
        {
            if (WheelBitmap == null)
            {
                return 0.0;
            }

            double r = 0.0;
            double ir = 0.0;
            double cx = 0.0;
            double cy = 0.0;
            double dx = 0.0;
            double dy = 0.0;
            double dot = 0.0;
            double ang = 0.0;

            RMAUI2dVector v1 = new RMAUI2dVector(), v0 = new RMAUI2dVector();

            GetColorRadius(ref r, ref ir, ref cx, ref cy);

            dx = (x - cx); dy = (y - cy);

            v0.x = 1.0; v0.y = 0.0;
            v1.x = dx; v1.y = dy;

            // A point exactly on the center has no direction and yields hue 0.
            if (IsEmptyVector2d(v1.x, v1.y)) { return 0.0; }

            v1.Unitize();

            dot = v1 * v0;
            dot = CLAMP(dot, -1.0, 1.0);
            ang = Math.Acos(dot);

            // Screen y grows downward, so a point 10 pixels straight above the center has dy =
            // -10, gives acos(0) = π/2 and keeps it, while a point straight below gets 3π/2.
            if (v1.y > 0) { ang = 2 * Math.PI - ang; }

            return ang;
        }

        protected void OnCircleMouseTrack(int x, int y)
        {
            if (WheelBitmap != null)
            {
                SetHue(CalculateHue(x, y));
            }
        }

        public void SetHue(double h)
        {
            // Pure black (Val 0 with Sat 0 or 1) and white (Sat 0, Val 1) are reset to full
            // saturation and value, so the picked hue shows in the color.
            if ((Val == 0.0 && (Sat == 0.0 || Sat == 1.0)) ||
                (Sat == 0.0 && Val == 1.0))
            {
                Sat = 1.0;
                Val = 1.0;
            }

            // Clamped to 0..360; hues from CalculateHue lie in 0..2π, inside that range.
            m_H = Math.Max(0.0, Math.Min(360.0, h));
            SetColorSquare(Hue);
            DrawColorWheel(null);
            FireColorWheelColorChangedEvent();
        }

        /// <summary>
        /// Only the left button starts tracking; the region hit is stored in m_HitTest and the
        /// first update is applied at once.
        /// </summary>
        private void RMAUIColorWheel_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (DesignMode) return;

            if (e.Button != System.Windows.Forms.MouseButtons.Left) return;

            m_HitTest = ColorHitTest(e.X, e.Y);
            switch (m_HitTest)
            {
                case kHitTest.kHitColorCircle:
                    OnCircleMouseTrack(e.X, e.Y);
                    break;
                case kHitTest.kHitColorSquare:
                    OnSquareMouseTrack(e.X, e.Y);
                    break;
            }
        }

        /// <summary>
        /// Updates only while the pointer is in the region hit at the press; before any press and
        /// after the release m_HitTest is kHitNothing, so plain hovering changes nothing.
        /// </summary>
        private void OnMouseTrack(System.Windows.Forms.MouseEventArgs e)
        {
            if (DesignMode) return;

            kHitTest test = ColorHitTest(e.X, e.Y);

            if (m_HitTest == test)
            {
                switch (test)
                {
                    case kHitTest.kHitColorCircle:
                        OnCircleMouseTrack(e.X, e.Y);
                        break;
                    case kHitTest.kHitColorSquare:
                        OnSquareMouseTrack(e.X, e.Y);
                        break;
                }
            }
        }

        private void RMAUIColorWheel_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            OnMouseTrack(e);
        }

        /// <summary>
        /// Applies the release position before clearing the recorded region.
        /// </summary>
        private void RMAUIColorWheel_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (DesignMode) return;
            if (e.Button != System.Windows.Forms.MouseButtons.Left) return;

            OnMouseTrack(e);
            m_HitTest = kHitTest.kHitNothing;
        }

        /// <summary>
        /// Turns an HSV color into six integers pushed through SetDlgItemInt: red, green and blue
        /// as 0..255, saturation and value scaled to 0..255, and hue converted from radians to
        /// degrees; h = π/2 gives 90 and s = 1 gives 255. The field named by m_EditField is
        /// skipped, and Refresh runs whether or not a callback is set.
        /// </summary>
        public void ColorCallback(double h, double s, double v)
        {
            s = CLAMP(s, 0.0, 1.0);
            v = CLAMP(v, 0.0, 1.0);

            double r = 0.0;
            double g = 0.0;
            double b = 0.0;

            HSVToRGB(h, s, v, out r, out g, out b);

            // Clamping the fractions keeps the scaled channels within 0..255.
            r = CLAMP(r, 0.0, 1.0);
            g = CLAMP(g, 0.0, 1.0);
            b = CLAMP(b, 0.0, 1.0);

            r *= 255.0; g *= 255.0; b *= 255.0;

            int iRed = RMAUI_Util.Round(r);
            int iGreen = RMAUI_Util.Round(g);
            int iBlue = RMAUI_Util.Round(b);

            s *= 255.0;
            v *= 255.0;

            h = h * 180.0 / Math.PI;

            int iHue = RMAUI_Util.Round(h);
            int iSat = RMAUI_Util.Round(s);
            int iVal = RMAUI_Util.Round(v);

            if (SetDlgItemInt != null)
            {
                if (m_EditField != EditField.edit_h)
                {
                    SetDlgItemInt(EditField.edit_h, iHue);
                }

                if (m_EditField != EditField.edit_s)
                {
                    SetDlgItemInt(EditField.edit_s, iSat);
                }

                if (m_EditField != EditField.edit_v)
                {
                    SetDlgItemInt(EditField.edit_v, iVal);
                }

                if (m_EditField != EditField.edit_r)
                {
                    SetDlgItemInt(EditField.edit_r, iRed);
                }

                if (m_EditField != EditField.edit_g)
                {
                    SetDlgItemInt(EditField.edit_g, iGreen);
                }

                if (m_EditField != EditField.edit_b)
                {
                    SetDlgItemInt(EditField.edit_b, iBlue);
                }
            }

            Refresh();
        }

        /// <summary>
        /// Also releases the cached bitmap and sets it to null, so drawing code sees no bitmap
        /// rather than a disposed one.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            if (disposing && m_Bitmap != null)
            {
                m_Bitmap.Dispose();
                m_Bitmap = null;
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Subscribes the three mouse handlers that drive hue and saturation/value tracking.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // RMAUIColorWheel
            // 
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.RMAUIColorWheel_MouseMove);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.RMAUIColorWheel_MouseDown);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.RMAUIColorWheel_MouseUp);
            this.ResumeLayout(false);

        }
    }
}
