// Stand-in for the host CAD program's SDK: command line gets (namespace MIROZO.Rhino): options,
// strings, numbers, points and objects read from the application's command line queue.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MIROZO.OpenNURBS;

namespace MIROZO.Rhino
{
  public interface IRhinoGet
  {
    enum result { no_result = 0, cancel = 1, nothing = 2, @return = 2, option = 3, number = 4, point = 8, Object = 12, object_select = 12, @string = 13 }
  }

  public interface IRhinoCommandOption
  {
    int m_option_index { get; }
    /// <summary>1 when the toggle option is on, 0 when off.</summary>
    int m_toggle_option_value { get; }
  }

  public class MRhinoCommandOptionName
  {
    public MRhinoCommandOptionName(string english, string local) { English = english; Local = local ?? english; }

    public string English { get; }
    public string Local { get; }
  }

  public class MRhinoCommandOptionValue
  {
    public MRhinoCommandOptionValue(string english, string local) { English = english; Local = local ?? english; }

    public string English { get; }
    public string Local { get; }
  }

  /// <summary>
  /// Base of the gets. A get reads tokens: null (no input) or "Escape" cancels, "" is Enter,
  /// an option name (optionally Name=Value) picks that option, a number is taken when numbers are
  /// accepted, anything else goes to the derived get or is reported as unknown.
  /// </summary>
  public class MRhinoGet : IRhinoGet, IDisposable
  {
    public class IntegerOption
    {
      public IntegerOption(int v) { Value = v; }
      public int Value { get; set; }
    }

    public class BooleanOption
    {
      public BooleanOption(bool v) { Value = v; }
      public bool Value { get; set; }
    }

    private class CommandOption : IRhinoCommandOption
    {
      public int m_option_index { get; set; }
      public int m_toggle_option_value { get; set; }
      public MRhinoCommandOptionName Name;
      public IntegerOption Integer;
      public string IntegerPrompt;
      public double Lower = double.MinValue, Upper = double.MaxValue;
      public MRhinoCommandOptionValue Off, On;
      public BooleanOption Boolean;

      public bool Matches(string s)
      {
        return string.Equals(s, Name.English.TrimStart('_'), StringComparison.OrdinalIgnoreCase)
            || string.Equals(s, Name.Local.TrimStart('_'), StringComparison.OrdinalIgnoreCase);
      }

      public override string ToString()
      {
        if (null != Integer) return Name.Local + "=" + Integer.Value;
        if (null != On) return Name.Local + "=" + (m_toggle_option_value > 0 ? On.Local : Off.Local);
        return Name.Local;
      }
    }

    private readonly List<CommandOption> m_options = new List<CommandOption>();
    private string m_prompt = "";
    private string m_default_string;
    private CommandOption m_option;
    protected bool m_accept_nothing, m_accept_number;
    protected double m_number;
    protected string m_string;
    protected IRhinoGet.result m_result = IRhinoGet.result.no_result;
    protected IRhinoCommand.result m_command_result = IRhinoCommand.result.success;

    public void SetCommandPrompt(string prompt) { m_prompt = prompt ?? ""; }
    public void SetDefaultString(string s) { m_default_string = s; m_string = s; }
    public void SetDefaultNumber(double d) { m_number = d; }
    public void AcceptNothing(bool b = true) { m_accept_nothing = b; }
    public void AcceptNumber(bool b = true) { m_accept_number = b; }

    public IRhinoGet.result GetResult() { return m_result; }
    public IRhinoCommand.result CommandResult() { return m_command_result; }
    public IRhinoCommandOption Option() { return m_option; }
    public double Number() { return m_number; }
    public string String() { return m_string; }

    private int AddOption(CommandOption o)
    {
      m_options.Add(o);
      o.m_option_index = m_options.Count;
      return o.m_option_index;
    }

    /// <summary>Returns the option's index; indexes start at 1 in the order added.</summary>
    public int AddCommandOption(MRhinoCommandOptionName name) { return AddOption(new CommandOption { Name = name }); }
    public int AddCommandOption(string name) { return AddCommandOption(new MRhinoCommandOptionName(name, name)); }

    public int AddCommandOptionInteger(MRhinoCommandOptionName name, IntegerOption value, string prompt, double lowerLimit)
    {
      return AddCommandOptionInteger(name, value, prompt, lowerLimit, double.MaxValue);
    }

    public int AddCommandOptionInteger(MRhinoCommandOptionName name, IntegerOption value, string prompt, double lowerLimit, double upperLimit)
    {
      return AddOption(new CommandOption { Name = name, Integer = value, IntegerPrompt = prompt, Lower = lowerLimit, Upper = upperLimit });
    }

    public int AddCommandOptionToggle(MRhinoCommandOptionName name, MRhinoCommandOptionValue offValue, MRhinoCommandOptionValue onValue, bool bValue)
    {
      return AddCommandOptionToggle(name, offValue, onValue, bValue, null);
    }

