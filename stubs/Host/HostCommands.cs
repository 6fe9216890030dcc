// Stand-in for the host CAD program: the host's own commands that the plug-in's menu scripts
// call, the render commands that call the current render plug-in, and a few commands that put
// test geometry into the document.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MIROZO.OpenNURBS;
using MIROZO.Rhino;

namespace Host
{
  public abstract class HostCommand : MRhinoCommand
  {
    private readonly string m_name;
    protected HostCommand(string name) { m_name = name; }
    public override string EnglishCommandName() { return m_name; }
    /// <summary>
    /// Here the id is the MD5 hash of the English name, so it stays the same from run to run and
    /// changes if the name changes; the host's own commands each carry a fixed id that does not
    /// depend on their name.
    /// </summary>
    public override Guid CommandUUID() { return new Guid(System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(m_name))); }

    protected static string ReadWord(string prompt, bool acceptNothing = false)
    {
      MRhinoGetString gs = new MRhinoGetString();
      gs.SetCommandPrompt(prompt);
      gs.AcceptNothing(acceptNothing);
      return gs.GetString() == IRhinoGet.result.@string ? gs.String() : null;
    }

    protected static On3dPoint ReadPoint(string prompt)
    {
      MRhinoGetPoint gp = new MRhinoGetPoint();
      gp.SetCommandPrompt(prompt);
      return gp.GetPoint() == IRhinoGet.result.point ? gp.Point() : null;
    }

