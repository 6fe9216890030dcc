/*
 * A ListView that lets a caller edit one cell at a time by laying a separate control over it.
 * Clicks, or double-clicks when GridList_DoubleClickToEdit is set, are mapped to a column in
 * on-screen order and reported through GridList_SubItemClicked, whose handler can call
 * GridList_StartEditing with one of the lazily created editors. Starting an edit stores the item,
 * column, control and tag in fields and hooks the control's leave and key events.
 * GridList_EndEditing raises GridList_SubItemEndEditing, writes DisplayText back unless cancelled,
 * unhooks the handlers, hides the control and clears the fields. Column width changes refit an
 * open editor.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace MIROZO.WinForms
{
	/// <summary>
	/// Summary description for RMAUIGridListView.
	/// </summary>
	public class RMAUIGridListView : ListView
	{
		/// <summary>
		/// When true, only a double-click reports a cell click; a single left mouse-up is ignored.
		/// </summary>
		private bool			m_DoubleClickToEdit = false;
        /// <summary>
        /// Column index of the cell being edited; -1 while no edit is in progress.
        /// </summary>
        private int				m_EditSubItem = -1;
		/// <summary>
		/// Editors created on first request by the GridList_Edit* properties and added to Controls;
		/// each stays null until then.
		/// </summary>
		protected RMAUITextBox	m_EditTextBox = null;
		protected RMAUINumericUpDown	m_EditNumericUpDown = null;
		protected RMAUIComboBox m_EditComboBox = null;
		/// <summary>
		/// Editor currently shown over a cell; non-null means an edit is active, and
		/// GridList_EndEditing returns early when it is null.
		/// </summary>
		private System.Windows.Forms.Control	m_EditingControl = null;
        private ListViewItem	m_EditItem = null;

		/// <summary>
		/// Caller's object given to GridList_StartEditing and handed back in the end-editing event
		/// args.
		/// </summary>
		private object m_EditingTag = null;
		public event GridList_SubItemEventHandler GridList_SubItemClicked;
		/// <summary>
		/// Shares the end-editing args type so a begin handler can set Cancel and stop the edit
		/// before the control is shown.
		/// </summary>
		public event GridList_SubItemEndEditingEventHandler GridList_SubItemBeginEditing;
		public event GridList_SubItemEndEditingEventHandler GridList_SubItemEndEditing;
		private System.ComponentModel.IContainer components;


		public RMAUIGridListView()
		{
			InitializeComponent();
			// Cell bounds are computed by adding column widths across the row, which fits the
			// details view with full-row selection set here.
			FullRowSelect = true;
			GridLines = true;
			HideSelection = false;
			ShowItemToolTips = true;
			UseCompatibleStateImageBehavior = false;
			View = View.Details;
		}


		protected override void OnBeforeLabelEdit(LabelEditEventArgs e)
		{
			// Built-in label editing is always cancelled; cells are edited only through the
			// overlay controls.
			e.CancelEdit = true;
		}
		
		/// <summary>
		/// Raise the begin editing event.
		/// </summary>
		/// <param name="e"></param>
		protected void GridList_OnSubItemBeginEditing(GridList_SubItemEndEditingEventArgs e) {
			if(GridList_SubItemBeginEditing != null) {
				GridList_SubItemBeginEditing(this, e);
			}
		}
		
		/// <summary>
		/// Raise the end editing event.
		/// </summary>
		/// <param name="e"></param>
		protected void GridList_OnSubItemEndEditing(GridList_SubItemEndEditingEventArgs e) {
			if(GridList_SubItemEndEditing != null) {
				GridList_SubItemEndEditing(this, e);
			}
		}
		
		/// <summary>
		/// Raise the sub item clicked event.
		/// </summary>
		/// <param name="e"></param>
		protected void GridList_OnSubItemClicked(GridList_SubItemEventArgs e) {
			if(GridList_SubItemClicked != null) {
				GridList_SubItemClicked(this, e);
			}
		}

		/// <param name="Item">ListViewItem</param>
		/// <param name="SubItem">SubItem Index</param>
		/// <returns>Rectangle</returns>
        public Rectangle GridList_GetSubItemBounds(ListViewItem Item, int SubItem) {
			// Order[d] is the column index shown at display position d, so the walk below follows
			// on-screen order.
			int[] Order = GridList_GetColumnOrder();
			Rectangle Res = new Rectangle();
			if(SubItem >= Order.Length) {
				throw new IndexOutOfRangeException("SubItem " + SubItem + " out of range");
			}
			if(Item == null)	{ 
				throw new ArgumentNullException("Item"); 
			}

			// Get the bounds of the item
			Rectangle ir = Item.GetBounds(ItemBoundsPortion.Entire);
			int subItemX = ir.Left;

			// Calculate the bounds of the subitem.
            ColumnHeader col;
			int i = 0;
			// Adds the widths of the columns displayed left of the target. Example: widths 50, 80,
			// 60 for columns 0, 1, 2 shown in order 2, 0, 1, SubItem 1: add 60, add 50, stop,
			// giving X = Left + 110 and width 80.
			for(; i < Order.Length; i++) {
				col = Columns[Order[i]];
				if(col.Index == SubItem) break;
				subItemX += col.Width;
			}

			Res = new Rectangle(subItemX, ir.Top, Columns[Order[i]].Width, ir.Height);

            return Res;
        }

		/// <summary>
		/// Get the TextBox control.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public RMAUITextBox GridList_EditTextBox
		{
			get
			{
				// Created once, hidden, and parented to this list view so later edits reuse the
				// same control.
				if(m_EditTextBox == null)
				{
					m_EditTextBox = new RMAUITextBox();

					m_EditTextBox.BorderStyle = BorderStyle.FixedSingle;
					m_EditTextBox.Location = new Point(0, 0);
					m_EditTextBox.Multiline = false;
					m_EditTextBox.Name = "RMAUIGridListView_TextBox";
					m_EditTextBox.Size = new Size(80, 20);
					m_EditTextBox.AcceptsReturn = true;
					m_EditTextBox.AcceptsTab = true;
					m_EditTextBox.Visible = false;

					this.Controls.Add(this.m_EditTextBox);
				}

				return m_EditTextBox;
			}
		}
		
		/// <summary>
		/// Get the UpDown control.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public RMAUINumericUpDown GridList_EditNumericUpDown
		{
			get
			{
				if(m_EditNumericUpDown == null)
				{
					m_EditNumericUpDown = new RMAUINumericUpDown();

					m_EditNumericUpDown.BorderStyle = BorderStyle.FixedSingle;
					m_EditNumericUpDown.Location = new Point(0, 0);
					m_EditNumericUpDown.Name = "RMAUIGridListView_NumericUpDown";
					m_EditNumericUpDown.Size = new Size(80, 20);
					m_EditNumericUpDown.Visible = false;
					m_EditNumericUpDown.DecimalPlaces = 5;
					// Range is minus to plus 1e12 with five decimal places.
					m_EditNumericUpDown.Minimum = new decimal(-1.0f * 1e+12f);
					m_EditNumericUpDown.Maximum = new decimal(1.0f * 1e+12f);
					

					this.Controls.Add(this.m_EditNumericUpDown);
				}
				return m_EditNumericUpDown;
			}
		}

		/// <summary>
		/// Get the ComboBox control.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public RMAUIComboBox GridList_EditComboBox
		{
			get
			{
				if(m_EditComboBox == null)
				{
					m_EditComboBox = new RMAUIComboBox();

					m_EditComboBox.Location = new Point(0, 0);
					m_EditComboBox.Name = "RMAUIGridListView_ComboBox";
					m_EditComboBox.Size = new Size(80, 20);
					// DropDownList limits input to the listed items; the chosen item's text is
					// read through Control.Text when editing ends.
					m_EditComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
					m_EditComboBox.FormattingEnabled = true;
					m_EditComboBox.Visible = false;

                    this.Controls.Add(m_EditComboBox);
				}
				return m_EditComboBox;
			}
		}

		/// <param name="c">Control</param> 
		/// <param name="Item">ListViewItem</param>
		/// <param name="iSubItem">SubItem Index</param>
		public void GridList_StartEditing(Control c, ListViewItem Item, int iSubItem) 
		{
			// Same as the four-argument overload with a null tag.
			GridList_StartEditing(c, Item, iSubItem, null);
		}


        protected override void OnColumnWidthChanged(ColumnWidthChangedEventArgs e)
        {
            base.OnColumnWidthChanged(e);
            if (m_EditingControl != null)
            {
                // Refits the open editor to its column, measured on the first selected row, or on
                // the first row when nothing is selected.
                m_EditingControl.Bounds = GridList_GetSubItemBounds((SelectedItems.Count >0)? SelectedItems[0]:Items[0], m_EditSubItem);
            }
        }

        protected override void OnColumnWidthChanging(ColumnWidthChangingEventArgs e)
        {
            base.OnColumnWidthChanging(e);
            if (m_EditingControl != null)
            {
                // While a column is being dragged only the editor's width follows it; the full
                // bounds are set once the change completes.
                m_EditingControl.Width = GridList_GetSubItemBounds((SelectedItems.Count > 0) ? SelectedItems[0] : Items[0], m_EditSubItem).Width;
            }
        }

		/// <param name="c">Control</param> 
		/// <param name="Item">ListViewItem</param>
		/// <param name="iSubItem">SubItem Index</param>
		/// <param name="tag">User defined tag</param>
		public void GridList_StartEditing(Control c, ListViewItem Item, int iSubItem, object tag) {

			// Invalid input returns with no event raised and no state changed.
			if(c == null || Item == null || iSubItem<0 || iSubItem >= Item.SubItems.Count) {
				return;
			}

			// Args carry the cell's current text and Cancel false, so the edit proceeds unless a
			// begin handler sets Cancel.
			GridList_SubItemEndEditingEventArgs arg = new GridList_SubItemEndEditingEventArgs(Item, iSubItem, c, tag, Item.SubItems[iSubItem].Text, false);
			if(arg == null) {
				return;
			}
			
			GridList_OnSubItemBeginEditing(arg);
            
			if(arg.Cancel)
				return;
			
			// Calculate the bounds for the editing control.
			Rectangle rect = GridList_GetSubItemBounds(Item, iSubItem);
			// Clips the part scrolled off the left: X -30, Width 100 becomes X 0, Width 70.
			if(rect.X<0) {
				rect.Width+=rect.X;
				rect.X = 0;
			}

			// Clips at the list's right edge: with Width 300, X 250 and Width 80 becomes Width 50.
			if(rect.X + rect.Width > this.Width) {
				rect.Width = this.Width - rect.Left;
			}
			// Offset the bounds with the edges of the Listview.

			rect.Offset(this.Left, this.Top);

			// Get the postion of the listview relative to the parent.
			System.Drawing.Point zero = new Point(0,0);
			// Moves the rectangle from this list's client space into c.Parent's space; both this
			// list and c must have a parent, or these calls throw.
			System.Drawing.Point parentOrigin = this.Parent.PointToScreen(zero);
			System.Drawing.Point location = c.Parent.PointToScreen(zero);

			rect.Offset(parentOrigin.X - location.X, parentOrigin.Y-location.Y);

			// Position and show the editing control.
			c.AutoSize = false;
			c.Bounds = rect;
			c.Text = Item.SubItems[iSubItem].Text;
			// A control that keeps a height below the cell's is centered: cell 30, control 21
			// moves down 9 / 2 + 1 = 5.
			if(c.Height<rect.Height) {
				rect.Offset(0, (rect.Height - c.Height)/2+1);
				c.Bounds = rect;
			}
			c.Visible = true;
			c.BringToFront();
			c.Focus();
			m_EditingControl = c;
			// Handlers are attached per edit and removed in GridList_EndEditing, so one edit adds
			// one subscription of each.
			m_EditingControl.Leave += new EventHandler(GridList_EditControl_Leave);
			m_EditingControl.KeyPress += new KeyPressEventHandler(GridList_EditControl_KeyPress);	
            m_EditingControl.KeyDown += new KeyEventHandler(GridList_EditControl_KeyDown);
			// Exact type checks: a subclass of these editors gets only the standard Leave,
			// KeyPress and KeyDown hooks.
			if(m_EditingControl.GetType()==typeof(RMAUITextBox)) {
				((RMAUITextBox)m_EditingControl).RMAUI_SpecialKeyDown += new KeyEventHandler(GridList_EditControl_KeyDown);
				((RMAUITextBox)m_EditingControl).RMAUI_Leave += new EventHandler(GridList_EditControl_Leave);
			} else if(m_EditingControl.GetType()==typeof(RMAUINumericUpDown)) {
				((RMAUINumericUpDown)m_EditingControl).RMAUI_SpecialKeyDown += new KeyEventHandler(GridList_EditControl_KeyDown);
				((RMAUINumericUpDown)m_EditingControl).RMAUI_Leave += new EventHandler(GridList_EditControl_Leave);
			} else if(m_EditingControl.GetType()==typeof(RMAUIComboBox)) {
				((RMAUIComboBox)m_EditingControl).RMAUI_SpecialKeyDown += new KeyEventHandler(GridList_EditControl_KeyDown);
				((RMAUIComboBox)m_EditingControl).RMAUI_Leave += new EventHandler(GridList_EditControl_Leave);
			}

			m_EditItem = Item;
			m_EditSubItem = iSubItem;
			m_EditingTag = tag;
		}
		
		/// <param name="sender">Object</param>
		/// <param name="e">EventArgs</param>
		private void GridList_EditControl_Leave(object sender, EventArgs e) {
			// Losing focus commits the edit.
			GridList_EndEditing(true);
		}
		
		/// <param name="sender">Object</param>
		/// <param name="e">KeyEventArgs</param>
		private void GridList_EditControl_KeyDown(object sender, KeyEventArgs e)
		{
			// Escape discards; Return, Up and Down commit; every other key, Right included, leaves
			// the edit open.
			switch(e.KeyCode)
			{
				case Keys.Escape:
					GridList_EndEditing(false);
					break;
				case Keys.Return:
				case Keys.Up:
				case Keys.Down:
					GridList_EndEditing(true);
					break;
				case Keys.Right:
					break;
			}
		}
		/// <summary>
		/// Check whether the editing needs to be ended.
		/// </summary>
		/// <param name="sender">Object</param>
		/// <param name="e">KeyPressEventArgs</param>
		private void GridList_EditControl_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Same rule for typed characters: 27 (Escape) discards, 13 (carriage return) commits.
			switch(e.KeyChar)
			{
				case (char)27:
					GridList_EndEditing(false);
					break;
				case (char)13:
					GridList_EndEditing(true);
					break;
			}
		}

		/// <summary>
		/// End editing cell
		/// </summary>
		/// <param name="bAcceptChanges">true = Set cell to the new entered value, false = discard entered value</param>
		public void GridList_EndEditing(bool bAcceptChanges) {
			
			// A second end request for the same edit returns here, for example KeyPress after
			// KeyDown has already ended it for one Enter.
			if(m_EditingControl == null) 
				return;

			// DisplayText is the editor's text when accepting, otherwise the cell's current text;
			// Cancel starts true for a discard, so a discarded edit never writes back.
			GridList_SubItemEndEditingEventArgs arg = new GridList_SubItemEndEditingEventArgs(m_EditItem, m_EditSubItem, m_EditingControl, m_EditingTag,  bAcceptChanges?(m_EditingControl==null?"":m_EditingControl.Text):(m_EditItem==null || m_EditSubItem< 0 || m_EditSubItem >= m_EditItem.SubItems.Count || m_EditItem.SubItems[m_EditSubItem]==null?"":m_EditItem.SubItems[m_EditSubItem].Text), !bAcceptChanges);
			
			if(arg != null && m_EditItem != null && m_EditingControl != null) {
				GridList_OnSubItemEndEditing(arg);

				// The end handler can veto an accepted edit with Cancel or rewrite the value
				// through DisplayText, which is what gets stored: editor "3.50000", handler sets
				// "3.5", cell shows "3.5".
				if(bAcceptChanges && !arg.Cancel && m_EditSubItem >= 0 && m_EditSubItem < m_EditItem.SubItems.Count) {
					m_EditItem.SubItems[m_EditSubItem].Text = arg.DisplayText;
				}
				
				// Removal with new delegate instances works because delegates compare equal by
				// target and method.
				m_EditingControl.Leave -= new EventHandler(GridList_EditControl_Leave);
				m_EditingControl.KeyPress -= new KeyPressEventHandler(GridList_EditControl_KeyPress);	
				m_EditingControl.KeyDown -= new KeyEventHandler(GridList_EditControl_KeyDown);
				if(m_EditingControl.GetType()==typeof(RMAUITextBox)) {
					((RMAUITextBox)m_EditingControl).RMAUI_SpecialKeyDown -= new KeyEventHandler(GridList_EditControl_KeyDown);
					((RMAUITextBox)m_EditingControl).RMAUI_Leave -= new EventHandler(GridList_EditControl_Leave);
				} else if(m_EditingControl.GetType()==typeof(RMAUINumericUpDown)) {
					((RMAUINumericUpDown)m_EditingControl).RMAUI_SpecialKeyDown -= new KeyEventHandler(GridList_EditControl_KeyDown);
					((RMAUINumericUpDown)m_EditingControl).RMAUI_Leave -= new EventHandler(GridList_EditControl_Leave);
				} else if(m_EditingControl.GetType()==typeof(RMAUIComboBox)) {
					((RMAUIComboBox)m_EditingControl).RMAUI_SpecialKeyDown -= new KeyEventHandler(GridList_EditControl_KeyDown);
					((RMAUIComboBox)m_EditingControl).RMAUI_Leave -= new EventHandler(GridList_EditControl_Leave);
				}

				// Hidden rather than disposed so the lazily created editors can be reused for the
				// next edit.
				m_EditingControl.Visible = false;
				m_EditingControl = null;
				m_EditItem = null;
				m_EditSubItem = -1;
				m_EditingControl = null;
				m_EditingTag = null;
			}
		} /* GridList_EndEditing */


		public int[] GridList_GetColumnOrder()
		{
			// Inverts DisplayIndex: columns 0, 1, 2 with DisplayIndex 1, 2, 0 give {2, 0, 1}, the
			// column in each display slot.
			int[] ColumnOrder = new int[Columns.Count];
			for (int i=0; i < Columns.Count; i++)
				ColumnOrder[Columns[i].DisplayIndex] = i;

			return ColumnOrder;
		}
		
		/// <param name="x">integer</param>
		/// <param name="y">integer</param>
		/// <param name="item">ListViewItem reference</param>
		public int GridList_GetSubItemAt(int x, int y, out ListViewItem item)	{
			// Returns -1 with item null when no row lies under the point, or with item set when x
			// lies right of the last column.
			item = GetItemAt(x,y);
			if(item != null) {
				int[] Order = GridList_GetColumnOrder();
				Rectangle bounds = item.GetBounds(ItemBoundsPortion.Entire);
				int subItemX = bounds.Left;
				// The first column in display order whose right edge is past x is hit: widths 50
				// then 80, x at Left + 70 gives the second.
				for(int i=0; i<Order.Length; ++i) {
					ColumnHeader col = Columns[Order[i]];
					if(x<subItemX + col.Width) {
						return col.Index;
					}
					subItemX += col.Width;
				}
			}
			return -1;
		}
		
		/// <param name="p"></param>
		private void GridList_EditSubitemAt(Point p) {
            ListViewItem item;
            int iSubItem = GridList_GetSubItemAt(p.X, p.Y, out item);
			if(iSubItem>=0) {
                // Only reports the click, with no control or tag; starting an edit is left to the
                // GridList_SubItemClicked handler.
                GridList_OnSubItemClicked(new GridList_SubItemEventArgs(item, iSubItem, null, null));
            }
		}

		/// <param name="e">MouseEventArgs</param>
		protected override void OnMouseUp(MouseEventArgs e) {
			base.OnMouseUp(e);
			if(e.Button == MouseButtons.Left) {
				// In double-click mode single clicks are skipped so a double-click reports the
				// cell once.
				if(GridList_DoubleClickToEdit) {
					return;
				}
				GridList_EditSubitemAt(new Point(e.X, e.Y));
			}
		}
		
		/// <param name="e">EventArgs</param>
		protected override void OnDoubleClick(EventArgs e) {
			base.OnDoubleClick (e);

			if(!GridList_DoubleClickToEdit) {
				return;
			}
            
			// Reads the cursor position because the double-click args carry no coordinates.
			Point p = this.PointToClient(Cursor.Position);

			GridList_EditSubitemAt(p);
		}
		/// <summary>
		/// Public property for handles the double click event (replaces item label editing).
		/// </summary>
		public bool GridList_DoubleClickToEdit {
			get {
				return m_DoubleClickToEdit;
			}
			set {
				m_DoubleClickToEdit = value;
			}
		} /* GridList_DoubleClickToEdit */


		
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
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		public class GridList_SubItemEventArgs : EventArgs {
			private int				m_SubItemIndex = -1;
            private System.Windows.Forms.ListViewItem	m_Item;
			private System.Windows.Forms.Control	m_Control;
			private object m_Tag;

			public GridList_SubItemEventArgs(System.Windows.Forms.ListViewItem item, int subItem, System.Windows.Forms.Control control, object tag) {
				m_SubItemIndex = subItem;
				m_Item = item;
				m_Control = control;
				m_Tag = tag;
			}
			
			public int SubItem {
				get {
					return m_SubItemIndex;
				}
			}

			public System.Windows.Forms.ListViewItem Item {
				get {
					return m_Item;
				}
			}

			public Control EditControl {
				get {
					return m_Control;
				}
			}
			
			public object Tag {
				get {
					return m_Tag;
				}
				set {
					m_Tag = value;
				}
			}
		}
		
		public delegate void GridList_SubItemEventHandler(object sender, GridList_SubItemEventArgs e);

		/// <summary>
		/// Used by both the begin and end events: Cancel stops the edit, DisplayText carries the
		/// text to store.
		/// </summary>
		public class GridList_SubItemEndEditingEventArgs : GridList_SubItemEventArgs {
			private string  m_Text = string.Empty;
			private bool m_Cancel = true;
			public GridList_SubItemEndEditingEventArgs(System.Windows.Forms.ListViewItem item, int subItem, System.Windows.Forms.Control c, object tag, string display, bool cancel) : base(item, subItem, c, tag) {
				m_Text = display;
				m_Cancel = cancel;
			}
			public string DisplayText {
				get{ 
					return m_Text;
				}
				set {
					m_Text = value;
				}
			}
			public bool Cancel {
				get {
					return m_Cancel;
				}
				set {
					m_Cancel = value;
				}
			}
		}

		public delegate void GridList_SubItemEndEditingEventHandler(object sender, GridList_SubItemEndEditingEventArgs e);

	}
}