    public int AddCommandOptionToggle(MRhinoCommandOptionName name, MRhinoCommandOptionValue offValue, MRhinoCommandOptionValue onValue, bool bValue, BooleanOption value)
    {
      return AddOption(new CommandOption { Name = name, Off = offValue, On = onValue, Boolean = value, m_toggle_option_value = bValue ? 1 : 0 });
    }

    /// <summary>"Prompt &lt;default&gt; ( Opt1 Opt2=5 Opt3=On ): "</summary>
    protected string PromptText()
    {
      string s = m_prompt;
      if (!string.IsNullOrEmpty(m_default_string)) s += " <" + m_default_string + ">";
      if (m_options.Count > 0) s += " ( " + string.Join(" ", m_options) + " )";
      return s + ": ";
    }

    internal static bool TryNumber(string t, out double d)
    {
      return double.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
    }

    private static bool IsEscape(string t) { return null == t || string.Equals(t, "Escape", StringComparison.OrdinalIgnoreCase); }

    protected IRhinoGet.result Finish(IRhinoGet.result r)
    {
      m_result = r;
      m_command_result = IRhinoGet.result.cancel == r ? IRhinoCommand.result.cancel : IRhinoCommand.result.success;
      if (IRhinoGet.result.cancel == r) RhUtil.RhinoApp().m_canceled = true;
      return r;
    }

    /// <summary>False (the get cancels) when the input ran out or was Escape.</summary>
    private bool SetOption(CommandOption o, string value)
    {
      if (null != o.Integer)
      {
        if (null == value)
        {
          value = RhUtil.RhinoApp().CommandLine.NextToken(() => o.IntegerPrompt + " <" + o.Integer.Value + ">: ");
          if (IsEscape(value)) return false;
        }
        double d;
        if (TryNumber(value, out d)) o.Integer.Value = (int)Math.Round(Math.Max(o.Lower, Math.Min(o.Upper, d)));
        m_number = o.Integer.Value;
      }
      else if (null != o.On)
      {
        bool on = o.m_toggle_option_value <= 0;
        if (null != value)
        {
          string v = value.TrimStart('_');
          Func<string, bool> eq = x => string.Equals(v, x, StringComparison.OrdinalIgnoreCase);
          on = eq(o.On.English) || eq(o.On.Local) || eq("On") || eq("Yes") || eq("True");
        }
        o.m_toggle_option_value = on ? 1 : 0;
        if (null != o.Boolean) o.Boolean.Value = on;
      }
      return true;
    }

    /// <summary>
    /// Reads until a token gives a result. other handles what is not Enter, an option or an
    /// accepted number (returns null for an unknown token); with enterToOther it also gets "".
    /// </summary>
    protected IRhinoGet.result Read(Func<string, IRhinoGet.result?> other, bool enterToOther = false)
    {
      m_option = null;
      MRhinoCommandLine input = RhUtil.RhinoApp().CommandLine;
      for (;;)
      {
        string t = input.NextToken(PromptText);
        if (IsEscape(t)) return Finish(IRhinoGet.result.cancel);
        if (0 == t.Length && !enterToOther)
        {
          if (m_accept_nothing) return Finish(IRhinoGet.result.nothing);
          continue;
        }
        if (t.Length > 0)
        {
          int eq = t.IndexOf('=');
          string name = (eq < 0 ? t : t.Substring(0, eq)).TrimStart('_');
          CommandOption o = m_options.Find(x => x.Matches(name));
          if (null != o)
          {
            if (!SetOption(o, eq < 0 ? null : t.Substring(eq + 1))) return Finish(IRhinoGet.result.cancel);
            m_option = o;
            return Finish(IRhinoGet.result.option);
          }
          double d;
          if (m_accept_number && TryNumber(t, out d))
          {
            m_number = d;
            return Finish(IRhinoGet.result.number);
          }
        }
        IRhinoGet.result? r = null == other ? null : other(t);
        if (null != r) return Finish(r.Value);
        RhUtil.RhinoApp().Print("Unknown option: " + t + "\n");
      }
    }

    public void Dispose() { }
  }

  public class MRhinoGetOption : MRhinoGet
  {
    /// <summary>
    /// With no handler passed, any token that is neither an option, Escape, Enter nor an accepted
    /// number is printed as an unknown option and the read goes on, so only options, Enter or a
    /// cancel can end this get.
    /// </summary>
    public IRhinoGet.result GetOption() { return Read(null); }
  }

  public class MRhinoGetString : MRhinoGet
  {
    public IRhinoGet.result GetString()
    {
      // Every token that reaches the handler is taken as the string, so a token such as "3"
      // becomes a string unless AcceptNumber is on, and Enter ends the get only when AcceptNothing
      // is set.
      return Read(t => { m_string = t; return IRhinoGet.result.@string; });
    }
  }

