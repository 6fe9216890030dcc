using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using L = Rhino.UI.Localize;

namespace FlamingoNXtNet
{
  /// <summary>
  /// Base control that localizes itself when it loads at run time.
  /// </summary>
  public class FlamingoNXtBaseUserControl : UserControl
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    /// 
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    }
    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="FlamingoNXtBaseUserControl"/> class.
    /// </summary>
    public FlamingoNXtBaseUserControl()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Raises the <see cref="E:System.Windows.Forms.UserControl.Load"/> event.
    /// </summary>
    /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
    protected override void OnLoad(EventArgs e)
    {
        // Any exception during localizing or loading is discarded, so a failed lookup never stops
        // the control from showing.
        try
        {
            // In the designer no localization is done, so the designer shows the English text.
            if (!DesignMode)
                DoLocalize();

            // If DoLocalize throws, base.OnLoad is skipped and Load handlers do not run.
            base.OnLoad(e);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Does the localize.
    /// </summary>
    protected void DoLocalize()
    {
        if (!DesignMode)
            L.LocalizeForm(this);
    }
  }
}
