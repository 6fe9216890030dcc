// Stand-in for the host CAD program: loads the plug-in assembly, creates its plug-in object,
// registers its commands and menu, then reads commands at a "Command:" prompt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using MIROZO.Rhino;

namespace Host
{
  public static class Program
  {
    /// <summary>Host.exe [plug-in.dll] : reads commands from standard input until Exit.</summary>
    [STAThread]
    public static int Main(string[] args)
    {
      string path = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FlamingoNXtNet.dll");
      MRhinoApp app = RhUtil.RhinoApp();
      LoadPlugIn(path);
      Print(app.Commands.Select(c => c.EnglishCommandName()).OrderBy(n => n), "Commands: ");
      foreach (MRhinoPlugInMenu menu in app.PlugInMenus)
        MenuCommand.ListMenu(menu, "");
      app.CommandLine.ReadLine = ReadLinePumpingWindows;
      app.CommandLine.PollEnterOrEscape = EnterOrEscapeTyped;
      while (true)
      {
        app.CommandLine.Clear();
        Console.Write("Command: ");
        string line = ReadLinePumpingWindows();
        if (line == null || line.Trim().Equals("Exit", StringComparison.OrdinalIgnoreCase))
          return 0;
        if (line.Trim().Length > 0)
          app.RunCommandLine(line, true);
      }
    }

    /// <summary>
    /// Loads the plug-in, creates its plug-in object and registers the host's and the plug-in's
    /// commands (every public, non-abstract command class).
    /// </summary>
    public static MRhinoPlugIn LoadPlugIn(string path)
    {
      MRhinoApp app = RhUtil.RhinoApp();
      Assembly asm = Assembly.LoadFrom(path);
      MRhinoPlugIn plugin = null;
      foreach (Type t in asm.GetExportedTypes().Where(t => !t.IsAbstract && typeof(MRhinoPlugIn).IsAssignableFrom(t)))
      {
        plugin = (MRhinoPlugIn)Activator.CreateInstance(t);
        if (plugin.OnLoadPlugIn() != 1)
          throw new InvalidOperationException(plugin.PlugInName() + " failed to load");
        if (plugin is MRhinoRenderPlugIn)
          app.CurrentRenderPlugIn = (MRhinoRenderPlugIn)plugin;
      }
      foreach (Assembly a in new[] { typeof(Program).Assembly, asm })
        foreach (Type t in a.GetExportedTypes().Where(t => !t.IsAbstract && typeof(MRhinoCommand).IsAssignableFrom(t)))
          if (app.FindCommand(((MRhinoCommand)Activator.CreateInstance(t)).EnglishCommandName()) == null)
            app.RegisterCommand((MRhinoCommand)Activator.CreateInstance(t));
      return plugin;
    }

    private static void Print(IEnumerable<string> names, string title)
    {
      Console.WriteLine(title + string.Join(" ", names));
    }

    private static Task<string> s_pending;

    /// <summary>Reads a line from the console while the plug-in's windows keep repainting.</summary>
    private static string ReadLinePumpingWindows()
    {
      Task<string> read = s_pending ?? Task.Run(() => Console.ReadLine());
      s_pending = null;
      while (!read.Wait(15))
        Application.DoEvents();
      return read.Result;
    }

    /// <summary>
    /// True when the line typed meanwhile is empty or Escape (it is taken), or the input has ended;
    /// another line waits for the next read.
    /// </summary>
    private static bool EnterOrEscapeTyped()
    {
      if (null == s_pending)
        s_pending = Task.Run(() => Console.ReadLine());
      if (!s_pending.IsCompleted)
        return false;
      if (null == s_pending.Result)
        return true;
      string t = s_pending.Result.Trim();
      if (t.Length > 0 && !t.Equals("Escape", StringComparison.OrdinalIgnoreCase))
        return false;
      s_pending = null;
      return true;
    }
  }
}
