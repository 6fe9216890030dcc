using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FlamingoNXtNet;
using FlamingoNXtNet.Commands;
using MIROZO.Rhino;
using MIROZO.UI;

/// <summary>
/// Starts the host stand-in once with the plug-in loaded, and runs code with the command line fed
/// and the printed output captured.
/// </summary>
static class TestHost
{
  public static MRhinoApp App
  {
    get
    {
      if (CFlamingoNXtNetApp.PlugIn == null)
        Host.Program.LoadPlugIn(typeof(FlamingoNXtNetPlugIn).Assembly.Location);
      return RhUtil.RhinoApp();
    }
  }

  /// <summary>A fresh empty document, the command line holding input.</summary>
  public static MRhinoCommandContext NewContext(string input = "")
  {
    App.NewDocument();
    App.CommandLine.Clear();
    App.CommandLine.Enqueue(input);
    return new MRhinoCommandContext(App.ActiveDoc());
  }

  /// <summary>Runs action and returns what it printed.</summary>
  public static string Output(Action action)
  {
    TextWriter old = Console.Out;
    StringWriter sw = new StringWriter();
    Console.SetOut(sw);
    try { action(); }
    finally { Console.SetOut(old); }
    return sw.ToString();
  }

  /// <summary>
  /// When the next modal form of type T opens, runs drive on it (which closes it; a failure aborts
  /// it). Any modal form still open after 10 s is aborted, so a test fails instead of hanging.
  /// </summary>
  public static void Drive<T>(Action<T> drive) where T : Form
  {
    Timer timer = new Timer { Interval = 50 };
    DateTime deadline = DateTime.Now.AddSeconds(10);
    timer.Tick += (s, e) =>
    {
      T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
      if (null == form && DateTime.Now < deadline) return;
      timer.Stop();
      if (null == form)
        foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList()) f.DialogResult = DialogResult.Abort;
      else
        try { drive(form); }
        catch (Exception ex) { Console.Error.WriteLine(ex); form.DialogResult = DialogResult.Abort; }
    };
    timer.Start();
  }

  /// <summary>Shows the control panel (by its command) at its page of type T, shown afresh so it loads the active document.</summary>
  public static T ControlPanelPage<T>(MRhinoCommandContext context) where T : Control
  {
    MRhinoDockBarManager.ShowDockBar(FlamingoNXtDockBar.ID(), false, false);
    TabControl tabs = (TabControl)((MRhinoUiDockBar)CFlamingoNXtNetApp.DockBar).Content;
    tabs.SelectedTab = tabs.TabPages.Cast<TabPage>().Single(p => p.Controls[0] is T);
    App.CommandLine.Enqueue("_Show");
    new CCommandFlamingoNXtControlPanel().FlamingoRunCommand(context);
    return (T)tabs.SelectedTab.Controls[0];
  }

  public static T Find<T>(Form f, string name) where T : Control { return (T)f.Controls.Find(name, true).Single(); }
}
