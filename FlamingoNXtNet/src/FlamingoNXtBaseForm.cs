/*
 * Runs the localization hook on every derived form before the base load handling.
 */
using System;
using System.Windows.Forms;

namespace FlamingoNXtNet
{
  public class FlamingoNXtBaseForm : System.Windows.Forms.Form
  {
    protected override void OnLoad(EventArgs e)
    {
      MIROZO.Localization.LocalizeForm(this);
      base.OnLoad(e);
    }
  }
}
