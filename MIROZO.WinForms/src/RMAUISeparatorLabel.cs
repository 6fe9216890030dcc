using System;
using System.Drawing;
using System.Windows.Forms;

namespace MIROZO.WinForms
{
    /// <summary>
    /// Section heading: the text followed by an etched line to the right edge. With
    /// RMAUI_UseSpecialColor the text and line are drawn in the highlight colour instead of ForeColor.
    /// </summary>
    public class RMAUISeparatorLabel : Label
    {
        private bool m_bUseSpecialColor = true;

        public bool RMAUI_UseSpecialColor
        {
            get { return m_bUseSpecialColor; }
            set
            {
                m_bUseSpecialColor = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Color color = m_bUseSpecialColor ? SystemColors.HotTrack : ForeColor;
            Graphics g = e.Graphics;
            string text = Text ?? "";
            Size textSize = TextRenderer.MeasureText(g, text, Font);
            TextRenderer.DrawText(g, text, Font, new Point(0, (Height - textSize.Height) / 2), color);

            int x = text.Length > 0 ? textSize.Width + 2 : 0;
            int y = Height / 2;
            if (x < Width)
            {
                using (Pen pen = new Pen(color))
                {
                    g.DrawLine(pen, x, y, Width, y);
                }
                g.DrawLine(SystemPens.ControlLightLight, x, y + 1, Width, y + 1);
            }
        }
    }
}
