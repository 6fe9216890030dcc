using System;
using System.IO;
using System.Runtime.InteropServices;
using MIROZO.OpenNURBS;
using MIROZO.Rhino;
using Xunit;

namespace Tests
{
  /// <summary>The host SDK stand-in rules the plug-in's commands rest on.</summary>
  public class HostSdkTests
  {
    [Guid("6A0F3B5E-1D2C-4B7A-9E8F-0123456789AB")]
    class TagData : OnUserData { public int Value; }

    class EchoCommand : MRhinoCommand
    {
      public string Answer; public bool Interactive; public int Depth;
      public override Guid CommandUUID() { return new Guid("0B7D2E2C-3C55-4E8E-8E0A-4C3A9A1E2F10"); }
      public override string EnglishCommandName() { return "Echo"; }
      public override result RunCommand(IRhinoCommandContext context)
      {
        Interactive = context.IsInteractive();
        Depth = RhUtil.RhinoApp().InCommand(false);
        MRhinoGetString gs = new MRhinoGetString();
        gs.GetString();
        Answer = gs.String();
        return gs.CommandResult();
      }
    }

    class MeshOnlyGet : MRhinoGetObject
    {
      public override bool CustomGeometryFilter(IRhinoObject obj, IOnGeometry geometry, OnCOMPONENT_INDEX ci) { return geometry is IOnMesh; }
    }

    static MRhinoApp Fresh(string input)
    {
      MRhinoApp app = RhUtil.RhinoApp();
      app.NewDocument();
      app.CommandLine.Clear();
      app.CommandLine.ReadLine = null;
      app.CommandLine.Enqueue(input);
      return app;
    }

    static string Output(Action action)
    {
      TextWriter old = Console.Out;
      StringWriter sw = new StringWriter();
      Console.SetOut(sw);
      try { action(); } finally { Console.SetOut(old); }
      return sw.ToString();
    }

    static MRhinoGetOption OptionGet(out MRhinoGet.IntegerOption hours)
    {
      MRhinoGetOption go = new MRhinoGetOption();
      go.AcceptNothing(true);
      go.AddCommandOptionToggle(new MRhinoCommandOptionName("Enabled", "Enabled"), new MRhinoCommandOptionValue("No", "No"), new MRhinoCommandOptionValue("Yes", "Yes"), false);
      hours = new MRhinoGet.IntegerOption(1);
      go.AddCommandOptionInteger(new MRhinoCommandOptionName("Hours", "Hours"), hours, "Hours", 0, 10);
      return go;
    }

    [Fact]
    public void GetOptionParsesTogglesIntegersEnterAndEscape()
    {
      Fresh("_Enabled enabled=Yes Hours=5 hours 99 Hours=-3 bogus \"\" Escape");
      MRhinoGet.IntegerOption hours;
      MRhinoGetOption go = OptionGet(out hours);
      Assert.Equal(IRhinoGet.result.option, go.GetOption());
      Assert.Equal(1, go.Option().m_option_index); Assert.Equal(1, go.Option().m_toggle_option_value);
      go.GetOption();
      Assert.Equal(1, go.Option().m_toggle_option_value);
      go.GetOption();
      Assert.Equal(2, go.Option().m_option_index); Assert.Equal(5.0, go.Number());
      go.GetOption();
      Assert.Equal(10, hours.Value);
      go.GetOption();
      Assert.Equal(0, hours.Value);
      IRhinoGet.result r = IRhinoGet.result.no_result;
      Assert.Contains("Unknown option: bogus", Output(() => r = go.GetOption()));
      Assert.Equal(IRhinoGet.result.nothing, r); Assert.Equal(IRhinoCommand.result.success, go.CommandResult());
      Assert.Equal(IRhinoGet.result.cancel, go.GetOption());
      Assert.Equal(IRhinoCommand.result.cancel, go.CommandResult()); Assert.True(RhUtil.RhinoApp().CommandCanceled());
    }

    [Fact]
    public void EnterIsReadAgainUnlessNothingIsAcceptedAndPromptIsShownForTypedLines()
    {
      MRhinoApp app = Fresh("\"\"");
      string[] lines = { "", "Enabled" };
      int next = 0;
      app.CommandLine.ReadLine = () => next < lines.Length ? lines[next++] : null;
      MRhinoGet.IntegerOption hours;
      MRhinoGetOption go = OptionGet(out hours);
      go.AcceptNothing(false);
      go.SetCommandPrompt("Constrain");
      IRhinoGet.result r = IRhinoGet.result.no_result;
      Assert.Contains("Constrain ( Enabled=No Hours=1 ): ", Output(() => r = go.GetOption()));
      Assert.Equal(IRhinoGet.result.option, r);
      Output(() => r = go.GetOption());
      Assert.Equal(IRhinoGet.result.cancel, r);
    }

