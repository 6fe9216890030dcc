// Stand-in for the host CAD program's SDK: the application object (namespace MIROZO.Rhino):
// commands and their running stack, the command line input queue, plug-ins, plug-in menus,
// options and object properties pages, settings and the RhUtil entry point. Also the SDK namespaces the plug-in
// imports without using a type from them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using MIROZO.OpenNURBS;

namespace MIROZO.Rhino
{
  public abstract class IRhinoCommand
  {
    public enum result { success = 0, cancel = 1, nothing = 2, failure = 3 }

    public abstract string EnglishCommandName();
  }

  public abstract class MRhinoCommand : IRhinoCommand
  {
    protected MRhinoCommand() { }
    protected MRhinoCommand(bool bTransparent) { }
    protected MRhinoCommand(bool bTransparent, bool bDoNotRepeat) { }

    public bool UseExceptionHandling { get; set; } = true;

    public abstract Guid CommandUUID();
    public abstract result RunCommand(IRhinoCommandContext context);
    public virtual string LocalCommandName() { return EnglishCommandName(); }
    public virtual bool ContextHelpURL(ref string url) { return false; }
    public virtual void DoHelp() { }
  }

  /// <summary>Base of test and developer commands.</summary>
  public abstract class MRhinoTestCommand : MRhinoCommand
  {
    protected MRhinoTestCommand() { }
    protected MRhinoTestCommand(bool bTransparent) { }
    protected MRhinoTestCommand(bool bTransparent, bool bDoNotRepeat) { }
  }

  public interface IRhinoCommandContext
  {
    MRhinoDoc m_doc { get; }
    bool IsInteractive();
  }

  public class MRhinoCommandContext : IRhinoCommandContext, IDisposable
  {
    private readonly bool m_interactive;

    public MRhinoCommandContext(MRhinoDoc doc) : this(doc, false) { }
    public MRhinoCommandContext(MRhinoDoc doc, bool interactive) { m_doc = doc; m_interactive = interactive; }

    public MRhinoDoc m_doc { get; }
    public bool IsInteractive() { return m_interactive; }
    public void Dispose() { }
  }

  public abstract class MRhinoPlugIn
  {
    public virtual int OnLoadPlugIn() { return 1; }
    public virtual string PlugInName() { return GetType().Name; }
  }

  public class MRhinoRenderPlugIn : MRhinoPlugIn
  {
    public virtual IRhinoCommand.result Render(IRhinoCommandContext context, bool bPreview)
    {
      return IRhinoCommand.result.failure;
    }

    public virtual IRhinoCommand.result RenderWindow(IRhinoCommandContext context, bool bPreview, MRhinoView view, Rectangle rect, bool bInWindow)
    {
      return IRhinoCommand.result.failure;
    }
  }

  public interface IRhinoPlugInMenu
  {
    IRhinoPlugInMenu AppendSubMenu(string text);
    void AppendSeparator();
    void AppendString(string text, EventHandler onClick);
    void AppendString(string text, EventHandler onClick, EventHandler onPopup);
  }

  public class MRhinoMenuItem
  {
    internal EventHandler m_click, m_popup;

    public string Text { get; set; }
    public bool Checked { get; set; }
    public bool IsSeparator { get; internal set; }
    public MRhinoPlugInMenu SubMenu { get; internal set; }

    public void Popup() { m_popup?.Invoke(this, EventArgs.Empty); }
    public void Click() { m_click?.Invoke(this, EventArgs.Empty); }
  }

  public class MRhinoPlugInMenu : IRhinoPlugInMenu
  {
    public MRhinoPlugInMenu(string title) { Title = title; }

    public string Title { get; }
    public List<MRhinoMenuItem> Items { get; } = new List<MRhinoMenuItem>();

    public void AppendString(string text, EventHandler onClick) { AppendString(text, onClick, null); }

    public void AppendString(string text, EventHandler onClick, EventHandler onPopup)
    {
      Items.Add(new MRhinoMenuItem { Text = text, m_click = onClick, m_popup = onPopup });
    }