  public class MRhinoGetPoint : MRhinoGet
  {
    private On3dPoint m_base = new On3dPoint();
    private On3dPoint m_point = new On3dPoint();
    private OnPlane m_constraint;

    public On3dPoint Point() { return new On3dPoint(m_point); }
    public On3dPoint BasePoint() { return new On3dPoint(m_base); }
    public void SetBasePoint(IOn3dPoint p) { m_base = new On3dPoint(p); }
    public On3dPoint LineFromPoint { get; private set; }
    /// <summary>
    /// bShowDistance is ignored and nothing is drawn: the point is only kept in LineFromPoint,
    /// whereas the host draws a line from this point to the cursor while the point is picked.
    /// </summary>
    public void DrawLineFromPoint(IOn3dPoint p, bool bShowDistance) { LineFromPoint = new On3dPoint(p); }

    /// <summary>Picked points are projected onto the plane.</summary>
    public bool Constrain(IOnPlane plane) { m_constraint = null == plane ? null : new OnPlane(plane); return true; }

    /// <summary>
    /// GetPoint here never calls this, so an override draws nothing during the pick, whereas the
    /// host calls it as the cursor moves.
    /// </summary>
    public virtual void DynamicDraw(IntPtr hdc, MRhinoViewport vp, IOn3dPoint pt) { }

    /// <summary>Parses "x,y,z" or "x,y".</summary>
    public static bool TryParsePoint(string t, out On3dPoint p)
    {
      p = null;
      string[] parts = t.Split(',');
      double[] v = new double[3];
      if (parts.Length < 2 || parts.Length > 3) return false;
      for (int i = 0; i < parts.Length; i++)
        if (!TryNumber(parts[i], out v[i])) return false;
      p = new On3dPoint(v[0], v[1], v[2]);
      return true;
    }

    public IRhinoGet.result GetPoint()
    {
      return Read(t =>
      {
        On3dPoint p;
        if (!TryParsePoint(t, out p)) return null;
        m_point = null == m_constraint ? p : m_constraint.ClosestPointTo(p);
        return IRhinoGet.result.point;
      });
    }
  }

  /// <summary>
  /// Object get: takes the selected objects that pass the filter, else reads object ids (the pick
  /// goes on), "All" (picks every object that passes and ends) or Enter (ends the pick).
  /// </summary>
  public class MRhinoGetObject : MRhinoGet
  {
    private readonly List<IRhinoObject> m_objects = new List<IRhinoObject>();
    private bool m_reference_select;

    public void EnableReferenceObjectSelect(bool b = true) { m_reference_select = b; }
    public virtual bool CustomGeometryFilter(IRhinoObject obj, IOnGeometry geometry, OnCOMPONENT_INDEX component_index) { return true; }
    public int ObjectCount() { return m_objects.Count; }
    public MRhinoObjRef Object(int i) { return i >= 0 && i < m_objects.Count ? new MRhinoObjRef(m_objects[i]) : null; }

    private bool Accept(MRhinoObject o)
    {
      // The filter always gets a null component index here, whereas the host passes the index of
      // the picked component.
      return !o.IsDeleted() && o.IsVisible() && (m_reference_select || !o.IsReference())
          && !m_objects.Contains(o) && CustomGeometryFilter(o, o.Geometry(), null);
    }

    public IRhinoGet.result GetObjects(int min, int max)
    {
      m_objects.Clear();
      MRhinoDoc doc = RhUtil.RhinoApp().ActiveDoc();
      foreach (MRhinoObject o in doc.Objects)
        if (o.IsSelected() && (max <= 0 || m_objects.Count < max) && Accept(o)) m_objects.Add(o);
      if (m_objects.Count > 0 && m_objects.Count >= min) return Finish(IRhinoGet.result.object_select);
      for (;;)
      {
        IRhinoGet.result r = Read(t =>
        {
          Guid id;
          if (0 == t.Length)
          {
            if (m_objects.Count > 0 && m_objects.Count >= min) return IRhinoGet.result.object_select;
            return m_accept_nothing ? IRhinoGet.result.nothing : IRhinoGet.result.no_result;
          }
          if (string.Equals(t, "All", StringComparison.OrdinalIgnoreCase))
          {
            foreach (MRhinoObject o in doc.Objects)
              if ((max <= 0 || m_objects.Count < max) && Accept(o)) m_objects.Add(o);
            if (m_objects.Count > 0 && m_objects.Count >= min) return IRhinoGet.result.object_select;
          }
          else if (Guid.TryParse(t, out id))
          {
            MRhinoObject o = doc.LookupObject(id);
            if (null != o && Accept(o)) m_objects.Add(o);
            else RhUtil.RhinoApp().Print("Object not accepted: " + t + "\n");
          }
          else return null;
          return IRhinoGet.result.no_result;
        }, true);
        if (IRhinoGet.result.no_result != r) return r;
        if (max > 0 && m_objects.Count >= max) return Finish(IRhinoGet.result.object_select);
      }
    }
  }
}
