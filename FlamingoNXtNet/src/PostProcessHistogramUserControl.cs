/*
 * Builds a histogram of an image's grey values and lets the user pick a white point by clicking on
 * it. UpdateFromView makes one bin per inner pixel column. It reads three channels per pixel from
 * the plug-in's image, merges them with GetMonochromeValue and counts each result into a bin.
 * OnPaint scales the bars to the fullest bin and draws the white point as a red line. A left click
 * inside the border sets the white point as a fraction of the inner width, repaints and raises
 * WhitePointChanged. The bin count follows the width at the time UpdateFromView runs, and the
 * photometric flag chooses its channels, so that flag must be set first.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.Drawing;

namespace FlamingoNXtNet
{
    public partial class PostProcessHistogramUserControl : Panel
    {
        /// <summary>
        /// Bin counts, one per inner column as of the last UpdateFromView; empty until then.
        /// </summary>
        List<int> m_aValues = new List<int>();
        /// <summary>
        /// Fraction of the inner width, 0.9 by default.
        /// </summary>
        double m_dWhitePoint = 0.9;

        /// <summary>
        /// Raised only by a click, not by the WhitePoint setter.
        /// </summary>
        public EventHandler WhitePointChanged;

        /// <summary>
        /// When true, bins use luminance channels divided by the maximum luminance, and OnPaint
        /// omits the grey strip.
        /// </summary>
        bool m_bPhotometric;

        /// <summary>
        /// Replaces an existing System.Windows.Forms.Panel with a PrePro UserControl
        /// <para>Please keep in mind that ALL original controls of the old panel will still exist and are NOT deleted.</para>
        /// </summary>
        /// <param name="form">The Control that contains the old Panel</param>
        /// <param name="panel">A reference to the old Panel</param>
        /// <returns>The new control</returns>
        public static PostProcessHistogramUserControl ReplacePanelWithHistogram(Control form, ref Panel panel)
        {
            // Copies layout and look from the old panel; its child controls are not moved to the
            // new one.
            PostProcessHistogramUserControl newControl = new PostProcessHistogramUserControl();

            newControl.Name = panel.Name;
            newControl.Location = panel.Location;
            newControl.Size = panel.Size;
            newControl.Anchor = panel.Anchor;
            newControl.Visible = panel.Visible;
            newControl.Enabled = panel.Enabled;
            newControl.TabIndex = panel.TabIndex;
            newControl.TabStop = panel.TabStop;
            newControl.Font = panel.Font;
            newControl.BackColor = panel.BackColor;
            newControl.ForeColor = panel.ForeColor;

            form.Controls.Remove(panel);
            panel.Dispose();
            panel = null;

            // The caller's variable now refers to the histogram, so later code using it reaches
            // the new control.
            panel = newControl;
            form.Controls.Add(newControl);

            return newControl;
        }


        public PostProcessHistogramUserControl()
        {
            // ResizeRedraw repaints on every resize; double buffering avoids flicker from the many
            // one-pixel fills.
            this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            this.InitializeComponent();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Zero when there are no bins or all are empty; returning here avoids dividing by zero
            // below.
            if (0 == GetMaxValue)
            {
                base.OnPaint(e);
                return;
            }

            Graphics g = e.Graphics;
            g.FillRectangle(SystemBrushes.Control, this.ClientRectangle);

            Rectangle r = this.ClientRectangle;
            // Inner area is one pixel in from each edge, less one more in width and height;
            // OnMouseDown and UpdateFromView use the same sum, so bins, bars and clicks share
            // columns. Example: client width 202 gives 199.
            r.Inflate(-1, -1);
            r.Width -= 1;
            r.Height -= 1;

            int iMaxHeight = r.Height;

            if (!m_bPhotometric)
            {
                // Leaves 10 pixels at the bottom: a 2-pixel gap and the 8-pixel grey strip.
                iMaxHeight -= 10;
            }

            // The scale is taken after the strip is removed, so the tallest bar fills the height
            // left above it. Example: 100 pixels left and max count 50 give 2 pixels per count.
            double dScale = (double)iMaxHeight / GetMaxValue;

            for (int i = 0; i < m_aValues.Count; i++)
            {
                int iHeightBar = (int)(m_aValues[i] * dScale);

                // Bars rise from iMaxHeight and sit at x = i from the client's left edge.
                g.FillRectangle(Brushes.Black, i, iMaxHeight - iHeightBar, 1, iHeightBar);

                if (!m_bPhotometric)
                {
                    // Grey level for this bin: bin 100 of 200 bins gives 127. The bin count, not
                    // the present width, is used, as the control may have been resized since.
                    int iValue = (int)((double)i / m_aValues.Count * 255.0);

                    using (Brush sb = new SolidBrush(Color.FromArgb(255, iValue, iValue, iValue)))
                    {
                        g.FillRectangle(sb, i, iMaxHeight + 2, 1, 8);
                    }
                }
            }

            // White Point
            {
                // Example: inner width 199 and white point 0.9 give x = 179.
                int x = (int)(r.Width * m_dWhitePoint);
                g.FillRectangle(Brushes.Red, x, 0, 1, iMaxHeight);
            }

            // Frame
            r = this.ClientRectangle;
            // Less one so the right and bottom lines fall inside the client area.
            r.Width -= 1;
            r.Height -= 1;

            g.DrawRectangle(SystemPens.ControlText, r);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (e.Button == MouseButtons.Left)
            {
                Rectangle rClient = this.ClientRectangle;
                rClient.Inflate(-1, -1);
                rClient.Width -= 1;
                rClient.Height -= 1;

                // Clicks on the border are ignored; e.X counts from the client's left edge, so x
                // 100 with width 199 gives about 0.50.
                if (rClient.Contains(e.Location))
                {
                    m_dWhitePoint = (double)e.X / rClient.Width;

                    // Repaints at once, before handlers run.
                    this.Refresh();

                    if (WhitePointChanged != null)
                    {
                        WhitePointChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        public void UpdateFromView(PostProcess.PostProcessPlugIn pPlugIn)
        {
            // A null plug-in leaves the previous bins as they are.
            if (pPlugIn == null)
            {
                return;
            }

            Rectangle rClient = this.ClientRectangle;
            rClient.Inflate(-1, -1);
            rClient.Width -= 1;
            rClient.Height -= 1;

            // Bin width in normalised units: 199 bins give about 0.005 each.
            double dBinWidth = 1.0 / rClient.Width;

            // Generate Bins
            m_aValues.Clear();
            for (int i = 0; i < rClient.Width; i++)
            {
                m_aValues.Add(0);
            }

            int w = pPlugIn.Width;
            int h = pPlugIn.Height;

            // Without photometric mode the divisor stays 1, so values above 1 fall into the last
            // bin.
            double dMaxValue = 1.0;
            Guid[] aIds = new Guid[] { PostProcess.PostProcessPlugIn.PPID_RED, PostProcess.PostProcessPlugIn.PPID_GREEN, PostProcess.PostProcessPlugIn.PPID_BLUE };
            if (m_bPhotometric)
            {
                aIds[0] = PostProcess.PostProcessPlugIn.PPID_LUMINANCE_RED;
                aIds[1] = PostProcess.PostProcessPlugIn.PPID_LUMINANCE_GREEN;
                aIds[2] = PostProcess.PostProcessPlugIn.PPID_LUMINANCE_BLUE;

                dMaxValue = pPlugIn.GetMaxLuminance();
            }

            int iIndexLast = m_aValues.Count - 1;

            float[] aVal = new float[3];    // photometric luminance has 3 values
            // Populate
            for (int x = 0; x < w; x++)
            {
                for (int y = 0; y < h; y++)
                {
                    // Pixels whose channels cannot be read are not counted.
                    if (pPlugIn.Image.GetChannelValues(ref aIds, x, y, ref aVal, 3))
                    {
                        double dValue = GetMonochromeValue(ref aVal);
                        dValue /= dMaxValue;

                        // Example with 199 bins: value 0.5 gives 99.5, truncated to 99; value 1.0
                        // gives 199, clamped below to 198.
                        int i = (int)(dValue / dBinWidth);

                        // Range
                        if (i > iIndexLast)
                        {
                            i = iIndexLast;
                        }
                        if (i < 0)
                        {
                            i = 0;
                        }

                        m_aValues[i] = m_aValues[i] + 1;
                    }
                }
            }
        }


        /// <summary>
        /// Reads the first three entries. The weights sum to 1, so equal inputs keep their value:
        /// 0.5, 0.5, 0.5 gives 0.5.
        /// </summary>
        protected float GetMonochromeValue(ref float[] values)
        {
            // Do to luminance
            return 0.30f * values[0] + 0.59f * values[1] + 0.11f * values[2];
        }

        // Properties
        public int GetMaxValue
        {
            get
            {
                // Starts at zero, so an empty list yields 0; OnPaint calls this twice, and each
                // call scans every bin.
                int iMax = 0;

                for (int i = 0; i < m_aValues.Count; i++)
                {
                    if (m_aValues[i] > iMax)
                    {
                        iMax = m_aValues[i];
                    }
                }

                return iMax;
            }
        }

        public bool UsePhotometricValues
        {
            get
            {
                return m_bPhotometric;
            }
            set
            {
                // Does not rebuild the bins; UpdateFromView must run again for the change to show.
                m_bPhotometric = value;
            }
        }

        public double WhitePoint
        {
            get
            {
                return m_dWhitePoint;
            }
            set
            {
                // Stored as given, with no range check, repaint or event.
                m_dWhitePoint = value;
            }
        }
    }
}
