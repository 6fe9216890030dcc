using System;
using System.Windows.Forms;
using MIROZO.Rhino;

namespace FlamingoNXtNet
{
  /// <summary>
  /// Helpers shared by the plug-in's commands, forms and render code.
  /// </summary>
  public static partial class Util
  {
    /// <summary>The plug-in's application object.</summary>
    public static CFlamingoNXtNetApp FlamingoNXt()
    {
      return CFlamingoNXtNetApp.App;
    }

    public static CFlamingoNXtAppSettings AppSettings
    {
      get { return CFlamingoNXtNetApp.App.AppSettings; }
    }

    /// <summary>The render document of the host's active document.</summary>
    public static CFlamingoNXtArDoc ActiveDoc()
    {
      MRhinoDoc doc = RhUtil.RhinoApp().ActiveDoc();
      return ActiveDoc(ref doc);
    }

    public static CFlamingoNXtArDoc ActiveDoc(ref MRhinoDoc doc)
    {
      return CFlamingoNXtArDoc.FromRhinoDoc(doc);
    }

    public static void PrintExceptionMessage(Exception e)
    {
      PrintExceptionMessage(e, null);
    }

    /// <summary>Prints the message (when given) and the exception on the command line.</summary>
    public static void PrintExceptionMessage(Exception e, string message)
    {
      if (!string.IsNullOrEmpty(message))
        RhUtil.RhinoApp().Print(message + "\n");
      RhUtil.RhinoApp().Print(string.Format("{0}: {1}\n", e.GetType().Name, e.Message));
    }

    /// <summary>
    /// Prints the exception, then shows it in a message box unless a render runs in batch mode.
    /// </summary>
    public static void DisplayExceptionMessageBox(Exception e, IWin32Window owner = null, string message = null, string caption = null)
    {
      PrintExceptionMessage(e, message);
      if (FlamingoNXt().InBatchMode)
        return;
      string text = string.IsNullOrEmpty(message) ? e.Message : message + "\n\n" + e.Message;
      MessageBox.Show(owner, text, caption ?? e.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
    }
  }
}
