/*
 * A NumericUpDown used as an in-cell editor that adds drag-to-change: pressing the left button on
 * the spin buttons and dragging outside them changes Value by Increment per pixel of vertical
 * movement. The cursor wraps at the screen's top and bottom so a drag can go on. The spin-button
 * child is found by reflection on a private NumericUpDown field. WndProc raises RMAUI_Leave on
 * focus loss, unless the left button is held over the spin buttons, and RMAUI_SpecialKeyDown for
 * certain key messages; the grid list view subscribes to both.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.IO;

using System.ComponentModel;
using System.Resources;

namespace MIROZO.WinForms
{
	public class RMAUINumericUpDown : NumericUpDown
	{
		/// <summary>
		/// Plain delegate fields, invoked directly from WndProc.
		/// </summary>
		public KeyEventHandler RMAUI_SpecialKeyDown;
		public System.EventHandler RMAUI_Leave;
		[DllImport("User32", SetLastError = true)]
		internal static extern IntPtr LoadCursorFromFile(string fileName);

		/// <summary>
		/// Shared by all instances and loaded on the first drag outside the buttons.
		/// </summary>
		private static Cursor m_TrackUpDownCursor = null;

		/// <summary>
		/// Last y seen during a drag; the difference to the next move gives the number of steps.
		/// </summary>
		protected int m_TrackingY = 0;
		private bool m_bLeftMouseDownOnUpDown = false;
		private Control m_upDownButtons = null;

		public RMAUINumericUpDown() : base()
		{
			InitializeComponent();
			// Null when the field is absent, in which case OnMouseDown never starts a drag.
			m_upDownButtons = GetPrivateField<Control>("upDownButtons");
		}

		protected override void OnEnter(EventArgs e)
		{
			// Selects the text from the start on entry so typing replaces the value.
			Select(0, 1000);
			base.OnEnter(e);
		}

		protected override void OnMouseDown(MouseEventArgs e) 
		{
			base.OnMouseDown(e);
			if(Visible && (MouseButtons.Left==e.Button) && (null != m_upDownButtons))
			{
				// Both rectangles are in this control's client space, so the press is tested
				// against the spin buttons directly.
				if(m_upDownButtons.Bounds.Contains(e.Location))
				{
					m_bLeftMouseDownOnUpDown = true;
					m_TrackingY = e.Y;
				}
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave (e);
			ClearUpDownTimer();
			m_bLeftMouseDownOnUpDown = false;
		}

		protected override void OnMouseUp(MouseEventArgs mevent)
		{
			base.OnMouseUp (mevent);
			if(MouseButtons.Left==mevent.Button)
			{
				m_bLeftMouseDownOnUpDown = false;
				ClearUpDownTimer();
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if(m_bLeftMouseDownOnUpDown)
			{
				Cursor targetCursor = DefaultCursor;
				// While inside the buttons only the reference y follows the mouse, so Value
				// changes only after the cursor leaves them.
				if(m_upDownButtons.Bounds.Contains(e.Location))
				{
					m_TrackingY = e.Y;
				}
				else
				{
					targetCursor = TrackUpDownCursor;
					// Up is positive: moving from y 40 to 35 gives delta 5, adds 5 * Increment,
					// then clamps to Minimum and Maximum.
					int delta = m_TrackingY - e.Y;
					m_TrackingY = e.Y;
					// Runs after m_TrackingY is updated so a wrap adjustment applies to the next
					// move.
					WrapMouseCursorAroundScreen();
					if(0 != delta)
					{
						Value = Math.Max(Minimum, Math.Min(Maximum, Value + ((decimal)delta) * Increment));
					}
				}
				if(null != targetCursor)
				{
					Cursor = targetCursor;
					Cursor.Current = targetCursor;
				}
			}
		}
		
		private void WrapMouseCursorAroundScreen()
		{
			Point currentPosition = Cursor.Position;
			Screen currentScreen = Screen.FromPoint(Cursor.Position);
			if(null != currentScreen)
			{
				Rectangle screenSize = currentScreen.Bounds;
				// Makes Bottom the last pixel row; a cursor on the top row jumps to the bottom,
				// and m_TrackingY shifts by the same height so the next delta stays small, and the
				// reverse at the bottom.
				screenSize.Height -= 1;
				if(currentPosition.Y == screenSize.Top)
				{
					Cursor.Position = new Point(currentPosition.X, screenSize.Bottom);
					m_TrackingY += screenSize.Height;
				}
				else
					if(currentPosition.Y == screenSize.Bottom)
				{
					Cursor.Position = new Point(currentPosition.X, screenSize.Top);
					m_TrackingY -= screenSize.Height;
				}
			}
		}

		private void ClearUpDownTimer()
		{
			m_Timer.Enabled = false;
			Cursor = DefaultCursor;
			Cursor.Current = Cursors.Default;
		}

		private void Timer_Tick(object sender, EventArgs e)
		{
		}

		protected T GetPrivateField<T>(string fieldName) where T : Control
		{
			T field = null;
			// Looks on NumericUpDown itself so the lookup works from subclasses; returns null when
			// the field is missing or not a T.
			FieldInfo thisField = typeof(NumericUpDown).GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
			if(null != thisField)
			{
				field = thisField.GetValue(this) as T;
			}
			return field;	
		}

		protected UInt16 HIWORD(IntPtr iptr)
		{
			// Bits 16 to 31 of the pointer value, used below for the notification code in WParam.
			return (UInt16)(((long)iptr) >> 16);
		}

		protected UInt16 LOWORD(IntPtr iptr)
		{
			return (UInt16)(((long)iptr) & 65535);
		}

		protected bool IsMouseOverUpDownControl()
		{
			// True only while the left button is down and the cursor lies over the spin buttons.
			bool result = false;
			if(null != m_upDownButtons)
			{
				if(0 != (MouseButtons.Left & Control.MouseButtons))
				{
					result = m_upDownButtons.Bounds.Contains(PointToClient(Cursor.Position));
				}
			}
			return result;
		}

		protected override void WndProc(ref Message m)
		{
			// Base handling runs first; any exception from the code below, handlers included, is
			// swallowed by the catch.
			base.WndProc(ref m);

			try
			{
				switch(m.Msg)
				{
					case 8: // WM_KILLFOCUS
						if(!IsMouseOverUpDownControl() && null != RMAUI_Leave)  
							RMAUI_Leave(this, new EventArgs());
						break;
					case 256:  // WM_KEYDOWN
					case 257: // WM_KEYUP
						uint key = (uint)m.LParam.ToInt64();
						switch(key)
						{
							case 3221291009:  // ESC UP
								if(null != RMAUI_SpecialKeyDown)
									RMAUI_SpecialKeyDown(this, new KeyEventArgs(Keys.Escape));
								break;
							case 3223060481:  // ENTER UP
								if(null != RMAUI_SpecialKeyDown)
									RMAUI_SpecialKeyDown(this, new KeyEventArgs(Keys.Enter));
								break;
							default:
								break;
						}
						break;
					case 273:
						uint notifyCode = HIWORD(m.WParam);
						if(!IsMouseOverUpDownControl() && 0x200 == notifyCode && null != RMAUI_Leave)
							RMAUI_Leave(this, new EventArgs());
						break;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Copies the embedded cursor to a temp file because LoadCursorFromFile loads from disk,
		/// then deletes the file; any failure leaves the cursor null and OnMouseMove keeps the
		/// current one.
		/// </summary>
		private static Cursor TrackUpDownCursor
		{
			get
			{
				if(null == m_TrackUpDownCursor)
				{
					try
					{
						string temp = System.IO.Path.GetTempPath();
						if(System.IO.Directory.Exists(temp))
						{
							string targetFileName = System.IO.Path.GetTempPath() + System.IO.Path.DirectorySeparatorChar + "TrackUpDownCursor.cur";
							Assembly currentAssembly = Assembly.GetExecutingAssembly();
							if(null != currentAssembly)
							{
								Stream resourceStream = RMAUI_Util.GetEmbeddedResourceStream("res.NumericUpDownTrack.cur");
								if(null != resourceStream)
								{
									BinaryReader br = new BinaryReader(resourceStream);
									if(null != br)
									{
										byte[] buffer = br.ReadBytes((int)resourceStream.Length);
										if(null != buffer)
										{
											if(buffer.Length == resourceStream.Length)
											{
												if(File.Exists(targetFileName))
												{
													File.Delete(targetFileName);
												}
												FileStream cursorFile = new FileStream(targetFileName, FileMode.CreateNew);
												if(null != cursorFile)
												{
													cursorFile.Write(buffer, 0, buffer.Length);
													cursorFile.Flush();
													cursorFile.Close();
													cursorFile.Dispose();
												}
											}
										}
										br.Close();
									}
									resourceStream.Close();
									resourceStream.Dispose();
								}
							}
							if(File.Exists(targetFileName))
							{
								IntPtr cursorHandle = LoadCursorFromFile(targetFileName);
								if(cursorHandle != IntPtr.Zero)
								{
									m_TrackUpDownCursor = new Cursor(cursorHandle);
									Type t = m_TrackUpDownCursor.GetType();
									t.InvokeMember("handle", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.SetField, null, m_TrackUpDownCursor, new object[] {cursorHandle });
								}
								File.Delete(targetFileName);
							}
						}
					}
					catch
					{
					}
				}
				return m_TrackUpDownCursor;
			}
		}
		#region Component Designer generated code
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Timer m_Timer;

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

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.m_Timer = new System.Windows.Forms.Timer(this.components);
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// m_Timer
			// 
			this.m_Timer.Tick += new System.EventHandler(this.Timer_Tick);
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

	}
}