    public void AppendSeparator() { Items.Add(new MRhinoMenuItem { Text = "", IsSeparator = true }); }

    public IRhinoPlugInMenu AppendSubMenu(string text)
    {
      MRhinoPlugInMenu sub = new MRhinoPlugInMenu(text);
      Items.Add(new MRhinoMenuItem { Text = text, SubMenu = sub });
      return sub;
    }
  }

  public class MRhinoAppFileSettings : IDisposable
  {
    public bool m_autosave = true;

    public MRhinoAppFileSettings() { }
    public MRhinoAppFileSettings(MRhinoAppFileSettings s) { m_autosave = s.m_autosave; }
    public void Dispose() { }
  }

  public class MRhinoAppSettings
  {
    private MRhinoAppFileSettings m_file = new MRhinoAppFileSettings();

    public MRhinoAppFileSettings FileSettings() { return new MRhinoAppFileSettings(m_file); }
    public void SetFileSettings(MRhinoAppFileSettings s) { m_file = new MRhinoAppFileSettings(s); }
    /// <summary>Colour of dynamic drawing, as 0x00BBGGRR.</summary>
    public int TrackingColor() { return 0x000000FF; }
  }

  /// <summary>
  /// The command line input: a queue of tokens. The host program and the tests feed it the same
  /// way; when the queue runs dry NextToken asks ReadLine for another line.
  /// </summary>
  public class MRhinoCommandLine
  {
    private readonly LinkedList<string> m_tokens = new LinkedList<string>();

    /// <summary>Gives the next input line; null (or returning null) means no more input.</summary>
    public Func<string> ReadLine { get; set; }
    public int Count { get { return m_tokens.Count; } }

    /// <summary>Splits on white space; double quotes group words into one token.</summary>
    public static List<string> Tokenize(string text)
    {
      List<string> tokens = new List<string>();
      StringBuilder sb = new StringBuilder();
      bool quoted = false, any = false;
      foreach (char c in text ?? "")
      {
        if ('"' == c) { quoted = !quoted; any = true; }
        else if (!quoted && char.IsWhiteSpace(c))
        {
          if (any) tokens.Add(sb.ToString());
          sb.Clear(); any = false;
        }
        else { sb.Append(c); any = true; }
      }
      if (any) tokens.Add(sb.ToString());
      return tokens;
    }

    public void Enqueue(string text)
    {
      foreach (string t in Tokenize(text)) m_tokens.AddLast(t);
    }

    internal void PushFront(IList<string> tokens)
    {
      for (int i = tokens.Count - 1; i >= 0; i--) m_tokens.AddFirst(tokens[i]);
    }

    public string NextToken() { return NextToken(null); }

    /// <summary>Next token; "" is Enter (an empty line), null is no more input. prompt is printed before a line is read.</summary>
    internal string NextToken(Func<string> prompt)
    {
      if (0 == m_tokens.Count)
      {
        if (null == ReadLine) return null;
        if (null != prompt) RhUtil.RhinoApp().Print(prompt());
        string line = ReadLine();
        if (null == line) return null;
        List<string> tokens = Tokenize(line);
        if (0 == tokens.Count) return "";
        PushFront(tokens);
      }
      string t = m_tokens.First.Value;
      m_tokens.RemoveFirst();
      return t;
    }

    public void Clear() { m_tokens.Clear(); }

    /// <summary>Asks the host, without waiting, whether Enter or Escape was typed meanwhile (and takes that line).</summary>
    public Func<bool> PollEnterOrEscape { get; set; }

    /// <summary>True when the next queued token is Enter or Escape (it is taken) or the host reports one typed; never waits.</summary>
    public bool EnterOrEscapeTyped()
    {
      if (0 == m_tokens.Count) return null != PollEnterOrEscape && PollEnterOrEscape();
      string t = m_tokens.First.Value;
      if (t.Length > 0 && !string.Equals(t, "Escape", StringComparison.OrdinalIgnoreCase)) return false;
      m_tokens.RemoveFirst();
      return true;
    }
  }

