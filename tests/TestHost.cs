using System;
using System.IO;
using FlamingoNXtNet;
using MIROZO.Rhino;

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
}
