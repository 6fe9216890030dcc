using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
namespace MIROZO.WinForms {
	/// <summary>
	/// The RMAUI EXpandable Tab Control Panel is put on a container that auto scrolls. It hold 
	/// RMAUIExpandableTabCtrlPanelTab controls that look like a tab and can be expanded without messing 
	/// around with intermediate tabs.
	/// </summary>
	public class RMAUIExpandableTabCtrlPanel : System.Windows.Forms.Panel {
		private RMAUIExpandableTabCtrlPanel_Scroll m_ScrollHook;
		protected int m_iTabGap = 4; //gap between tabs is 4 pixels
		protected System.Drawing.Size m_Borders = new Size(4, 4);
       private System.ComponentModel.IContainer components;
	   /// <summary>
       /// We can add child controls from within the recalc, which will generate multiple layouts, so
       /// this is here to prevent that.
	   /// </summary>
        protected bool m_bInRecalcLayout = false;
		public RMAUIExpandableTabCtrlPanel() : base() {
            this.SetStyle(System.Windows.Forms.ControlStyles.ResizeRedraw, true);
            this.BackColor = System.Drawing.SystemColors.Control;
            //required for Windows form designer support
            InitializeComponent();
            // The panel scrolls through AutoScrollMinSize, which RecalcLayout sets.
            this.AutoScroll = true;
            this.VerticalScroll.SmallChange = 1;
            this.DoubleBuffered = true;
            // Hooks mouse drag-scrolling and the hand cursor onto this panel.
            m_ScrollHook = new RMAUIExpandableTabCtrlPanel_Scroll(this);
		}

		/// <summary>
		/// Add a RMAUIExpandableTabCtrlPanelTab with its header the string passed in and initial expanded state.
		/// </summary>
		/// <param name="sText">The text for this RMAUIExpandableTabCtrlPanelTab</param>
        /// <param name="tab">The RMAUIExpandableTabCtrlPanelTab control to add to the list</param>
		/// <param name="bExpanded">Is this RMAUIExpandableTabCtrlPanelTab initially expanded or collapsed?</param>
		public int AddTab(string sText, RMAUIExpandableTabCtrlPanelTab tab, bool bExpanded) {
			// Returns -1 when nothing is added, otherwise the tab's index in Controls.
			if (string.IsNullOrEmpty(sText) || tab == null) return -1;
			tab.RMAUI_Text = sText;
			tab.RMAUI_Expanded = bExpanded;
				this.SuspendLayout();
				this.Controls.Add(tab);
				this.ResumeLayout(false);
				// Controls.Add appends, so the new tab is at the last index.
				return this.Controls.Count - 1;
		}