    /// <summary>
    /// Shows a control in a window that does not block the prompt when a user is there, else only
    /// names it (and disposes it).
    /// </summary>
    protected static void ShowPage(string title, Control page, IRhinoCommandContext context)
    {
      RhUtil.RhinoApp().Print("Opened " + title + "\n");
      if (!context.IsInteractive())
      {
        page.Dispose();
        return;
      }
      Form f = new Form { Text = title, ClientSize = page.Size };
      page.Dock = DockStyle.Fill;
      f.Controls.Add(page);
      f.Show(RhUtil.RhinoApp().MainWnd());
    }
  }

  public class NoEchoCommand : HostCommand
  {
    public NoEchoCommand() : base("NoEcho") { }
    /// <summary>
    /// This does nothing here. In the host, NoEcho stops the commands a script runs next from being
    /// echoed on the command line.
    /// </summary>
    public override IRhinoCommand.result RunCommand(IRhinoCommandContext context) { return IRhinoCommand.result.success; }
  }

  /// <summary>The document's render settings that the plug-in reads.</summary>
  public class DocumentPropertiesPageCommand : HostCommand
  {
    public DocumentPropertiesPageCommand() : base("DocumentPropertiesPage") { }
    public override IRhinoCommand.result RunCommand(IRhinoCommandContext context)
    {
      // Whatever page is named, only the render settings are shown here, and the name sets the
      // window title alone; the host opens the named page of its document properties.
      string page = ReadWord("Page") ?? "Render";
      ShowPage("Document Properties: " + page.TrimStart('_'), new PropertyGrid { SelectedObject = context.m_doc.Properties().RenderSettings(), Size = new Size(360, 300) }, context);
      return IRhinoCommand.result.success;
    }
  }

  /// <summary>Opens an options page that a plug-in registered by name.</summary>
  public class OptionsPageCommand : HostCommand
  {
    public OptionsPageCommand() : base("OptionsPage") { }
    public override IRhinoCommand.result RunCommand(IRhinoCommandContext context)
    {
      string name = ReadWord("Page name");
      Func<Control> create = name == null ? null : RhUtil.RhinoApp().FindOptionsPage(name);
      if (create == null)
      {
        RhUtil.RhinoApp().Print("No options page " + name + "\n");
        return IRhinoCommand.result.failure;
      }
      ShowPage("Options: " + name.TrimStart('_'), create(), context);
      return IRhinoCommand.result.success;
    }
  }

  /// <summary>The object properties pages plug-ins registered, for the selected objects, in a window that leaves the prompt free.</summary>
  public class ObjectPropertiesCommand : HostCommand
  {
    public ObjectPropertiesCommand() : base("ObjectProperties") { }
    public override IRhinoCommand.result RunCommand(IRhinoCommandContext context)
    {
      List<IRhinoObject> objects = context.m_doc.Objects.Where(o => o.IsSelected()).ToList<IRhinoObject>();
      if (0 == objects.Count)
      {
        RhUtil.RhinoApp().Print("No objects selected\n");
        return IRhinoCommand.result.nothing;
      }
      TabControl tabs = new TabControl { Size = new Size(360, 300) };
      foreach (KeyValuePair<string, Func<List<IRhinoObject>, Control>> page in RhUtil.RhinoApp().ObjectPropertiesPages)
      {
        Control c = page.Value(objects);
        c.Dock = DockStyle.Fill;
        tabs.TabPages.Add(new TabPage(page.Key) { Controls = { c } });
      }
      ShowPage("Object Properties: " + string.Join(", ", RhUtil.RhinoApp().ObjectPropertiesPages.Keys), tabs, context);
      return IRhinoCommand.result.success;
    }
  }

  /// <summary>The host's render commands: each calls the current render plug-in.</summary>
  public class RenderCommand : HostCommand
  {
    private readonly bool m_preview, m_window;
    public RenderCommand() : this("Render", false, false) { }
    protected RenderCommand(string name, bool preview, bool window) : base(name) { m_preview = preview; m_window = window; }
    public override IRhinoCommand.result RunCommand(IRhinoCommandContext context)
    {
      MRhinoRenderPlugIn plugin = RhUtil.RhinoApp().CurrentRenderPlugIn;
      if (plugin == null)
      {
        RhUtil.RhinoApp().Print("No render plug-in is current.\n");
        return IRhinoCommand.result.failure;
      }
      if (!m_window)
        return plugin.Render(context, m_preview);
      MRhinoView view = RhUtil.RhinoApp().ActiveView();
      // false: into the view itself (its frame buffer), not into a window of its own.
      return plugin.RenderWindow(context, m_preview, view, new Rectangle(Point.Empty, view.ClientSize), false);
    }
  }

  public class RenderWindowCommand : RenderCommand { public RenderWindowCommand() : base("RenderWindow", false, true) { } }
  public class RenderPreviewCommand : RenderCommand { public RenderPreviewCommand() : base("RenderPreview", true, false) { } }
  public class RenderPreviewWindowCommand : RenderCommand { public RenderPreviewWindowCommand() : base("RenderPreviewWindow", true, true) { } }

  /// <summary>Box: a mesh box from a corner point and a size point ("x,y,z").</summary>
  public class BoxCommand : HostCommand
  {
    public BoxCommand() : base("Box") { }
    public override IRhinoCommand.result RunCommand(IRhinoCommandContext context)
    {
      // The host's Box asks for base corners and a height and adds a solid box. This one takes a
      // corner and a second point read as x, y, z extents, and adds a mesh.
      On3dPoint a = ReadPoint("Corner");
      On3dPoint s = a == null ? null : ReadPoint("Size");
      if (s == null)
        return IRhinoCommand.result.cancel;
      MRhinoObject obj = context.m_doc.AddMeshObject(OnMesh.Box(a, new On3dVector(s.x, s.y, s.z)));
      RhUtil.RhinoApp().Print("Added mesh box " + obj.Attributes().m_uuid + "\n");
      return IRhinoCommand.result.success;
    }
  }

  /// <summary>Color r,g,b: gives the selected objects (none selected: the last one added) a material of that colour.</summary>
  public class ColorCommand : HostCommand
  {
    public ColorCommand() : base("Color") { }
    public override IRhinoCommand.result RunCommand(IRhinoCommandContext context)
    {
      On3dPoint c = ReadPoint("Colour (red,green,blue from 0 to 255)");
      MRhinoDoc doc = context.m_doc;
      List<MRhinoObject> objects = doc.Objects.Where(o => o.IsSelected()).ToList();
      if (0 == objects.Count && doc.Objects.Count > 0)
        objects.Add(doc.Objects[doc.Objects.Count - 1]);
      if (c == null || 0 == objects.Count)
        return IRhinoCommand.result.cancel;
      OnMaterial m = new OnMaterial { m_material_name = string.Format("Colour {0},{1},{2}", c.x, c.y, c.z) };
      m.SetDiffuse(Color.FromArgb((int)c.x & 255, (int)c.y & 255, (int)c.z & 255));
      int index = doc.m_material_table.AddMaterial(m);
      foreach (MRhinoObject o in objects)
      {
        MRhinoObjectAttributes a = new MRhinoObjectAttributes(o.Attributes());
        a.m_material_index = index;
        a.SetMaterialSource(IOn.object_material_source.material_from_object);
        doc.ModifyObjectAttributes(new MRhinoObjRef(o), a);
      }
      RhUtil.RhinoApp().Print(string.Format("Material {0} on {1} objects\n", m.m_material_name, objects.Count));
      return IRhinoCommand.result.success;
    }
  }

  public class PointCommand : HostCommand
  {
    public PointCommand() : base("Point") { }
    public override IRhinoCommand.result RunCommand(IRhinoCommandContext context)
    {
      On3dPoint p = ReadPoint("Location of point");
      if (p == null)
        return IRhinoCommand.result.cancel;
      RhUtil.RhinoApp().Print("Added point " + context.m_doc.AddPointObject(p).Attributes().m_uuid + "\n");
      return IRhinoCommand.result.success;
    }
  }

  /// <summary>Light: a point light at the given location.</summary>
  public class LightCommand : HostCommand
  {
    public LightCommand() : base("Light") { }
    public override IRhinoCommand.result RunCommand(IRhinoCommandContext context)
    {
      On3dPoint p = ReadPoint("Light location");
      if (p == null)
        return IRhinoCommand.result.cancel;
      OnLight light = new OnLight();
      light.m_location = p;
      RhUtil.RhinoApp().Print("Added light " + context.m_doc.AddLight(light) + "\n");
      return IRhinoCommand.result.success;
    }
  }

  /// <summary>Select: "All", "None" or object ids.</summary>
  public class SelectCommand : HostCommand
  {
    public SelectCommand() : base("Select") { }
    public override IRhinoCommand.result RunCommand(IRhinoCommandContext context)
    {
      for (string w = ReadWord("Objects to select (All, None, ids)", true); !string.IsNullOrEmpty(w); w = ReadWord("More objects", true))
      {
        Guid id;
        if (w.Equals("None", StringComparison.OrdinalIgnoreCase))
          context.m_doc.UnselectAll();
        foreach (MRhinoObject o in context.m_doc.Objects)
          if (w.Equals("All", StringComparison.OrdinalIgnoreCase) || (Guid.TryParse(w, out id) && o.Attributes().m_uuid == id))
            o.Select(true, true, true, true, true, true);
      }
      return IRhinoCommand.result.success;
    }
  }

  public class ListCommand : HostCommand
  {
    public ListCommand() : base("List") { }
    public override IRhinoCommand.result RunCommand(IRhinoCommandContext context)
    {
      foreach (MRhinoObject o in context.m_doc.Objects)
        RhUtil.RhinoApp().Print(string.Format("{0} {1}{2}\n", o.Attributes().m_uuid, o.Geometry()?.GetType().Name ?? o.ObjectType().ToString(), o.IsSelected() ? " (selected)" : ""));
      RhUtil.RhinoApp().Print(string.Format("{0} objects, {1} lights\n", context.m_doc.Objects.Count, context.m_doc.m_light_table.LightCount()));
      return IRhinoCommand.result.success;
    }
  }

  /// <summary>Menu: lists the plug-in menus' items with numbers, then runs the one named.</summary>
  public class MenuCommand : HostCommand
  {
    public MenuCommand() : base("Menu") { }

    public override IRhinoCommand.result RunCommand(IRhinoCommandContext context)
    {
      List<MRhinoMenuItem> items = new List<MRhinoMenuItem>();
      foreach (MRhinoPlugInMenu menu in RhUtil.RhinoApp().PlugInMenus)
        ListMenu(menu, "", items);
      string w = ReadWord("Number of the menu item to run");
      int i;
      if (w == null || !int.TryParse(w, out i) || i < 1 || i > items.Count)
        return IRhinoCommand.result.cancel;
      items[i - 1].Click();
      return IRhinoCommand.result.success;
    }

    /// <summary>Prints a menu tree; items whose check mark is on show [x].</summary>
    public static void ListMenu(MRhinoPlugInMenu menu, string indent, List<MRhinoMenuItem> numbered = null)
    {
      Console.WriteLine(indent + menu.Title);
      foreach (MRhinoMenuItem item in menu.Items)
      {
        if (item.IsSeparator)
          continue;
        if (item.SubMenu != null)
        {
          ListMenu(item.SubMenu, indent + "  ", numbered);
          continue;
        }
        item.Popup();
        string number = "";
        if (numbered != null)
        {
          numbered.Add(item);
          number = numbered.Count + ". ";
        }
        Console.WriteLine(indent + "  " + number + item.Text.Replace("&", "") + (item.Checked ? " [x]" : ""));
      }
    }
  }
}
