/*
 * Text box that, after normal message handling, raises RMAUI_Leave when it loses focus and
 * RMAUI_SpecialKeyDown with Escape or Return when a key message carries one of two exact LParam
 * values; otherwise it behaves like RMAUIComboBox.
 */
using System;
using System.Windows.Forms;

namespace MIROZO.WinForms
{
    public class RMAUITextBox : TextBox
    {
        public RMAUITextBox()
        {
        }

        /// <summary>
        /// Plain delegate fields rather than events, so any holder of the control can assign or
        /// replace them directly.
        /// </summary>
        public KeyEventHandler RMAUI_SpecialKeyDown;
        public EventHandler RMAUI_Leave;

        protected override void WndProc( ref Message m )
        {
            // The base control handles the message first, so handlers see the text box state after
            // the message.
            base.WndProc( ref m );

            // Any exception from a handler is discarded, so it never leaves WndProc.
            try
            {
                switch( m.Msg )
                {
                    // Same focus-loss message number that RMAUIComboBox handles.
                    case 0x08:
                        if( null != RMAUI_Leave )
                        {
                            RMAUI_Leave( this, new EventArgs() );
                        }
                        break;
                    // Both key-down and key-up messages reach the LParam check, so a handler can
                    // run for either one when the value matches exactly.
                    case 0x0100:
                    case 0x0101:
                        // LParam is a bit field that contains information about the key that was pressed
                        // bits 24 - 31 and 0 - 15 are of interest to us (1st byte for Down info, 2nd byte for count)
                        switch( (UInt32)m.LParam.ToInt64() )
                        {
                            // The whole 32-bit LParam must match; a key with a different repeat
                            // count or flags raises nothing.
                            case 0xC0010001: // Escape
                                if( null != RMAUI_SpecialKeyDown )
                                {
                                    RMAUI_SpecialKeyDown( this, new KeyEventArgs( Keys.Escape ) );
                                }
                                break;
                            case 0xc01c0001: // Enter
                                if( null != RMAUI_SpecialKeyDown )
                                {
                                    RMAUI_SpecialKeyDown( this, new KeyEventArgs( Keys.Return ) );
                                }
                                break;
                        }
                        break;
                }
            }
            catch
            {
            }
        }
    }
}