  public class MRhinoApp
  {
    private readonly List<MRhinoCommand> m_commands = new List<MRhinoCommand>();
    private readonly List<MRhinoCommand> m_running = new List<MRhinoCommand>();
    private readonly List<MRhinoPlugInMenu> m_menus = new List<MRhinoPlugInMenu>();
    private readonly Dictionary<string, Func<Control>> m_pages = new Dictionary<string, Func<Control>>(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, Func<List<IRhinoObject>, Control>> m_object_pages = new Dictionary<string, Func<List<IRhinoObject>, Control>>();
    private readonly MRhinoAppSettings m_settings = new MRhinoAppSettings();
    private MRhinoDoc m_doc;
    private MRhinoView m_view;
    internal bool m_canceled;

    public MRhinoCommandLine CommandLine { get; } = new MRhinoCommandLine();
    public MRhinoRenderPlugIn CurrentRenderPlugIn { get; set; }
    public string CommandPrompt { get; private set; }
    public IReadOnlyList<MRhinoCommand> Commands { get { return m_commands; } }
    public IReadOnlyList<MRhinoPlugInMenu> PlugInMenus { get { return m_menus; } }

    /// <summary>Writes to the console (Console.Out is looked up at each call).</summary>
    public void Print(string s) { Console.Out.Write(s); }
    public void SetCommandPrompt(string prompt) { CommandPrompt = prompt; }
    public void Wait(uint ms = 0) { Application.DoEvents(); }
    /// <summary>No main window: dialogs get a null owner.</summary>
    public IWin32Window MainWnd() { return null; }
    public MRhinoAppSettings AppSettings() { return m_settings; }
    /// <summary>True once a get in the running command read Escape (or ran out of input).</summary>
    public bool CommandCanceled() { return m_canceled; }
    public int InCommand(bool bIgnoreScriptRunnerCommands) { return m_running.Count; }

    /// <summary>i-th running command, 0 = the outermost (first started); null when out of range.</summary>
    public IRhinoCommand RunningCommand(int i) { return i >= 0 && i < m_running.Count ? m_running[i] : null; }

    public MRhinoDoc ActiveDoc() { return m_doc ?? NewDocument(); }

    /// <summary>Replaces the active document with a fresh empty one.</summary>
    public MRhinoDoc NewDocument()
    {
      m_doc = new MRhinoDoc();
      m_view = null;
      return m_doc;
    }

    /// <summary>The active document's perspective view, 640 x 480.</summary>
    public MRhinoView ActiveView() { return m_view ?? (m_view = new MRhinoView(ActiveDoc(), new Size(640, 480))); }

    public void RegisterCommand(MRhinoCommand c) { m_commands.Add(c); }

    private static string StripPrefix(string name) { return (name ?? "").TrimStart('_', '-', '!'); }

    public MRhinoCommand FindCommand(string name)
    {
      name = StripPrefix(name);
      return m_commands.Find(c => string.Equals(c.EnglishCommandName(), name, StringComparison.OrdinalIgnoreCase));
    }

    public void AddPlugInMenu(MRhinoPlugInMenu m) { m_menus.Add(m); }
    public void RegisterOptionsPage(string name, Func<Control> create) { m_pages[StripPrefix(name)] = create; }

    /// <summary>A page of the object properties: create makes it for the selected objects.</summary>
    public void RegisterObjectPropertiesPage(string name, Func<List<IRhinoObject>, Control> create) { m_object_pages[name] = create; }
    public IReadOnlyDictionary<string, Func<List<IRhinoObject>, Control>> ObjectPropertiesPages { get { return m_object_pages; } }

    public Func<Control> FindOptionsPage(string name)
    {
      Func<Control> f;
      return m_pages.TryGetValue(StripPrefix(name), out f) ? f : null;
    }

    /// <summary>
    /// Runs "[!] [_NoEcho] [_|-]Command words...": the words after the command name are put in
    /// front of the input queue to answer its prompts. A "-" before the name runs it non-interactively.
    /// </summary>
    public IRhinoCommand.result RunCommandLine(string line, bool interactive)
    {
      bool found;
      return RunCommandLine(line, interactive, out found);
    }

    private IRhinoCommand.result RunCommandLine(string line, bool interactive, out bool found)
    {
      found = false;
      List<string> tokens = MRhinoCommandLine.Tokenize(line);
      while (tokens.Count > 0 && ("!" == tokens[0] || string.Equals(tokens[0], "_NoEcho", StringComparison.OrdinalIgnoreCase)))
        tokens.RemoveAt(0);
      if (0 == tokens.Count) return IRhinoCommand.result.nothing;
      string name = tokens[0].TrimStart('!');
      if (name.TrimStart('_').StartsWith("-")) interactive = false;
      MRhinoCommand cmd = FindCommand(name);
      if (null == cmd)
      {
        Print("Unknown command: " + StripPrefix(name) + "\n");
        return IRhinoCommand.result.failure;
      }
      found = true;
      tokens.RemoveAt(0);
      CommandLine.PushFront(tokens);
      m_canceled = false;
      m_running.Add(cmd);
      try
      {
        using (MRhinoCommandContext context = new MRhinoCommandContext(ActiveDoc(), interactive))
          return cmd.RunCommand(context);
      }
      finally
      {
        m_running.RemoveAt(m_running.Count - 1);
      }
    }

    /// <summary>Runs a menu item's script; true when the command was found.</summary>
    public bool RunMenuScript(string script)
    {
      bool found;
      RunCommandLine(script, true, out found);
      return found;
    }
  }

