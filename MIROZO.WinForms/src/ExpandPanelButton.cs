/*
 * Draws a flat button with its own text on the left and an up or down image on the right, the
 * image chosen by Expanded. OnPaint clears to the parent's background and draws everything itself,
 * so the base background paint is suppressed. Mouse enter and leave swap the brushes that the next
 * paint uses for the text and for the disc behind the image.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace MIROZO.WinForms {
    public class ExpandPanelButton : Button {
        bool m_bExpanded;
        IContainer components = null;

        Brush m_TextBrush = SystemBrushes.ControlText;
        Brush m_ButtonBrush = Brushes.Transparent;

        public ExpandPanelButton () {
            InitializeComponent ();
            // Assigning false here still loads the down image even though m_bExpanded already
            // starts false, because the setter sets Image before its change check.
            Expanded = false;
        }

        public bool Expanded {
            get { return m_bExpanded; }
            set {
                Image = value ? MIROZO.WinForms.Properties.Resources.PanelUp : MIROZO.WinForms.Properties.Resources.PanelDown;
                if (value != m_bExpanded) {
                    m_bExpanded = value;
                    if (Visible)
                        Refresh ();
                }
            }
        }

        protected override void OnPaintBackground (PaintEventArgs pevent) {
        }

        protected override void OnPaint (PaintEventArgs pevent) {
            Graphics g = pevent.Graphics;

            Rectangle imageRect = ClientRectangle;
            // The image is right-aligned 4 pixels in from the edge and centred vertically. A
            // 200×24 client with a 16×16 image gives X 180 and Y 4.
            imageRect.X = imageRect.Right - Image.Width;
            imageRect.Width = Image.Width;
            imageRect.Offset (-4, (imageRect.Height - Image.Height) / 2);
            imageRect.Height = Image.Height;

            Rectangle imageRect2 = imageRect;
            // Grown by 2 pixels on each side to make the hover disc, which is 20×20 in the example
            // above.
            imageRect2.Inflate (2, 2);

            g.CompositingQuality = CompositingQuality.HighQuality;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.Clear (Parent == null ? SystemColors.Control : Parent.BackColor);

            g.FillEllipse (m_ButtonBrush, imageRect2);

            g.DrawImage (Image, imageRect, Rectangle.FromLTRB (0, 0, imageRect.Width, imageRect.Height), GraphicsUnit.Pixel);

            using (StringFormat sf = new StringFormat ()) {

                sf.Alignment = StringAlignment.Near;
                sf.LineAlignment = StringAlignment.Center;

                Rectangle nameRect = ClientRectangle;
                nameRect.X += 4;
                // The text runs from 4 pixels in to 4 pixels short of the image, which is 172
                // pixels wide in the example above.
                nameRect.Width = imageRect.Left - nameRect.Left - 4;

                g.DrawString (
                    Text,
                    Font,
                    m_TextBrush,
                    nameRect,
                    sf);

            }
        }


        protected override void OnMouseEnter (EventArgs e) {
            base.OnMouseEnter (e);
            // No repaint is requested here; the highlight brushes take effect on the next paint.
            m_TextBrush = SystemBrushes.HotTrack;
            m_ButtonBrush = SystemBrushes.HotTrack;
        }

        protected override void OnMouseLeave (EventArgs e) {
            base.OnMouseLeave (e);
            m_TextBrush = SystemBrushes.ControlText;
            m_ButtonBrush = Brushes.Transparent;
        }

        protected override void Dispose (bool disposing) {
            if (disposing && components != null)
                components.Dispose ();
            base.Dispose (disposing);
        }

        private void InitializeComponent () {
            components = new Container ();
        }
    }
}