    [Fact]
    public void RunCommandLineFindsCommandAndFeedsItsPrompts()
    {
      MRhinoApp app = Fresh("");
      EchoCommand cmd = app.FindCommand("Echo") as EchoCommand;
      if (null == cmd) app.RegisterCommand(cmd = new EchoCommand());
      Assert.Equal(IRhinoCommand.result.success, app.RunCommandLine("_NoEcho ! _echo \"two words\"", true));
      Assert.Equal("two words", cmd.Answer);
      Assert.True(cmd.Interactive); Assert.Equal(1, cmd.Depth); Assert.Equal(0, app.InCommand(false));
      app.RunCommandLine("-_Echo x", true);
      Assert.False(cmd.Interactive);
      Assert.True(app.RunMenuScript("! _Echo y"));
      Assert.Contains("Unknown command: NoSuchCommand", Output(() => Assert.False(app.RunMenuScript("! _NoSuchCommand"))));
    }

    [Fact]
    public void UserDataKeyedByTypeGuidSurvivesModifyObjectAttributes()
    {
      MRhinoDoc doc = RhUtil.RhinoApp().NewDocument();
      MRhinoObject obj = doc.AddPointObject(new On3dPoint(1, 2, 3));
      MRhinoObjectAttributes attrs = new MRhinoObjectAttributes(obj.Attributes());
      Assert.True(attrs.AttachUserData(new TagData { Value = 7 }));
      Assert.Null(obj.Attributes().GetUserData(typeof(TagData).GUID));
      Assert.True(doc.ModifyObjectAttributes(new MRhinoObjRef(obj), attrs));
      Assert.Equal(7, ((TagData)obj.Attributes().GetUserData(typeof(TagData).GUID)).Value);
      MRhinoObjectAttributes copy = new MRhinoObjectAttributes(obj.Attributes());
      Assert.True(copy.DetachUserData(copy.GetUserData(typeof(TagData).GUID)));
      Assert.True(doc.ModifyObjectAttributes(new MRhinoObjRef(obj), copy));
      Assert.Null(obj.Attributes().GetUserData(typeof(TagData).GUID));
    }

    [Fact]
    public void XformInverseUndoesTransform()
    {
      OnXform m = OnXform.Translation(1, 2, 3) * OnXform.Scale(2.0);
      On3dPoint p = m * new On3dPoint(1, 1, 1);
      Assert.Equal(3.0, p.x, 9); Assert.Equal(4.0, p.y, 9); Assert.Equal(5.0, p.z, 9);
      OnXform id = m * m.Inverse();
      for (int i = 0; i < 16; i++)
        Assert.Equal(i / 4 == i % 4 ? 1.0 : 0.0, id[i / 4, i % 4], 9);
      Assert.False(OnXform.Scale(0.0).Inverse().IsValid());
    }

    [Fact]
    public void GetObjectsAppliesCustomFilter()
    {
      MRhinoApp app = Fresh("");
      MRhinoDoc doc = app.ActiveDoc();
      OnMesh mesh = OnMesh.Box(new On3dPoint(0, 0, 0), new On3dVector(1, 1, 1));
      MRhinoObject m1 = doc.AddMeshObject(mesh), m2 = doc.AddMeshObject(mesh), pt = doc.AddPointObject(new On3dPoint(0, 0, 0));
      m1.Select(); pt.Select();
      MeshOnlyGet go = new MeshOnlyGet();
      Assert.Equal(IRhinoGet.result.object_select, go.GetObjects(1, 0));
      Assert.Equal(1, go.ObjectCount()); Assert.Same(m1, go.Object(0).Object());
      doc.UnselectAll();
      app.CommandLine.Enqueue(pt.Attributes().m_uuid + " " + m2.Attributes().m_uuid + " \"\"");
      Output(() => Assert.Equal(IRhinoGet.result.object_select, go.GetObjects(1, 0)));
      Assert.Equal(1, go.ObjectCount()); Assert.Same(m2, go.Object(0).Object());
      app.CommandLine.Enqueue("All");
      go.GetObjects(1, 0);
      Assert.Equal(2, go.ObjectCount());
    }
  }
}