  public static class RhUtil
  {
    private static readonly MRhinoApp m_app = new MRhinoApp();

    public static MRhinoApp RhinoApp() { return m_app; }

    /// <summary>Reads a number from the command line; Enter, when accepted, keeps value and succeeds.</summary>
    public static IRhinoCommand.result RhinoGetInteger(string prompt, bool acceptNothing, ref int value, double lowerLimit)
    {
      MRhinoGetOption go = new MRhinoGetOption();
      go.SetCommandPrompt(prompt);
      go.SetDefaultNumber(value);
      go.AcceptNothing(acceptNothing);
      go.AcceptNumber(true);
      IRhinoGet.result r = go.GetOption();
      if (IRhinoGet.result.nothing == r) return IRhinoCommand.result.success;
      if (IRhinoGet.result.number != r) return go.CommandResult() == IRhinoCommand.result.success ? IRhinoCommand.result.failure : go.CommandResult();
      value = (int)Math.Max(Math.Round(go.Number()), lowerLimit);
      return IRhinoCommand.result.success;
    }

    /// <summary>Blank alpha and wireframe images of the size.</summary>
    public static bool RhinoRenderGetWireframeCompositeDIBs(MRhinoDoc doc, IOn3dmView view, Size size,
      out MIROZO.UI.MRhinoUiDib alpha, out MIROZO.UI.MRhinoUiDib wires, bool bGetRenderSettingsFromDoc)
    {
      alpha = new MIROZO.UI.MRhinoUiDib(size.Width, size.Height, 32);
      wires = new MIROZO.UI.MRhinoUiDib(size.Width, size.Height, 32);
      return true;
    }

    /// <summary>Window message that ends a render window's message loop.</summary>
    public static uint RhinoSdkRenderRenderFrameCancelMsg() { return 0x8000 + 0x0F1; }
  }
}

namespace MIROZO.Render
{
  /// <summary>Placeholder: the namespace is imported but no type of it is used.</summary>
  public static class RenderNamespace { }
}

namespace MIROZO.Render.Flamingo
{
  /// <summary>Placeholder: the namespace is imported but no type of it is used.</summary>
  public static class RenderPlugInNamespace { }
}

namespace MIROZO.GraphicsInterface
{
  /// <summary>Placeholder: the namespace is imported but no type of it is used.</summary>
  public static class GraphicsInterfaceNamespace { }
}

namespace FlamingoNXtSDK
{
  /// <summary>Placeholder: the namespace is imported but no type of it is used.</summary>
  public static class SdkNamespace { }
}