        /// <summary>
        /// Iterates children and calcualtes positions, starting with top
        /// Also sets autoscrollminsize
        /// </summary>
        public void RecalcLayout() {
            
            if (this.Controls.Count > 0 && !m_bInRecalcLayout) {
                m_bInRecalcLayout = true;
                System.Drawing.Rectangle r = this.ClientRectangle;
                int iClientWidth = r.Width;
                // Width and height are measured as if no scrollbars were shown, so the scrollbar
                // decision below starts from the full client area.
                if (this.VScroll)
                    iClientWidth += SystemInformation.VerticalScrollBarWidth;

                int iClientHeight = this.ClientRectangle.Height;
                if (this.HScroll)
                    iClientHeight += SystemInformation.HorizontalScrollBarHeight;

                {
                    // Left plus right border. For a client width of 200 and border 4, 8 is
                    // reserved and 192 is left for the tabs.
                    int iPixelsRemaining = this.RMAUI_Borders.Width * 2;
                    int iPixelsUsed = iClientWidth - iPixelsRemaining;
                    int iMinWidth = 0;
                    int iCountDrawPanels = 0;

                    //all scrolling is based on minimum size, so get all the sizes we need
                    List<RMAUIExpandableTabCtrlPanelTab> shown = new List<RMAUIExpandableTabCtrlPanelTab>(this.Controls.Count);

                    //minimum strip size (to allow us to get a new minimum size).  We iterate backwards
                    //so that any new tab controls we add go into an order that meets our already shown
                    //criteria below, thus skipping a new layout
                    Size ssMin = new Size(iPixelsRemaining, RMAUI_Borders.Height * 2);
                    // The shown list ends up in descending Controls index order. The tab with the
                    // highest index, which is the last one added, is stacked at the top.
                    for (int i = this.Controls.Count - 1; i > - 1; i--) {
                        Control ctrl = this.Controls[i];
                        if (ctrl == null) continue;
                        RMAUIExpandableTabCtrlPanelTab pnl = ctrl as RMAUIExpandableTabCtrlPanelTab;
                        if (pnl == null) {
                            // Only tabs take part in the stacked layout, so any other child is
                            // hidden.
                            this.Controls[i].Visible = false;
                            continue;
                        }

                        // Anchors would let the layout engine move or stretch tabs on resize,
                        // fighting the explicit positions set below.
                        if (pnl.Anchor != System.Windows.Forms.AnchorStyles.None)
                            pnl.Anchor = System.Windows.Forms.AnchorStyles.None;

                        // Hidden tabs still get a location and width, but they add no height and
                        // take no space in the stack.
                        shown.Add(pnl);
                        if (pnl.Visible) {
                            ++iCountDrawPanels;
                            iMinWidth = Math.Max(iMinWidth, pnl.MinimumSize.Width);
                            iPixelsUsed = Math.Max(iPixelsUsed, pnl.MinimumSize.Width); //incase we are already shrunk
                            ssMin.Height += pnl.Height + TabGap;
                        }
                    }

                    // For borders 4, visible heights 50 and 30, and gap 4: 8 + 54 + 34 - 4 = 92.
                    if (iCountDrawPanels > 0) {
                        //remove padding from last one
                        ssMin.Height -= TabGap;
                    }

                    ssMin.Width += iMinWidth;

                    //which scrollbars will we have, based on how large the client rectangle is, and how wide and tall we need to be?
                    int iHScroll = (iPixelsUsed + iPixelsRemaining) > iClientWidth ? SystemInformation.HorizontalScrollBarHeight : 0;
                    int iVScroll = ssMin.Height > (iClientHeight - iHScroll) ? SystemInformation.VerticalScrollBarWidth : 0;

                    //ok, do we need to account for the scrollbar?
                    if ((iPixelsUsed + iPixelsRemaining) > (iClientWidth - iVScroll))
                        iPixelsUsed = Math.Max(iMinWidth, iPixelsUsed - iVScroll);

                    this.AutoScrollMinSize = ssMin;
                    //if we don't need the h-scroll, eliminate it now (its in our calculation above)
                    if (this.AutoScrollMinSize.Width <= (iClientWidth - iVScroll))
                        this.HScroll = false;

                    // AutoScrollPosition is zero or negative once scrolled, so adding it places
                    // each tab in client coordinates. A tab at content Y 40 with the view scrolled
                    // down 30 lands at 10.
                    int iPixelsDropped = RMAUI_Borders.Height; //drawing pen is center-point based, so move in a bit to get a drawn border the full size wanted
                    int iLeft = RMAUI_Borders.Width + this.AutoScrollPosition.X; //left is autoscrolled
                    
                    this.SuspendLayout();
                    foreach (RMAUIExpandableTabCtrlPanelTab t in shown) {
                        //all sizes are flexible

                        //set the location
                        t.Location = new Point(iLeft, iPixelsDropped + this.AutoScrollPosition.Y);
                        t.Width = iPixelsUsed; //alter the width for scroll bars as needed                          
                        if (t.Visible) {
                            int iHeight = t.CalculateExpandedHeight();
                            // Expanded tabs only grow here. Collapsed tabs keep whatever height
                            // they already have.
                            if (t.RMAUI_Expanded && iHeight > t.Height)
                                t.Height = iHeight;
                            //set the height as needed, but don't shrink if we don't need to
                            iPixelsDropped += t.Height + TabGap;
                        }
                    }
                    this.ResumeLayout();
                    m_bInRecalcLayout = false;
                }
            }
        }

