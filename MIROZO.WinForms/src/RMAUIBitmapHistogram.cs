/*
 * A WinForms control that counts pixels into 256 brightness bins, from a bitmap or a supplied
 * array, and paints them as vertical bars. Loading data clears the bins, fills them, computes max,
 * mean and median, and then RecalcLayout derives the bar width, the height scale for each display
 * style and an optional gray scale strip. Redraw then repaints. OnPaint only reads those cached
 * layout values, so RecalcLayout must run after any change to size, scale visibility or
 * statistics. Kept copies of the unsorted and sorted bins let ShowSortedGraph swap which order
 * Histogram holds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;

namespace MIROZO.WinForms
{
	public class RMAUIBitmapHistogram : UserControl
	{
		#region Fields
		/// <summary>
		/// Bin counts indexed by brightness 0..255. OnPaint draws whatever this holds, which is the
		/// sorted order while ShowSortedGraph is on.
		/// </summary>
		public readonly long[] Histogram = new long[256];
		private PaintEventHandler m_Paint;
		/// <summary>
		/// Snapshots written by CalculateMaxMedianAndMean. ShowSortedGraph copies one of the two
		/// back into Histogram.
		/// </summary>
		private long[] m_UnsortedHistogram = new long[256];
		private long[] m_SortedHistogram = new long[256];
		private long m_Max;
		private long m_Mean;
		private long m_Median;
		private bool m_UseGrayScale;
		private bool m_bShowScale;
		private bool m_bShowSortedGraph;
		private DisplayStyle m_DisplayStyle = DisplayStyle.median;
		public enum DisplayStyle { fit, median, mean }

		private RectangleF m_rGraph = RectangleF.Empty;
		private float m_BarWidth;
		private float m_BarHeightScaleFit;
		private float m_BarHeightScaleMedian;
		private float m_BarHeightScaleMean;
		public const int ScaleHeight = 6;

		private Bitmap m_ScaleBitmap;
		private System.ComponentModel.IContainer components;
		#endregion

		#region Constructor
		public RMAUIBitmapHistogram()
		{
			// With double buffering and ResizeRedraw, the whole client area is repainted in
			// OnPaint on every resize without flicker.
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			BackColor = Color.White;
			ForeColor = Color.DarkGray;
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		#endregion

		#region Paint
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;

			using(Brush bg = new SolidBrush(Enabled ? BackColor : SystemColors.Control)) {
				g.FillRectangle(bg, this.ClientRectangle);
			}

			RectangleF rGraph = GraphRectangle;
			float barWidth = BarWidth;
			float barHeightScale = BarHeightScale;

			float baseLine = rGraph.Bottom;
			RectangleF rBar = RectangleF.Empty;
			rBar.Width = barWidth;
			// An OverflowException thrown while drawing is swallowed, and the remaining bars are
			// skipped.
			try {
				using(Brush bar = new SolidBrush(Enabled ? ForeColor : SystemColors.GrayText)) {
					for(int i = 0; i < Histogram.Length; i++) {
						if(Histogram[i] > 0) {
							// Bars sit side by side from the left. With a graph 512 wide, each bar
							// is 2 wide and bin 10 starts at Left + 20.
							rBar.X = rGraph.Left + i * barWidth;
							// In median style with a graph 100 high and a median of 50, the scale
							// is 1. A bin of 150 then rises 150 above the baseline, past the top
							// of the graph.
							rBar.Height = Histogram[i] * barHeightScale;
							rBar.Y = baseLine - rBar.Height;
							if(Enabled && GrayScaleGraph) {
								// Each bar is painted in its own gray level, so bin i uses RGB (i,
								// i, i).
								using(Brush grayBrush = new SolidBrush(Color.FromArgb(255, i, i, i)))
									g.FillRectangle(grayBrush, rBar);
							} else
								g.FillRectangle(bar, rBar);
						}
					}
				}
			} catch(OverflowException) { }
			if(ShowScale && m_ScaleBitmap != null) {
				// The scale strip is anchored to the bottom of the client area, and a separator
				// line is drawn along its top edge.
				int top = this.ClientRectangle.Bottom - m_ScaleBitmap.Height;
				g.DrawImage(m_ScaleBitmap, new Point((int)rGraph.Left, top));
				g.DrawLine(Pens.DarkGray, (int)rGraph.Left, top, (int)rGraph.Right, top);
			}

			// RMAUI_Paint subscribers run after the bars and the scale, so they draw on top of
			// both.
			if(m_Paint != null)
				m_Paint(this, e);
		}

		public event PaintEventHandler RMAUI_Paint {
			add { m_Paint = (PaintEventHandler)Delegate.Combine(m_Paint, value); }
			remove { m_Paint = (PaintEventHandler)Delegate.Remove(m_Paint, value); }
		}
		#endregion

		#region Recalc layout and make scale bitmap
		/// <summary>
		/// Recalculate bar width, graph rectangle, bar height scale and scale bitmap
		/// </summary>
		void RecalcLayout()
		{
			m_rGraph = ClientRectangle;

			if(ShowScale) {
				// Reserves 6 pixels for the scale bitmap plus 1 for the separator line.
				m_rGraph.Height -= ScaleHeight + 1;
			}

			// This is float division, so a graph 300 wide gives bars about 1.17 wide. A zero width
			// is forced up to 1.
			m_BarWidth = m_rGraph.Width / Histogram.Length;
			if(m_BarWidth <= 0) {
				m_BarWidth = 1;
			}

			// Math.Max(1, …) avoids dividing by zero on an empty histogram. The median and mean
			// scales map twice that value to full height, so a bin equal to the median reaches
			// mid-height.
			m_BarHeightScaleFit = m_rGraph.Height / Math.Max(1, m_Max);
			m_BarHeightScaleMedian = m_rGraph.Height / Math.Max(1, m_Median * 2);
			m_BarHeightScaleMean = m_rGraph.Height / Math.Max(1, m_Mean * 2);

			if(m_ScaleBitmap != null) {
				// The strip is rebuilt only when the graph width changes.
				if(m_ScaleBitmap.Width != (int)m_rGraph.Width) {
					m_ScaleBitmap.Dispose();
					m_ScaleBitmap = null;
				}
			}

			if(m_ScaleBitmap == null) {
				try {
					m_ScaleBitmap = new Bitmap((int)m_rGraph.Width, ScaleHeight, PixelFormat.Format24bppRgb);
					Graphics g = Graphics.FromImage(m_ScaleBitmap);
					g.FillRectangle(Brushes.White, 0, 0, m_ScaleBitmap.Width, m_ScaleBitmap.Height);
					// Each gray level takes the integer bar width, at least 1. At width 300 each
					// level is 1 pixel, so the strip covers 256 of 300 pixels. If bitmap creation
					// fails, for example at zero width, the catch leaves m_ScaleBitmap null, and
					// OnPaint skips the scale.
					Rectangle r = new Rectangle(0, 0, Math.Max(1, (int)m_BarWidth), m_ScaleBitmap.Height);
					for(int i = 0; i < 256; i++) {
						using(Brush grayBrush = new SolidBrush(Color.FromArgb(255, i, i, i))) {
							g.FillRectangle(grayBrush, r);
						}
						r.X += r.Width;
					}
					g.Dispose();
				} catch { }
			}
		}
		#endregion

		#region Control Event handlers
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			RecalcLayout();
		}
		#endregion

		#region Histogram
		/// <summary>Clear the Histogram values</summary>
		public void ClearHistogram()
		{
			for(int i = 0; i < Histogram.Length; i++)
				Histogram[i] = 0;
			m_Median = m_Mean = m_Max = 0;
		}

		/// <summary>Set the Histogram from a bitmap</summary>
		/// <param name="value">Bitmap to use to create the histogram</param>
		public void SetHistogramBitmap(Bitmap value)
		{
			ClearHistogram();

			if(value != null && value.Width > 0 && value.Height > 0) {
				for(int y = 0; y < value.Height; y++)
					for(int x = 0; x < value.Width; x++) {
						Color color = value.GetPixel(x, y);
						// Brightness is the integer average of R, G and B, so pure red (255, 0, 0)
						// lands in bin 85.
						Histogram[(color.R + color.G + color.B) / 3]++;
					}
				CalculateMaxMedianAndMean();
			}

			Redraw();
		}

		/// <summary>Set the Histogram from an array</summary>
		/// <param name="histogram">Values used to create the histogram</param>
		public void SetHistogram(long[] histogram)
		{
			ClearHistogram();

			if(histogram != null) {
				// Exactly 256 entries are read from the supplied array.
				for(int i = 0; i < Histogram.Length; i++)
					Histogram[i] = histogram[i];
				CalculateMaxMedianAndMean();
			}

			Redraw();
		}
		#endregion

		#region Histogram statistics
		/// <summary>
		/// Calculate the Max, Median and Mean from the Histogram.
		/// </summary>
		/// <remarks>
		/// This routine is a bit slow as it uses a List to store and sort the histogram values.
		/// </remarks>
		protected void CalculateMaxMedianAndMean()
		{
			// calculate max and mean in 1 loop
			for(int i = 0; i < Histogram.Length; i++) {
				long value = Histogram[i];
				// Max and mean accumulate onto the current fields, which relies on ClearHistogram
				// having zeroed them; both callers do that first.
				m_Max = Math.Max(m_Max, value);
				m_Mean += value;
			}
			// The mean is the average count per bin using integer division, so 1000 pixels give
			// 1000 / 256 = 3.
			m_Mean = m_Mean / Histogram.Length;

			// calculate median
			List<long> list = new List<long>(Histogram);
			list.Sort();
			// With 256 bins, index is 128 and the count is even, so the median is the average of
			// sorted entries 127 and 128.
			int index = list.Count / 2;
			if((index * 2) < list.Count)
				m_Median = list[index];
			else
				m_Median = (list[index - 1] + list[index]) / 2;

			for(int i = 0; i < Histogram.Length; i++)
				m_UnsortedHistogram[i] = Histogram[i];

			// The sorted copy is in ascending order.
			m_SortedHistogram = list.ToArray();

			// recalculate layout with new max, median and mean
			RecalcLayout();
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			string s = "Unsorted list:";
			for(int i = 0; i < m_UnsortedHistogram.Length; i++)
				s += "\r\n" + i + ": " + m_UnsortedHistogram[i];
			s += "\r\nSorted list:";
			for(int i = 0; i < m_SortedHistogram.Length; i++)
				s += "\r\n" + i + ": " + m_SortedHistogram[i];
			// Writes both lists to Histogram.txt on the desktop, replacing any existing file.
			File.WriteAllText(Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + Path.DirectorySeparatorChar + "Histogram.txt", s);
		}

		public DisplayStyle GraphDisplayStyle {
			set {
				if(m_DisplayStyle != value) {
					m_DisplayStyle = value;
					Redraw();
				}
			}
			get { return m_DisplayStyle; }
		}

		public bool GrayScaleGraph {
			set {
				if(m_UseGrayScale != value) {
					m_UseGrayScale = value;
					Redraw();
				}
			}
			get { return m_UseGrayScale; }
		}

		public bool ShowScale {
			set {
				if(m_bShowScale != value) {
					m_bShowScale = value;
					// Showing or hiding the scale changes the graph height, so the layout is
					// recalculated before repainting.
					RecalcLayout();
					Redraw();
				}
			}
			get { return m_bShowScale; }
		}

		public bool ShowSortedGraph {
			set {
				if(m_bShowSortedGraph != value) {
					m_bShowSortedGraph = value;
					// Max, mean and median are not recomputed here because sorting only reorders
					// the same values.
					for(int i = 0; i < Histogram.Length; i++) {
						if(value)
							Histogram[i] = m_SortedHistogram[i];
						else
							Histogram[i] = m_UnsortedHistogram[i];
					}
					Redraw();
				}
			}
			get { return m_bShowSortedGraph; }
		}
		#endregion

		public void Redraw()
		{
			if(Visible && Handle != IntPtr.Zero)
				Refresh();
		}

		#region Misc functions/properties
		public float BarWidth {
			get { return m_BarWidth; }
		}

		public float BarHeightScale {
			get {
				// The fit style scales the largest bin to full height. The median and mean styles
				// can let taller bins overflow the graph.
				if(GraphDisplayStyle == DisplayStyle.median)
					return m_BarHeightScaleMedian;
				else if(GraphDisplayStyle == DisplayStyle.mean)
					return m_BarHeightScaleMean;
				else
					return m_BarHeightScaleFit;
			}
		}

		public RectangleF GraphRectangle {
			get { return m_rGraph; }
		}
		#endregion
		#region Component Designer generated code
		protected override void Dispose(bool disposing)
		{
			if(disposing) {
				if(components != null) {
					components.Dispose();
				}
				// The cached scale bitmap is owned by this control and released here.
				if(m_ScaleBitmap != null) {
					m_ScaleBitmap.Dispose();
					m_ScaleBitmap = null;
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		}
		#endregion
	}
}
