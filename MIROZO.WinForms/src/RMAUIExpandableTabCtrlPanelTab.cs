/*
 * Implements a collapsible panel whose top strip, two font heights tall, is painted as a rounded
 * gradient caption with text and a chevron; a left click pressed and released on that strip
 * toggles RMAUI_Expanded. Collapsing hides the visible child controls, shrinks the panel to the
 * caption height and keeps the full height in m_ExpandedHeight; expanding restores that height and
 * shows those children again. Content goes in through AddClientAreaUserControl or
 * MoveClientAreaControlBelowCaption, which place it below the caption inside a 3-pixel edge and
 * can size the tab to fit it. When the height changes, a parent RMAUIExpandableTabCtrlPanel is
 * told to recalculate its layout, and TabExpanded or TabCollapsed is raised afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace MIROZO.WinForms
{
    public class RMAUIExpandableTabCtrlPanelTab
        : Panel
    {
        #region -- Construction and Destruction --

        public RMAUIExpandableTabCtrlPanelTab()
        {
            BackColor = SystemColors.Control;
            Anchor = AnchorStyles.None;
            AutoScroll = false;
            VerticalScroll.SmallChange = 1;

            // Wires the paint, mouse, layout, size and ControlAdded handlers, so every child added
            // later passes through the ControlAdded handler.
            InitializeComponent();

            DoubleBuffered = true;

            // Hook into the scroll messages to prevent scrolling of this control.
            m_ScrollHook = new RMAUIExpandableTabCtrlPanel_Scroll(this);

            Anchor = AnchorStyles.None;
        }

        #endregion

        protected override void OnSizeChanged( EventArgs e )
        {
            // The base call raises SizeChanged, which runs the handler that clamps child widths to
            // the new client width.
            base.OnSizeChanged( e );
        }

        public void AddClientAreaUserControl( Control c, string sControlName, bool bResizeTab, bool bAnchorAll )
        {
            if( null != c )
            {
                // Gives the control a provisional spot just under the caption;
                // MoveClientAreaControlBelowCaption then moves it in by the edge and sizes it or
                // the tab.
                SuspendLayout();

                var r = TabCaptionRectangle;
                r.Offset( 0, r.Height );
                c.Location = r.Location;
                c.Name = string.IsNullOrEmpty( sControlName ) ? "" : sControlName;
                c.TabIndex = 0;
                // Adding the control runs the ControlAdded handler, which also processes its
                // nested children.
                Controls.Add( c );
                ResumeLayout( false );

                MoveClientAreaControlBelowCaption( c, bResizeTab, bAnchorAll );
            }
        }

        /// <summary>
        /// Returns caption height plus both edges plus the height of the first child. With a
        /// 13-pixel font and a first child 100 high, this is 26 + 6 + 100 = 132; with no children
        /// it is 32.
        /// </summary>
        public int CalculateExpandedHeight()
        {
            var r = TabCaptionRectangle;
            var iHeight = r.Height + Edge * 2;
            Control cFirst = null;

            // Empty body: the increment step stores Controls[0] and the condition then stops, so
            // only the first child is ever measured.
            for( int i = 0; null == cFirst && i < Controls.Count; cFirst = Controls[i], i++ )
            {
            }
            if( null != cFirst )
            {
                iHeight += cFirst.Height;
            }

            return iHeight;
        }

        private int Edge
        {
            get
            {
                return 3;
            }
        }

        /// <summary>
        /// Puts the control at (3, caption height + 3). With bResizeTab the tab fits the control;
        /// otherwise the control fills the space left under the caption. Neither branch changes
        /// whether the tab is expanded.
        /// </summary>
        public void MoveClientAreaControlBelowCaption( Control c, bool bResizeTab, bool bAnchorAll )
        {
            if( null != c )
            {
                SuspendLayout();

                var r = TabCaptionRectangle;
                r.Offset( Edge, r.Height + Edge );
                c.Location = r.Location;

                if( bResizeTab )
                {
                    if( RMAUI_Expanded )
                    {
                        // The expanded height is updated only once one has been recorded, that is
                        // after a collapse or an earlier collapsed placement.
                        Height = r.Height + c.Height + Edge * 2;
                        if( m_ExpandedHeight > 0 )
                        {
                            m_ExpandedHeight = Height;
                        }
                    }
                    else
                    {
                        // While collapsed the visible height stays at the caption, so only the
                        // height to restore on the next expand is stored.
                        m_ExpandedHeight = r.Height + c.Height + Edge * 2;
                    }
                    var i = c.Width;
                    Width = c.Width + Edge * 2;
                    // Sets the saved width back after the tab is resized, because the SizeChanged
                    // handler can narrow children to fit the new client area.
                    c.Width = i;
                }
                else
                {
                    // Not resizeing, so place any remaining space in the height of the client area

                    if( RMAUI_Expanded )
                    {
                        // Example: client height 200 with a 26-pixel caption gives 200 - 26 - 1 -
                        // 6 = 167 for the control.
                        r.Height = ClientRectangle.Height - r.Height - 1 - Edge * 2;
                    }
                    else
                    {
                        // While collapsed the client area is only the caption, so the stored
                        // expanded height is used instead.
                        r.Height = m_ExpandedHeight - r.Height - 1 - Edge * 2;
                    }

                    // Now size the control
                    c.Size = r.Size;
                }

                if( bAnchorAll )
                {
                    // Bottom is left out, so the control follows the tab's width but keeps its own
                    // height.
                    c.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                }

                var size = c.MinimumSize;
                if( size.Width > MinimumSize.Width )
                {
                    // Raises the tab's minimum size when the control needs more width than the tab
                    // allows, adding the two edges to the width and to the current minimum height.
                    MinimumSize = new Size
                    (
                        c.MinimumSize.Width + Edge * 2,
                        MinimumSize.Height + Edge * 2
                    );
                }

                ResumeLayout( false );
            }
        }

        /// <summary>
        /// Attaches a RMAUIExpandableTabCtrlPanel_Scroll helper, the same kind the constructor
        /// attaches to the tab, to each Panel, TabControl, TabPage, Label or UserControl anywhere
        /// under the tab. Containers also get this handler on their own ControlAdded, so controls
        /// nested into them later are covered too.
        /// </summary>
        private void RMAUIExpandableTabCtrlPanelTab_ControlAdded( object sender, ControlEventArgs e )
        {
            var p = e.Control as Panel;
            var tc = e.Control as TabControl;
            var tp = e.Control as TabPage;
            var l = e.Control as Label;
            var c = e.Control as UserControl;
            if( null != p || null != tc || null != l || null != tp || null != c )
            {
                // Hook into the ControlAdded event so we can check for scrolling controls being added
                if( null != p || null != tc || null != tp || null != c )
                {
                    e.Control.ControlAdded += new ControlEventHandler( RMAUIExpandableTabCtrlPanelTab_ControlAdded );
                }

                // Hook into the scroll messages of the added control as well
                new RMAUIExpandableTabCtrlPanel_Scroll( e.Control );
            }

            // recurse
            foreach( Control cChild in e.Control.Controls )
            {
                // Existing children of the added control are walked as though each had just been
                // added, so a whole prebuilt tree is handled in one pass.
                RMAUIExpandableTabCtrlPanelTab_ControlAdded( e.Control, new ControlEventArgs( cChild ) );
            }
        }

        private void RMAUIExpandableTabCtrlPanelTab_Paint( object sender, PaintEventArgs e )
        {
            DrawTabLabel( e.Graphics, true );
        }

        /// <summary>
        /// Full client width with a height of two font heights; a 13-pixel font gives a 26-pixel
        /// caption.
        /// </summary>
        public Rectangle TabCaptionRectangle
        {
            get
            {
                var r = ClientRectangle;
                r.Height = this.Font.Height * 2;
                return r;
            }
        }

        /// <summary>
        /// Paints the caption, arrow and client-area border. With a null Graphics it makes one from
        /// the control and disposes it afterwards; a Graphics passed in is left open and its
        /// quality settings are restored before returning.
        /// </summary>
        public void DrawTabLabel( Graphics g, bool bPaintClientArea )
        {
            // Caller provided his own graphics instance
            bool bDisposeGraphics = false;

            if( null == g )
            {
                // we create it, then we Dispose it
                bDisposeGraphics = true;
                g = CreateGraphics();
            }

            if( null != g )
            {
                var rectTab = TabCaptionRectangle;

                if( null != Parent )
                {
                    // Clears the whole surface to the parent's colour, so the areas outside the
                    // rounded top corners match what lies behind the tab.
                    g.Clear( Parent.BackColor );
                }
                else
                {
                    g.FillRectangle( SystemBrushes.Control, rectTab );
                }

                var oldSmoothingMode = g.SmoothingMode;
                var oldInterpolationMode = g.InterpolationMode;
                var oldTextRenderingMode = g.TextRenderingHint;
                var oldCompositingQuality = g.CompositingQuality;

                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.CompositingQuality = CompositingQuality.HighQuality;
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

                GraphicsPath gp = new GraphicsPath();
                var iArc = 14;
                var iArcCenter = iArc / 2;

                // Builds the caption shape: 14-pixel arcs round the two top corners, while the
                // bottom corners stay square.
                gp.AddArc( rectTab.Left, rectTab.Top, iArc, iArc, 180, 90 );
                gp.AddLine( rectTab.Left + iArcCenter, rectTab.Top, rectTab.Right - iArcCenter, rectTab.Top );
                gp.AddArc( rectTab.Right - iArc - 1, rectTab.Top, iArc, iArc, 270, 90 );
                gp.AddLine( rectTab.Right, rectTab.Top + iArcCenter, rectTab.Right, rectTab.Bottom );
                gp.AddLine( rectTab.Right, rectTab.Bottom, rectTab.Left, rectTab.Bottom );
                gp.AddLine( rectTab.Left, rectTab.Bottom, rectTab.Left, rectTab.Top + iArcCenter );

                Brush brushBackground;

                brushBackground = GetBackgroundBrush( rectTab );
                g.FillPath( brushBackground, gp );
                brushBackground.Dispose();
                gp.Dispose();

                var rectText = Rectangle.Empty;

                // Next draw the caption
                if( !string.IsNullOrEmpty( RMAUI_Text ) )
                {
                    var sf = new StringFormat();
                    sf.Alignment = StringAlignment.Near;
                    sf.LineAlignment = StringAlignment.Center;
                    sf.Trimming = StringTrimming.EllipsisWord;

                    var brush = GetTextBrush( RMAUI_UseSpecialColors, rectTab );

                    // The text starts half a font height in from the left, and its box is one font
                    // height narrower than the caption; it is centred vertically and cut off with
                    // an ellipsis. The measured size is kept only for the arrow check below.
                    rectText.X = rectTab.Left + this.Font.Height / 2;
                    rectText.Y = rectTab.Top;
                    rectText.Size = TextRenderer.MeasureText( RMAUI_Text, Font );

                    g.DrawString(
                        RMAUI_Text,
                        Font,
                        brush,
                        new Rectangle(
                            rectText.Left,
                            rectText.Top,
                            rectTab.Width - this.Font.Height,
                            rectTab.Height ),
                        sf );
                    brush.Dispose();
                    brush = null;
                    sf.Dispose();
                }

                // Draw the state arrow
                var sizeArrow = new Size( 16, 16 );
                // The 16x16 arrow sits 21 pixels in from the right edge (16 + 2 + 7/2 in integer
                // division) and is centred vertically; on a 200-pixel-wide tab it starts at x =
                // 179.
                var pt = new Point( rectTab.Right - sizeArrow.Width - 2 - iArcCenter / 2, rectTab.Top + ( rectTab.Height - sizeArrow.Height ) / 2 );
                // The arrow is skipped when the measured caption text reaches into its position,
                // so text and arrow never overlap.
                if( rectText.IsEmpty || pt.X > rectText.Left + rectText.Width + 1 )
                {
                    DrawArrow( g, new Rectangle( pt.X, pt.Y, sizeArrow.Width, sizeArrow.Height ), IsHotTab, RMAUI_Expanded );
                }

                // Color in the client area of the Tab control
                rectTab.Offset( 0, rectTab.Height - 1 );
                // The client rectangle overlaps the caption by one pixel and runs to the bottom of
                // the control; it is filled only when expanded and when the caller asks for it.
                rectTab.Height = ClientRectangle.Height - rectTab.Height;

                if( bPaintClientArea && RMAUI_Expanded )
                {
                    Brush bru = new SolidBrush( BackColor );
                    g.FillRectangle( bru, rectTab );
                    bru.Dispose();
                    bru = null;
                }

                // Now add the border of the client area to make it look like a package
                var pen = new Pen( ColorEndBackground, 2 );
                // The 2-pixel borders on the left, right and bottom use the caption's end colour,
                // so the caption and body look like one shape.
                g.DrawLine( pen, rectTab.Left + 1, rectTab.Top, rectTab.Left + 1, rectTab.Bottom );
                g.DrawLine( pen, rectTab.Right - 2, rectTab.Top, rectTab.Right - 2, rectTab.Bottom );
                g.DrawLine( pen, rectTab.Left, rectTab.Bottom - 1, rectTab.Right, rectTab.Bottom - 1 );
                pen.Dispose();
                pen = null;

                g.SmoothingMode = oldSmoothingMode;
                g.CompositingQuality = oldCompositingQuality;
                g.InterpolationMode = oldInterpolationMode;
                g.TextRenderingHint = oldTextRenderingMode;

                if( bDisposeGraphics )
                {
                    g.Dispose();
                }
            }
        }

        private Brush GetBackgroundBrush(
            Rectangle r )
        {
            return new LinearGradientBrush(
                r,
                ColorStartBackground,
                ColorEndBackground,
                LinearGradientMode.Vertical );
        }

        /// <summary>
        /// Enabled tabs get a vertical foreground gradient; disabled ones get a solid gray-text
        /// brush. The bSpecial argument does not affect the result.
        /// </summary>
        private Brush GetTextBrush( bool bSpecial, Rectangle r )
        {
            if( Enabled )
            {
                return new LinearGradientBrush(
                    r,
                    ColorStartForeground,
                    ColorEndForeground,
                    LinearGradientMode.Vertical );
            }

            return new SolidBrush( SystemColors.GrayText );
        }

        /// <summary>
        /// Only narrows children: each is cut to fit the client width less 2 pixels from its own X.
        /// Example: client width 200, child at X 3 and width 250 gives min(250, 195) = 195;
        /// children that already fit keep their width.
        /// </summary>
        private void RMAUIExpandableTabCtrlPanelTab_SizeChanged( object sender, EventArgs e )
        {
            var i = ClientRectangle.Width - 2;
            foreach( Control c in Controls )
            {
                c.Width = Math.Min( c.Width, i - c.Location.X );
            }
        }

        // draw the up/down arrow for the tab
        protected void DrawArrow( Graphics g, Rectangle r, bool bHot, bool bUp )
        {
            var oldSmoothingMode = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.HighQuality;

            if( bHot )
            {
                g.FillEllipse( SystemBrushes.Window, r.Left, r.Top, r.Width - 1, r.Height - 1 );
                g.DrawEllipse( SystemPens.WindowText, r.Left, r.Top, r.Width - 1, r.Height - 1 );
            }

            var c = ColorEndForeground;
            if( bHot )
            {
                c = SystemColors.WindowText;
            }
            else if( Color.Empty == c )
            {
                c = SystemColors.ControlText;
            }

            var iXStart = r.Left + 4;
            var iYStart = r.Top + ( bUp ? 11 : 4 );
            var iX = 0;
            var iI = bUp ? -1 : 1;
            var brush = new SolidBrush( c );
            if( null != brush )
            {
                for( iX = 0; iX < 3; iX++ )
                {
                    // For a down arrow, step iX puts squares at x = left+4+iX and left+9-iX, on
                    // row top+4+iX for the first V and top+9+iX for the second.
                    g.FillRectangle( brush, iXStart + iX, iYStart + iI * iX, 2, 2 );
                    g.FillRectangle( brush, iXStart + 5 - iX, iYStart + iI * iX, 2, 2 );

                    g.FillRectangle( brush, iXStart + iX, iYStart + iI * ( iX + 5 ), 2, 2 );
                    g.FillRectangle( brush, iXStart + 5 - iX, iYStart + iI * ( iX + 5 ), 2, 2 );
                }

                // After the loop iX is 3, so the tip is placed at x = left+7 between the two
                // sides.
                g.FillRectangle( brush, iXStart + iX, iYStart + iI * iX, 1, 2 );
                g.FillRectangle( brush, iXStart + iX, iYStart + iI * ( iX + 5 ), 1, 2 );
                brush.Dispose();
            }
            brush = null;

            g.SmoothingMode = oldSmoothingMode;
        }

        private void RMAUIExpandableTabCtrlPanelTab_MouseDown( object sender, MouseEventArgs e )
        {
            // A press counts only for the left button inside the caption; MouseUp needs this flag
            // before it toggles.
            m_bLeftMouseDown = ( MouseButtons.Left == e.Button && TabCaptionRectangle.Contains( e.Location ) );
        }

        private void RMAUIExpandableTabCtrlPanelTab_MouseLeave( object sender, EventArgs e )
        {
            // Leaving the control cancels a pending click and turns off the highlight, repainting
            // only if it was on.
            m_bLeftMouseDown = false;
            if( m_bHot )
            {
                m_bHot = false;
                Refresh();
            }
        }

        private void RMAUIExpandableTabCtrlPanelTab_MouseMove( object sender, MouseEventArgs e )
        {
            // Redraw our tab caption if we are moving over and out of it
            var bOldHot = m_bHot;
            m_bHot = TabCaptionRectangle.Contains( e.Location );
            // Moving off the caption while pressed cancels the click, so releasing back over the
            // caption does not toggle.
            if( m_bLeftMouseDown && !m_bHot )
            {
                // We simulate mouse capture
                m_bLeftMouseDown = false;
            }
            // Repaints only when the highlight state changes, not on every mouse move.
            if( bOldHot != m_bHot )
            {
                Refresh();
            }
        }

        private void RMAUIExpandableTabCtrlPanelTab_MouseUp( object sender, MouseEventArgs e )
        {
            var bWasLeftMouseDown = m_bLeftMouseDown;
            m_bLeftMouseDown = false;

            // Did they release the left button over our caption?
            if( bWasLeftMouseDown && MouseButtons.Left == e.Button )
            {
                // Was it over our caption?
                if( TabCaptionRectangle.Contains( e.Location ) )
                {
                    // Toggles: an expanded panel collapses, a collapsed one expands.
                    RMAUI_Expanded = !RMAUI_Expanded;
                }
            }
        }

        /// <summary>
        /// Runs once: if the designer set a minimum height taller than the caption, it is stored in
        /// m_MinHeight and the minimum height is set to 0 so the tab can shrink to its caption when
        /// collapsed.
        /// </summary>
        private void RMAUIExpandableTabCtrlPanelTab_Layout( object sender, LayoutEventArgs e )
        {
            if( m_MinHeight < 1 )
            {
                var size = this.MinimumSize;
                if( size.Height > TabCaptionRectangle.Height )
                {
                    // we have to override the setting it so we dont get called recursively
                    m_MinHeight = this.MinimumSize.Height;
                    this.MinimumSize = new Size( this.MinimumSize.Width, 0 );
                }
            }
        }

        /// <summary>
        /// Returns the raw stored colour, which may be Color.Empty; the protected
        /// ColorStartBackground works out the colour actually painted.
        /// </summary>
        public System.Drawing.Color RMAUI_ColorStartBackground
        {
            get { return m_ColorStartBackgrnd; }
            set
            {
                if( m_ColorStartBackgrnd != value )
                {
                    m_ColorStartBackgrnd = value;
                    Refresh();
                }
            }
        }

        /// <summary>
        /// The colour actually painted: pressed highlight while hot, selected highlight when
        /// special colours are on, the system control colour when nothing is set, otherwise the
        /// stored colour.
        /// </summary>
        protected Color ColorStartBackground
        {
            get
            {
                if( IsHotTab )
                {
                    return ProfessionalColors.ButtonPressedHighlight;
                }
                else if( RMAUI_UseSpecialColors )
                {
                    return ProfessionalColors.ButtonSelectedHighlight;
                }
                else if( Color.Empty == m_ColorStartBackgrnd )
                {
                    return SystemColors.Control;
                }
                return m_ColorStartBackgrnd;
            }
            set
            {
                if( m_ColorStartBackgrnd != value )
                {
                    m_ColorStartBackgrnd = value;
                    Refresh();
                }
            }
        }

        public System.Drawing.Color RMAUI_ColorEndBackground
        {
            get { return m_ColorEndBackgrnd; }
            set
            {
                if( m_ColorEndBackgrnd != value )
                {
                    m_ColorEndBackgrnd = value;
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Same order of choices as ColorStartBackground. Its result is also used for the
        /// client-area border pen.
        /// </summary>
        protected Color ColorEndBackground
        {
            get
            {
                if( IsHotTab )
                {
                    return ProfessionalColors.ButtonPressedHighlightBorder;
                }
                else if( RMAUI_UseSpecialColors )
                {
                    return ProfessionalColors.ButtonSelectedHighlightBorder;
                }
                else if( Color.Empty == m_ColorEndBackgrnd )
                {
                    return SystemColors.ControlDark;
                }
                return m_ColorEndBackgrnd;
            }
            set
            {
                if( m_ColorEndBackgrnd != value )
                {
                    m_ColorEndBackgrnd = value;
                    Refresh();
                }
            }
        }

        public System.Drawing.Color RMAUI_ColorStartForeground
        {
            get { return m_ColorStartForegrnd; }
            set
            {
                if( m_ColorStartForegrnd != value )
                {
                    m_ColorStartForegrnd = value;
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Resolves to ControlText in every case except a custom colour with the tab neither hot
        /// nor using special colours.
        /// </summary>
        protected Color ColorStartForeground
        {
            get
            {
                if( IsHotTab )
                {
                    return SystemColors.ControlText;
                }
                else if( RMAUI_UseSpecialColors )
                {
                    return SystemColors.ControlText;
                }
                else if( Color.Empty == m_ColorStartForegrnd )
                {
                    return SystemColors.ControlText;
                }
                return m_ColorStartForegrnd;
            }
            set
            {
                if( m_ColorStartForegrnd != value )
                {
                    m_ColorStartForegrnd = value;
                    Refresh();
                }
            }
        }

        public System.Drawing.Color RMAUI_ColorEndForeground
        {
            get { return m_ColorEndForegrnd; }
            set
            {
                if( m_ColorEndForegrnd != value )
                {
                    m_ColorEndForegrnd = value;
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Also used for the arrow colour when the tab is not hot.
        /// </summary>
        protected Color ColorEndForeground
        {
            get
            {
                if( IsHotTab )
                {
                    return SystemColors.ControlText;
                }
                else if( RMAUI_UseSpecialColors )
                {
                    return SystemColors.ControlText;
                }
                else if( Color.Empty == m_ColorEndForegrnd )
                {
                    return SystemColors.ControlText;
                }
                return m_ColorEndForegrnd;
            }
            set
            {
                if( m_ColorEndForegrnd != value )
                {
                    m_ColorEndForegrnd = value;
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Passes through to Control.Text, which the caption draws.
        /// </summary>
        public string RMAUI_Text
        {
            get { return Text; }
            set { Text = value; }
        }

        /// <summary>
        /// Setting false when no expanded height is recorded first saves the current height, even
        /// if the tab is already collapsed. An actual change resizes to m_ExpandedHeight or the
        /// caption height, shows or hides children, and then raises TabExpanded or TabCollapsed.
        /// Setting the current value raises no event. Example: height 150 with a 26-pixel caption
        /// collapses to 26 and expands back to 150.
        /// </summary>
        public bool RMAUI_Expanded
        {
            get { return m_bExpanded; }
            set
            {
                if( !value && m_ExpandedHeight < 1 )
                {
                    m_ExpandedHeight = this.Height;
                }

                if( m_bExpanded != value )
                {
                    m_bExpanded = value;
                    var iOldHeight = this.Height;
                    var iNewHeight = ( m_bExpanded
                        ? m_ExpandedHeight
                        : TabCaptionRectangle.Height );

                    if( m_bExpanded )
                    {
                        if( iNewHeight != this.Height )
                        {
                            this.Height = iNewHeight;
                        }

                        this.SuspendLayout();

                        // Shows only the children that were hidden by the last collapse; those
                        // already hidden before it stay hidden.
                        if( null != m_ShowControls )
                        {
                            foreach( Control c in m_ShowControls )
                            {
                                c.Visible = true;
                            }
                        }

                        this.ResumeLayout( true );
                        m_ShowControls.Clear();
                    }
                    else
                    {
                        if( null == m_ShowControls )
                        {
                            m_ShowControls = new List<Control>( Controls.Count );
                        }
                        if( null != m_ShowControls )
                        {
                            m_ShowControls.Clear();
                            this.SuspendLayout();

                            // Records only children that are visible now, so expanding restores
                            // exactly the set that was showing.
                            foreach( Control c in this.Controls )
                            {
                                if( null != c && c.Visible )
                                {
                                    c.Visible = false;
                                    m_ShowControls.Add( c );
                                }
                            }

                            this.ResumeLayout( false );
                        }
                    }
                    if( iNewHeight != this.Height )
                    {
                        this.Height = iNewHeight;
                    }
                    // The owning tab panel relays out only when the height really changed and the
                    // parent is a RMAUIExpandableTabCtrlPanel.
                    if( null != TabCtrlPanel && iOldHeight != this.Height )
                    {
                        TabCtrlPanel.RecalcLayout();
                        TabCtrlPanel.Refresh();
                    }
                    var ev = new EventArgs();
                    if( m_bExpanded && null != TabExpanded )
                    {
                        TabExpanded( this, ev );
                    }
                    else if( !m_bExpanded && null != TabCollapsed )
                    {
                        TabCollapsed( this, ev );
                    }
                }
            }
        }

        public bool RMAUI_UseSpecialColors
        {
            get { return m_bUseSpecialColors; }
            set
            {
                if( value != m_bUseSpecialColors )
                {
                    m_bUseSpecialColors = value;
                    Refresh();
                }
            }
        }

        /// <summary>
        /// True while the pointer is over the caption; it switches the caption, text and arrow
        /// colours.
        /// </summary>
        public bool IsHotTab
        {
            get { return m_bHot; }
        }

        public event EventHandler TabExpanded;

        public event EventHandler TabCollapsed;

        /// <summary>
        /// Null when the tab is not hosted directly in a RMAUIExpandableTabCtrlPanel.
        /// </summary>
        public RMAUIExpandableTabCtrlPanel TabCtrlPanel
        {
            get { return this.Parent as RMAUIExpandableTabCtrlPanel; }
        }

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // RMAUIExpandableTabCtrlPanelTab
            // 
            MouseLeave += new EventHandler( RMAUIExpandableTabCtrlPanelTab_MouseLeave );
            Paint += new PaintEventHandler( RMAUIExpandableTabCtrlPanelTab_Paint );
            Layout += new LayoutEventHandler( RMAUIExpandableTabCtrlPanelTab_Layout );
            MouseMove += new MouseEventHandler( RMAUIExpandableTabCtrlPanelTab_MouseMove );
            ControlAdded += new ControlEventHandler( RMAUIExpandableTabCtrlPanelTab_ControlAdded );
            MouseDown += new MouseEventHandler( RMAUIExpandableTabCtrlPanelTab_MouseDown );
            MouseUp += new MouseEventHandler( RMAUIExpandableTabCtrlPanelTab_MouseUp );
            SizeChanged += new EventHandler( RMAUIExpandableTabCtrlPanelTab_SizeChanged );

            ResumeLayout( false );

        }

        #endregion

        /// <summary>
        /// Height to return to on expand; 0 until a collapse or a collapsed placement records it.
        /// </summary>
        private int m_ExpandedHeight;
        /// <summary>
        /// Minimum height taken over from MinimumSize by the Layout handler; 0 until then.
        /// </summary>
        private int m_MinHeight;
        private IContainer components = null;

        protected bool m_bUseSpecialColors;
        private Color m_ColorStartBackgrnd = Color.Empty;
        private Color m_ColorEndBackgrnd = Color.Empty;
        private Color m_ColorStartForegrnd = Color.Empty;
        private Color m_ColorEndForegrnd = Color.Empty;
        /// <summary>
        /// Tabs start expanded, so the first real change is a collapse, and that collapse creates
        /// m_ShowControls.
        /// </summary>
        private bool m_bExpanded = true;

        /// <summary>
        /// Set by MouseMove while the pointer is over the caption; read through IsHotTab.
        /// </summary>
        private bool m_bHot;

        private bool m_bLeftMouseDown;
        /// <summary>
        /// Children hidden by the last collapse, shown again and cleared on expand.
        /// </summary>
        private List<Control> m_ShowControls;
        /// <summary>
        /// Scroll helper attached to the tab itself by the constructor.
        /// </summary>
        private RMAUIExpandableTabCtrlPanel_Scroll m_ScrollHook;

    }
}