        #region Properties
        /// <summary>
        /// The amount of gap between tabs in the list.  Default stock value is 4 pixels.  Negative values
        /// are ignored.
        /// </summary>
        public int TabGap {
            get { return m_iTabGap; }
            set {
                if (value >= 0)
                    m_iTabGap = value;
            }
        }
		/// <summary>
		/// Gets or sets the borders of this control.  The borders are the amount of space within the control
		/// that exists between the control's outermost edge and the area used for its child controls.
		/// Negative values for the width and the height are treated as zero.
		/// </summary>
		public System.Drawing.Size RMAUI_Borders {
			get { return m_Borders; }
			set {
				System.Drawing.Size bef = m_Borders;
				m_Borders = new Size(value.Width < 0 ? 0 : value.Width, value.Height < 0 ? 0 : value.Height);
				// Layout is redone only when the clamped value actually differs.
				if (bef != m_Borders)
					RecalcLayout();
			}
		}
		private void SetBorders(int iWidth, int iHeight) {
			RMAUI_Borders = new Size(iWidth < 0 ? 0 : iWidth, iHeight < 0 ? 0 : iHeight);
        }
        #endregion
        #region Overrides
        /// <summary>
        /// Recalculate layout when the client size changes
        /// </summary>
        private void RMAUIExpandableTabCtrlPanel_ClientSizeChanged(object sender, System.EventArgs e) {
            // Recalculating can toggle scrollbars and change the client size again. The flag stops
            // that from recursing.
            if (!m_bInRecalcLayout) {
                RecalcLayout();
                this.Refresh();
            }
        }
        /// <summary>
        /// Recalculate layout when the size changes
        /// </summary>
        private void RMAUIExpandableTabCtrlPanel_SizeChanged(object sender, System.EventArgs e) {
            if (!m_bInRecalcLayout) {
                RecalcLayout();
                this.Refresh();
            }
        }
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if ((components != null)) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion
        #region Component Designer generated code
        private void InitializeComponent() {
            this.SuspendLayout();
            this.SizeChanged += new System.EventHandler(RMAUIExpandableTabCtrlPanel_SizeChanged);
            this.ClientSizeChanged += new System.EventHandler(RMAUIExpandableTabCtrlPanel_ClientSizeChanged);
            this.ResumeLayout(false);
        }
        #endregion
    }
    /// <summary>
    /// Adds drag-to-scroll to one control. Dragging moves the nearest enclosing
    /// RMAUIExpandableTabCtrlPanel, including the control itself.
    /// </summary>
    public class RMAUIExpandableTabCtrlPanel_Scroll {
		protected System.Windows.Forms.Control m_Control;
		protected bool m_bMouseScroll = false;
		protected System.Windows.Forms.Cursor m_DefaultCursor = System.Windows.Forms.Cursors.Default;
		protected System.Drawing.Point m_ptMouseDown = new System.Drawing.Point(0,0);
		public RMAUIExpandableTabCtrlPanel_Scroll(System.Windows.Forms.Control c) {
			m_Control = c;
			if (c != null) {
				// The cursor at construction is what gets restored when the mouse is not over a
				// scrollable spot.
				m_DefaultCursor = m_Control.Cursor;
				c.MouseMove += new MouseEventHandler(RMAUIExpandableTabCtrlPanel_Scroll_MouseMove);
				c.MouseLeave += new EventHandler(RMAUIExpandableTabCtrlPanel_Scroll_MouseLeave);
				c.MouseDown += new MouseEventHandler(RMAUIExpandableTabCtrlPanel_Scroll_MouseDown);
				c.MouseUp += new MouseEventHandler(RMAUIExpandableTabCtrlPanel_Scroll_MouseUp);
			}
			if (null == m_DefaultCursor)
				m_DefaultCursor = System.Windows.Forms.Cursors.Default;
		}
		public Cursor DefaultCursor {
			get { return m_DefaultCursor; }
		}
		protected bool ShouldScrollTab(MouseEventArgs e, TabControl tc) {
			if (tc != null) {
				// Both controls are mapped through screen coordinates so the tab rectangles can be
				// tested in the TabControl's own space.
				Point ptl = tc.PointToClient(m_Control.PointToScreen(e.Location));
				//if we are over the tabs, no scroll
				for (int i = 0; i < tc.TabPages.Count; i++) {
					if (tc.GetTabRect(i).Contains(ptl))
						return false;
				}
				//wasn't over the tabs, then it should scroll (no reason to care about the panel, it
				//is given way down below
				return true;
			}
			return false;
		}
		public bool ShouldScorll(MouseEventArgs e) {
			// Once a drag has started, it keeps scrolling until the mouse button is released,
			// wherever the pointer goes.
			if (m_bMouseScroll)
				return true;
			if (m_Control != null) {
				RMAUIExpandableTabCtrlPanel p = TabCtrl;
				if (p != null && p.AutoScroll) {
					//If the scrolling is allowed, don't scroll if we are over the caption, only if
					//we are inside a control under the cursor.  We handle it per control, ignoring
					//other controls we know for sure (Linkable, and Button)
					Rectangle r = p.DisplayRectangle;
					// Only vertical overflow enables drag-scrolling.
					if (r.Height > p.ClientRectangle.Height) {
						RMAUIExpandableTabCtrlPanelTab rmaui = m_Control as RMAUIExpandableTabCtrlPanelTab;
						if (rmaui != null) {
                            if (rmaui.TabCaptionRectangle.Contains(e.Location))
                                return false;
                        }
                        // GetChildAtPoint looks only at direct children of m_Control.
                        Control c = m_Control.GetChildAtPoint(e.Location);
                        if (c == null) {
                            //no specific control, see if it is the tab control
                            if (typeof(TabControl) == m_Control.GetType()) {
                                //yes, should we scroll it (is it over the tabs themselves), same as below in a little while
                                return ShouldScrollTab(e, (TabControl)m_Control);
                            } else {
                                //no, then it is a horizontal area which we should be able to scroll
                                return true;
                            }
                        } else {
                            //control is found under the cursor   
                            if (typeof(TabControl) == c.GetType()) {
                                //should we scroll it (is it over the tabs themselves)
                                return ShouldScrollTab(e, (TabControl)c);
                            } else {
                                // This is an exact type match, so classes derived from TabPage or
                                // Panel fall to the no-scroll branch.
                                if (typeof(TabPage) == c.GetType() || typeof(Panel) == c.GetType()) {
                                    //areas we scroll (also below for TabControl)
                                    return true;
                                } else {
                                    //label or button
                                    return false;
                                }
                            }
                        }
					}
				}
			}
			return false;
		}
		public RMAUIExpandableTabCtrlPanel TabCtrl {
			get {
				RMAUIExpandableTabCtrlPanel p = null;
				for (Control c = m_Control; p == null && c != null; c = c.Parent)
					p = c as RMAUIExpandableTabCtrlPanel;
				return p;
			}
		}
		#region Event Handlers
		private void RMAUIExpandableTabCtrlPanel_Scroll_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
			if (ShouldScorll(e)) {
				m_bMouseScroll = true;
				// Kept in screen coordinates so the anchor stays valid while the content moves
				// under the pointer.
				m_ptMouseDown = m_Control.PointToScreen(e.Location);
			}
		}
		private void RMAUIExpandableTabCtrlPanel_Scroll_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
			// The cursor is left as is here. The next mouse move resets it.
			m_bMouseScroll = false;
		}
		private void RMAUIExpandableTabCtrlPanel_Scroll_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
			Cursor cHand = System.Windows.Forms.Cursors.Hand;
			if (m_bMouseScroll) {
				if (m_Control.Cursor != cHand)
					m_Control.Cursor = cHand;
				RMAUIExpandableTabCtrlPanel p = TabCtrl;
				if (p != null) {
					Point ptCur = m_Control.PointToScreen(e.Location);
					for (int i = 0; i < 1; i++) {
						//0 is vert
						//not even worth trying 1 is horiz
						int iMove = m_ptMouseDown.Y - ptCur.Y;
						if (i > 0)
							iMove = m_ptMouseDown.X - ptCur.X;
						if (iMove != 0) {
							ScrollProperties sp = p.VerticalScroll;
							if (i > 0)
								sp = p.HorizontalScroll;
							// Kept within Minimum and Maximum. Near the end, the real change can
							// be smaller than iMove.
							int iNew = Math.Max(sp.Minimum, Math.Min(sp.Maximum, sp.Value + iMove));
							if (sp.Value != iNew) {
								sp.SmallChange = 1;
								int iBef = sp.Value;
								sp.Value = iNew;
								//adjust the mousedown y value by the amount of change that actually occurred
								if (sp.Value != iBef) {
									// The anchor follows the applied change. If Value goes from
									// 100 to 120, the anchor moves from 300 to 280, so later moves
									// are measured from the new position.
									if (i < 1)
										m_ptMouseDown.Y += iBef - sp.Value;
									else
										m_ptMouseDown.X += iBef - sp.Value;
								}
							}
						}
					}
				}
			} else {
				//just if it is supposed to move
				if (m_Control != null) {
					Cursor cNew;
					if (ShouldScorll(e))
						cNew = cHand;
					else
						cNew = DefaultCursor;
					if (cNew != m_Control.Cursor && null != cNew)
						m_Control.Cursor = cNew;
				}
			}
		}
		private void RMAUIExpandableTabCtrlPanel_Scroll_MouseLeave(object sender, System.EventArgs e) {
			// Leaving the control always restores the remembered cursor.
			if (m_Control != null && null != DefaultCursor) {
				if (m_Control.Cursor != DefaultCursor)
					m_Control.Cursor = DefaultCursor;
			}
		}
		#endregion
	}
}
