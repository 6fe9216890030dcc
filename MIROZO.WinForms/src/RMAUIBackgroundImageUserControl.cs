/*
 * Provides a WinForms control for placing a bitmap over a scene rectangle: dragging inside the
 * picture moves it, and dragging its borders or corners resizes it. The nested Data class holds a
 * placement as offsets and scales relative to the scene. It also holds the source bitmap and a
 * copy scaled to the picture's on-screen size. RecalcLayout turns the placement into the scene and
 * image rectangles and picks the part of the scaled copy to draw; OnPaint only draws what it
 * computed. A left-button press snapshots the placement, mouse moves set the offset and scale
 * properties from the pointer's travel since then, and ImageDragging reports each step and the
 * release.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Windows.Forms;

namespace MIROZO.WinForms
{
	public class RMAUIBackgroundImageUserControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Half-width in pixels of the grab band around the picture's edge: HitTest treats a point
		/// within 3 pixels on either side of a border as on that border.
		/// </summary>
		private const float HitTestTol = 3;

		/// <summary>
		/// Raised on each mouse move of a drag with done_dragging false, and once on release with
		/// true. new_value is the control's live Data object, not a copy. old_value is the
		/// mouse-down snapshot, which is disposed right after the release call returns.
		/// </summary>
		public delegate void ImageDraggingEvent(RMAUIBackgroundImageUserControl sender, bool done_dragging, Data new_value, Data old_value);
		public ImageDraggingEvent ImageDragging;
		private bool m_bTileImage = false;

		/// <summary>
		/// Holds one placement. Offsets and scales are fractions of the scene's size, so a scale of
		/// 1 means as wide or tall as the scene. The source bitmap is only referenced, while the
		/// display bitmap is created and disposed here.
		/// </summary>
		public class Data: IDisposable 
		{
			private float m_XOffset, m_YOffset;
			private float m_XScale = 1.0f;
			private float m_YScale = 1.0f;
			private Bitmap m_SourceBitmap = null;
			private Bitmap m_DisplayBitmap = null;

			/// <summary>
			/// Lower bound the scale setters clamp to, so dragging a border past the opposite one
			/// leaves a tiny picture rather than a zero or negative size.
			/// </summary>
			private const float MinScale = 0.001f;

			public Data(){}
            public Data(Data other)
			{
				CopyFrom(other);
			}
			#region IDisposable Members

			/// <summary>
			/// Releases only the display bitmap. The source bitmap is dropped without being
			/// disposed, because copies share it.
			/// </summary>
			public void  Dispose()
			{
				m_SourceBitmap = null;
				if(m_DisplayBitmap!=null)
					m_DisplayBitmap.Dispose();
				m_DisplayBitmap = null;
			}

			#endregion

			/// <summary>
			/// Copies the placement and shares the same source bitmap, but drops the display bitmap
			/// instead of sharing it, so each object disposes only its own. Null or self is
			/// ignored.
			/// </summary>
			public void CopyFrom(Data other)
			{
				if(other!=null && this!=other)
				{
					m_XOffset = other.m_XOffset;
					m_YOffset = other.m_YOffset;
					m_XScale = other.m_XScale;
					m_YScale = other.m_YScale;
					m_SourceBitmap = other.m_SourceBitmap;

					if(m_DisplayBitmap!=null)
						m_DisplayBitmap.Dispose();
					m_DisplayBitmap = null;
				}
			}
			public float XOffset
			{
				get{return m_XOffset;}
				set{m_XOffset = value;}
			}
			
			public float YOffset
			{
				get{return m_YOffset;}
				set{m_YOffset = value;}
			}
			
			public float XScale
			{
				get{return m_XScale;}
				set{m_XScale = Math.Max(MinScale, value);}
			}
			
			public float YScale
			{
				get{return m_YScale;}
				set{m_YScale = Math.Max(MinScale, value);}
			}

            public Bitmap BitmapToPlace
			{
				get{return m_SourceBitmap;}
				// Any change of source invalidates the scaled copy; only RecalcDisplayImage
				// rebuilds it.
				set{
						if(m_DisplayBitmap!=null)
							m_DisplayBitmap.Dispose();
						m_DisplayBitmap = null;
						m_SourceBitmap = value;
				}
			}
            public Bitmap DisplayBitmap
			{
				get{return m_DisplayBitmap;}
			}
			/// <summary>
			/// Renders the source stretched to r's size, truncated to whole pixels, into a
			/// premultiplied bitmap that OnPaint copies without rescaling. The three points map the
			/// source's corners onto the upper-left, upper-right and lower-left corners. Any
			/// exception leaves DisplayBitmap null, and OnPaint then draws no picture.
			/// </summary>
			public void RecalcDisplayImage(RectangleF r)
			{
				try
				{
					if(m_DisplayBitmap!=null)
						m_DisplayBitmap.Dispose();
					m_DisplayBitmap = null;

					if(this.BitmapToPlace!=null && !r.IsEmpty)
					{
						Bitmap b = new Bitmap((int)r.Width, (int)r.Height, PixelFormat.Format32bppPArgb);

						Point[] rPoints = {
											  Point.Empty,
											  Point.Empty,
											  Point.Empty
										  };
						rPoints[1].X = b.Width;
						rPoints[2].Y = b.Height;
						
						using(Graphics gr = Graphics.FromImage(b))
						{
							gr.InterpolationMode = InterpolationMode.HighQualityBicubic;
							gr.DrawImage(this.BitmapToPlace, rPoints);
						}

						m_DisplayBitmap = b;  
					}
				}
				catch
				{}
			}
		}

		/// <summary>
		/// The live placement, read and written by the public offset and scale properties.
		/// </summary>
		protected Data m_Data= new Data(); 
		/// <summary>
		/// Snapshot taken on left-button press. It is non-null only while a drag is in progress,
		/// and mouse moves measure against it.
		/// </summary>
		private Data m_OnMouseDownData = null;
		protected RectangleF m_rScene = RectangleF.Empty;
		protected RectangleF m_rImage = RectangleF.Empty;
		/// <summary>
		/// Each value is a set of WhatToDrag bits naming what a drag at that spot changes. Top is Y
		/// plus Height, because raising the top edge moves the picture and enlarges it. Left is X
		/// plus Width, TopLeft has all four bits, and ClientArea is X plus Y, a plain move.
		/// </summary>
		protected enum HitTestResult
		{
			Invalid = 0,
			Top		= 4+16,
			Bottom	= 16,
			Right	= 8,
			Left	= 2+8,
			TopLeft = 2+4+8+16,
			BottomLeft = 2+8+16,
			TopRight = 4+8+16,
			BottomRight = 8+16,
			ClientArea =  2+4,
		}

		protected enum WhatToDrag
		{
			X      = 2,
			Y      = 4,
			Width  = 8,
			Height = 16,
		}
		private PointF m_ptOnMouseDown = PointF.Empty;
		private HitTestResult m_ImageDraggingMode = HitTestResult.Invalid;
		/// <summary>
		/// Client-area destination and display-bitmap source pixels for the visible part of the
		/// picture. RecalcLayout sets both, and they stay empty when nothing is to be drawn.
		/// </summary>
		protected RectangleF m_rDrawDestination = RectangleF.Empty;
		protected Rectangle m_rDrawImageSource = Rectangle.Empty;

		public RMAUIBackgroundImageUserControl()
		{
			SetStyle(ControlStyles.UserPaint | 
					ControlStyles.ResizeRedraw | 
					ControlStyles.AllPaintingInWmPaint | 
					ControlStyles.OptimizedDoubleBuffer, true);

			BackColor = SystemColors.Control;
			InitializeComponent();

			DoubleBuffered = true;
			// Computes the initial rectangles without refreshing, since the control is not yet
			// shown.
			RecalcLayout(false);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				if(m_Data!=null)
				{
					m_Data.Dispose();
					m_Data = null;
				}
				if(m_OnMouseDownData!=null)
				{
					m_OnMouseDownData.Dispose();
					m_OnMouseDownData = null;
				}
			}
			base.Dispose( disposing );
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			Graphics g = e.Graphics;

			Rectangle rClient = this.ClientRectangle;
			// Shrinking by one pixel keeps the right and bottom border lines inside the client
			// area, as DrawRectangle draws one pixel beyond width and height.
			rClient.Width -= 1;
			rClient.Height -= 1;
			g.DrawRectangle(this.Enabled?SystemPens.WindowText:SystemPens.GrayText, rClient);

			g.FillRectangle(this.Enabled?SystemBrushes.ControlDark:SystemBrushes.GrayText, this.SceneRectangle);
			g.DrawRectangle(this.Enabled?SystemPens.WindowText:SystemPens.GrayText, 
							this.SceneRectangle.X,
							this.SceneRectangle.Y,
							this.SceneRectangle.Width,
							this.SceneRectangle.Height);
			
			
			// The translucent red fill appears only once the picture has been moved or scaled off
			// the scene.
			if(!this.SceneRectangle.Equals(this.ImageRectangle))
			{
				using(Brush r = new SolidBrush(Color.FromArgb(64, this.Enabled?Color.Red:SystemColors.GrayText)))
					g.FillRectangle(r, this.ImageRectangle); 
			}

			if(this.Enabled && m_Data.DisplayBitmap!=null && 
				m_rDrawDestination.Width>0 && m_rDrawDestination.Height>0)
				g.DrawImage(m_Data.DisplayBitmap, m_rDrawDestination, 
							m_rDrawImageSource, GraphicsUnit.Pixel);
			
			// A picture with no width or height has no tiles, and the loops below would never end.
			if(this.TileImage && this.ImageRectangle.Width>0 && this.ImageRectangle.Height>0)
			{
				using(Pen gray = new Pen(Color.FromArgb(128, this.Enabled?Color.Red:SystemColors.GrayText))) 
				{
					gray.DashStyle = DashStyle.Dot;
					
					float x1 = this.ClientRectangle.Left;
					float x2 = this.ClientRectangle.Right;
					float y1, y2;

					// Dotted lines continue the picture's edges across the whole client area at
					// steps of its height and width, marking where repeated tiles would fall. The
					// first two loops draw horizontal lines upward and downward, and the last two
					// draw vertical lines.
					for(y1 = this.ImageRectangle.Top; y1 > this.ClientRectangle.Top; y1 -= this.ImageRectangle.Height)
						g.DrawLine(gray, x1, y1, x2, y1);

					for(y1 = this.ImageRectangle.Bottom; y1 < this.ClientRectangle.Bottom; y1 += this.ImageRectangle.Height)
						g.DrawLine(gray, x1, y1, x2, y1);

					y1 = this.ClientRectangle.Top;
					y2 = this.ClientRectangle.Bottom;
				
					for(x1 = this.ImageRectangle.Left; x1 > this.ClientRectangle.Left; x1 -= this.ImageRectangle.Width)
						g.DrawLine(gray, x1, y1, x1, y2);
					for(x1 = this.ImageRectangle.Right; x1 < this.ClientRectangle.Right; x1 += this.ImageRectangle.Width)
						g.DrawLine(gray, x1, y1, x1, y2);
				}
			}
			
			// Drawn last so the red border stays visible over the bitmap and grid.
			g.DrawRectangle(this.Enabled?Pens.Red:SystemPens.GrayText, 
							this.ImageRectangle.X,
							this.ImageRectangle.Y,
							this.ImageRectangle.Width,
							this.ImageRectangle.Height);

		}

		protected override void OnSizeChanged(System.EventArgs e)
		{
			base.OnSizeChanged(e);
			
			// The scene is a fixed fraction of the client size, so every rectangle and the scaled
			// copy must be rebuilt on resize.
			RecalcLayout(false);
			m_Data.RecalcDisplayImage(this.m_rImage);
			this.Refresh();
		}			

		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if(e.Button==MouseButtons.Left)
			{
				// The spot pressed decides what the whole drag changes. A press outside the
				// picture and its border band starts no drag.
				m_ImageDraggingMode = this.HitTest(e.Location);	
				
				if(m_ImageDraggingMode!=HitTestResult.Invalid)
				{
					if(m_OnMouseDownData!=null)
						m_OnMouseDownData.Dispose();
					// The snapshot shares the source bitmap but has no display bitmap, so
					// disposing it later leaves the live image intact.
					m_OnMouseDownData = new Data(this.m_Data);
					m_ptOnMouseDown = e.Location;
				}
			}
		}

		/// <summary>
		/// Within HitTestTol of a border is an edge, within the band of two meeting borders is a
		/// corner, deeper inside is ClientArea, and anything else is Invalid. For a picture at
		/// (100,100) sized 200 by 100, the left band spans x 97 to 103, so (99,150) gives Left and
		/// (99,99) gives TopLeft.
		/// </summary>
		protected HitTestResult HitTest(Point pt)
		{
			RectangleF rClient = new RectangleF(this.ClientRectangle.X, this.ClientRectangle.Y, 
												this.ClientRectangle.Width, this.ClientRectangle.Height);

			// A picture moved wholly outside the control cannot be grabbed.
			if(rClient.IntersectsWith(ImageRectangle))
			{
				RectangleF rOuter, rInner;
				rOuter = rInner = ImageRectangle;
				rOuter.Inflate(HitTestTol, HitTestTol);
				rInner.Inflate(-HitTestTol, -HitTestTol);

				if(rOuter.Contains(pt) && !rInner.Contains(pt))
				{
					if(pt.X>=rOuter.X && pt.X<=rInner.X)
					{
						if(pt.Y<=rInner.Y)
							return HitTestResult.TopLeft;
						else if(pt.Y>=rInner.Bottom)
							return HitTestResult.BottomLeft;
						else
							return HitTestResult.Left;
					}
					else if(pt.X<=rOuter.Right && pt.X>=rInner.Right)
					{
						if(pt.Y<=rInner.Y)
							return HitTestResult.TopRight;
						else if(pt.Y>=rInner.Bottom)
							return HitTestResult.BottomRight;
						else
							return HitTestResult.Right;
					}
					else if(pt.Y<=rInner.Y)
						return HitTestResult.Top;
					else
						return HitTestResult.Bottom;
				}
				else if(rInner.Contains(pt))
				{
					return HitTestResult.ClientArea;
				}
			}
			return HitTestResult.Invalid;
		}
		
		protected Cursor CursorFromHitTest(HitTestResult hit_test)
		{
			switch(hit_test)
			{
				case HitTestResult.BottomRight: case HitTestResult.TopLeft:
					return Cursors.SizeNWSE;
				case HitTestResult.BottomLeft: case HitTestResult.TopRight:
					return Cursors.SizeNESW;
				case HitTestResult.Bottom: case HitTestResult.Top:
					return this.Cursor = Cursors.SizeNS;
				case HitTestResult.Right: case HitTestResult.Left:
					return Cursors.SizeWE;
				case HitTestResult.ClientArea:
					return Cursors.SizeAll;
				default:
					return this.DefaultCursor;

			}

		}

		protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseMove(e);
			// Values come from the travel since mouse down divided by the scene size, not from the
			// previous move, so rounding does not accumulate. Each property setter reruns
			// RecalcLayout and repaints. With a scene 200 pixels wide, dragging the right border
			// 50 pixels right raises XScale from 1 to 1.25.
			if(m_OnMouseDownData!=null && m_ImageDraggingMode!=HitTestResult.Invalid)
			{
				bool bX = (0!=((int)WhatToDrag.X&(int)m_ImageDraggingMode));
				if(bX)
					this.XOffset = m_OnMouseDownData.XOffset + (e.X - m_ptOnMouseDown.X)/this.SceneRectangle.Width;

				bool bY = (0!=((int)WhatToDrag.Y&(int)m_ImageDraggingMode));
				if(bY)
					this.YOffset = m_OnMouseDownData.YOffset + (e.Y - m_ptOnMouseDown.Y)/this.SceneRectangle.Height;

                // When the drag also moves X, as on the left edge, travel to the right shrinks the
                // width, so the sign flips.
                if(0!=((int)WhatToDrag.Width&(int)m_ImageDraggingMode))
					this.XScale = m_OnMouseDownData.XScale + (bX?(m_ptOnMouseDown.X - e.X):(e.X - m_ptOnMouseDown.X))/this.SceneRectangle.Width;

				if(0!=((int)WhatToDrag.Height&(int)m_ImageDraggingMode))
					this.YScale = m_OnMouseDownData.YScale + (bY?(m_ptOnMouseDown.Y - e.Y):(e.Y - m_ptOnMouseDown.Y))/this.SceneRectangle.Height;

				if(ImageDragging!=null)
					ImageDragging(this, false, m_Data, m_OnMouseDownData);
			}
			else
				this.Cursor = CursorFromHitTest(HitTest(e.Location));
		}
				
		protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if(e.Button==MouseButtons.Left)
			{
				if(m_OnMouseDownData!=null && ImageDragging!=null)
					ImageDragging(this, true, m_Data, m_OnMouseDownData);
				
				if(m_OnMouseDownData!=null)
				{
					m_OnMouseDownData.Dispose();
					m_OnMouseDownData = null;
				}
			}
		}

		protected override void OnMouseLeave(System.EventArgs e)
		{
	 		base.OnMouseLeave (e);
			// Leaving the control drops the snapshot, so any drag stops and no call with
			// done_dragging true follows.
			if(m_OnMouseDownData!=null)
			{
				m_OnMouseDownData.Dispose();
				m_OnMouseDownData = null;
			}
		}
			
		/// <summary>
		/// Runs on every offset, scale, bitmap and size change. It rebuilds the scaled display
		/// bitmap at the picture's new size.
		/// </summary>
		public void RecalcLayout(bool bRefresh)
		{
			m_rDrawDestination = RectangleF.Empty;
			m_rDrawImageSource = Rectangle.Empty;
			
			m_rScene = ClientRectangle;
			m_rScene.Width -= 1;
			m_rScene.Height -= 1;
			// Inflating by minus a third leaves the middle third: a 301 by 301 client gives a 300
			// by 300 area and a scene at (100,100) sized 100 by 100.
			m_rScene.Inflate(-(m_rScene.Width/3), -(m_rScene.Height/3));

			m_rImage = m_rScene;
			if(XOffset!=0 || YOffset!=0 || XScale!=1 || YScale!=1)
			{
                m_rImage.Width *= this.XScale;
				m_rImage.Height *= YScale;
				// The horizontal offset is multiplied by XScale before becoming pixels. A scene
				// 100 wide with XOffset -0.25 and XScale 2 puts the picture's left edge 50 pixels
				// left of the scene, with a width of 200.
				m_rImage.X += this.SceneRectangle.Width*(m_Data.XOffset*m_Data.XScale);
				// Vertically likewise, from the scene's top, so a larger YScale makes the picture
				// grow downward, as dragging its bottom border does.
				m_rImage.Y += this.SceneRectangle.Height*(m_Data.YOffset*m_Data.YScale);
			}

			m_Data.RecalcDisplayImage(m_rImage);
			if(m_Data.DisplayBitmap!=null)
			{
				// Only the overlap of scene and picture is drawn. In the example above it is 100
				// wide from the scene's left edge, and the source begins at column 50 of the
				// 200-column display bitmap.
				m_rDrawDestination = SceneRectangle;
				m_rDrawDestination.Intersect(ImageRectangle);

				if(m_rDrawDestination.Width>0 && m_rDrawDestination.Height>0)
				{
					float x = m_Data.DisplayBitmap.Width;
					float y = m_Data.DisplayBitmap.Height;
					// Selects the part of the display bitmap that lies inside the scene. A
					// negative XOffset starts the picture left of the scene, so its first x *
					// -XOffset columns are skipped; a negative YOffset likewise skips its first
					// y * -YOffset rows.
					m_rDrawImageSource = new Rectangle(m_Data.XOffset<0?(int)(x*-m_Data.XOffset):0,
						m_Data.YOffset<0?(int)(y*-m_Data.YOffset):(int)(m_rDrawDestination.Top - ImageRectangle.Top),
						(int)m_rDrawDestination.Width,
						(int)m_rDrawDestination.Height);
				}
			}
			if(bRefresh && this.Visible)
				this.Refresh();
		}
		
		/// <summary>
		/// An unchanged value skips layout and repaint; any real change relays out and repaints at
		/// once.
		/// </summary>
		public float XOffset
		{
			get{return m_Data.XOffset;}
			set{ if(m_Data.XOffset!=value){  m_Data.XOffset = value; RecalcLayout(true); }}
		}

		public float YOffset
		{
			get{return m_Data.YOffset;}
			set{ if(m_Data.YOffset!=value){  m_Data.YOffset = value; RecalcLayout(true); }}
		}
		
		public float XScale
		{
			get{return m_Data.XScale;}
			// Data clamps the value to at least 0.001, so the getter may return more than was set.
			set{ if(m_Data.XScale!=value){ m_Data.XScale = value;	RecalcLayout(true); }}
		}
		
		public float YScale
		{
			get{return m_Data.YScale;}
			set{ if(m_Data.YScale!=value) { m_Data.YScale = value; RecalcLayout(true); }}
		}
		
		/// <summary>
		/// Middle third of the client area, in client coordinates, that the offsets and scales are
		/// measured against.
		/// </summary>
		public RectangleF SceneRectangle
		{
			get{return m_rScene;}
		}
	
		/// <summary>
		/// The picture's position and size in client coordinates; it may extend past the scene or
		/// the control.
		/// </summary>
		public RectangleF ImageRectangle
		{
			get{return m_rImage;}
		}

        public Bitmap BitmapToPlace
		{
			get{return m_Data.BitmapToPlace;}
			set
			{
				// The control keeps only a reference; disposing it does not dispose this bitmap.
				m_Data.BitmapToPlace = value;
				RecalcLayout(false);

				if(this.Handle!= IntPtr.Zero && this.Visible)
					this.Refresh();
			}
		}
		
		/// <summary>
		/// Affects painting only: it shows or hides the dotted grid of tile positions and changes
		/// no layout.
		/// </summary>
		public bool TileImage
		{
			get{return m_bTileImage; }
			set{
				if(m_bTileImage!=value)
				{
					m_bTileImage = value;
					if(this.Visible) this.Refresh();
				}
			}
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		}
		#endregion
	}
}
