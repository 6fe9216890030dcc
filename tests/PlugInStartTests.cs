/*
 * xUnit tests that load the plug-in into the host through TestHost and check what it registers and
 * how its simpler commands behave. Each test gets a fresh document and command line from
 * TestHost.NewContext, feeds its answers through that queue, and reads printed text captured by
 * TestHost.Output. Tests that read static state such as Util.AppSettings or
 * HelpDictionary.LastHelpUrl first set it to a known value, so the outcome does not depend on test
 * order.
 */
using System;
using System.Linq;
using FlamingoNXtNet;
using FlamingoNXtNet.Commands;
using MIROZO.Rhino;
using Xunit;

public class PlugInStartTests
{
  [Fact]
  public void HostLoadsPlugInWithCommandsMenuAndOptionsPage()
  {
    // Reading TestHost.App loads the plug-in on first use, so this property read is the whole
    // start-up step.
    MRhinoApp app = TestHost.App;
    Assert.Same(CFlamingoNXtNetApp.PlugIn, app.CurrentRenderPlugIn);
    Assert.IsType<CCommandFlamingoNXtHelp>(app.FindCommand("_FlamingoNXtHelp"));
    Assert.NotNull(app.FindCommand("Render"));
    // Single fails both when the plug-in's menu is missing and when it was added twice.
    MRhinoPlugInMenu menu = app.PlugInMenus.Single(m => m.Title == "Flamingo nXt");
    Assert.Contains(menu.Items, i => i.Text == "&Render");
    Assert.NotNull(app.FindOptionsPage("_FlamingoNXt"));
  }

  [Fact]
  public void TypedCommandStopsAtTheLicenceCheck()
  {
    TestHost.NewContext();
    Rhino.UI.Help.HelpDictionary.LastHelpUrl = null;
    // rc starts at success, so the cancel asserted below can only have come from RunCommandLine.
    IRhinoCommand.result rc = IRhinoCommand.result.success;
    // Running the command by name through the command line passes through the licence check, which
    // prints "No licence" and cancels before the help runs.
    string output = TestHost.Output(() => rc = TestHost.App.RunCommandLine("FlamingoNXtHelp", true));
    Assert.Equal(IRhinoCommand.result.cancel, rc);
    Assert.Contains("No licence", output);
    Assert.Null(Rhino.UI.Help.HelpDictionary.LastHelpUrl);
  }

  [Fact]
  public void HelpOpensTheHelpDictionary()
  {
    Rhino.UI.Help.HelpDictionary.LastHelpUrl = null;
    // Calling FlamingoRunCommand directly, unlike the typed command above, reaches the help and
    // records a help address.
    Assert.Equal(IRhinoCommand.result.success, new CCommandFlamingoNXtHelp().FlamingoRunCommand(TestHost.NewContext()));
    Assert.NotNull(Rhino.UI.Help.HelpDictionary.LastHelpUrl);
  }

  [Theory]
  [InlineData(typeof(CCommandFlamingoNXtTutorials), "http://www.renderer.example/page/tutorials-and-documentation")]
  [InlineData(typeof(CCommandFlamingoNXtWebPage), "http://www.renderer.example//")]
  public void WebCommandsPrintTheAddressTheyOpen(Type command, string url)
  {
    // Each theory row names a command type; the cast requires that type to derive from
    // FlamingoCommand.
    FlamingoCommand cmd = (FlamingoCommand)Activator.CreateInstance(command);
    // Mono cannot hand a URL to the desktop's browser, so opening it fails after the address is printed.
    string output = TestHost.Output(() => Assert.ThrowsAny<Exception>(() => cmd.FlamingoRunCommand(TestHost.NewContext())));
    Assert.Contains("Loading URL " + url, output);
  }

  [Fact]
  public void CheckForUpdatesComparesWithTheServersVersion()
  {
    string prefix = "http://127.0.0.1:18766/";
    // The update check is pointed at the local UpdateServer below, so the test controls which
    // version the server reports.
    Util.AppSettings.UpdateCheckUrl = prefix + "latest-version";
    var cmd = new CCommandFlamingoNXtCheckForUpdates();
    using (new UpdateServer.UpdateServer(prefix, "99.0.0.0", prefix + "get"))
      Assert.Contains("Version 99.0.0.0 is available", TestHost.Output(() => cmd.FlamingoRunCommand(TestHost.NewContext())));
    using (new UpdateServer.UpdateServer(prefix, "0.1", prefix + "get"))
      Assert.Contains("is up to date", TestHost.Output(() => cmd.FlamingoRunCommand(TestHost.NewContext())));
    Assert.Contains("Could not check for updates", TestHost.Output(() => cmd.FlamingoRunCommand(TestHost.NewContext())));
  }

  [Fact]
  public void DrawLightsSetsTheSettingTheMenuCheckMarkShows()
  {
    var cmd = new CCommandFlamingoNXtDrawLightsForObjectsTaggedAsLights();
    // Searches every submenu of the plug-in's menu; Single requires exactly one item whose text
    // starts with this prefix.
    MRhinoMenuItem item = TestHost.App.PlugInMenus.Single(m => m.Title == "Flamingo nXt").Items
      .Where(i => i.SubMenu != null).SelectMany(i => i.SubMenu.Items).Single(i => i.Text.StartsWith("Show light widgets"));
    // Starts from true so the toggle below has a known result.
    Util.AppSettings.DrawLightsOnTaggedLightObject = true;

    // "_Toggle" flips the setting from true to false and regenerates the document once.
    MRhinoCommandContext context = TestHost.NewContext("_Toggle");
    Assert.Equal(IRhinoCommand.result.success, cmd.FlamingoRunCommand(context));
    Assert.False(Util.AppSettings.DrawLightsOnTaggedLightObject);
    Assert.Equal(1, context.m_doc.RegenCount);
    // Popup refreshes the item from the setting, so Checked mirrors the value just written.
    item.Popup();
    Assert.False(item.Checked);

    // Answering No while the setting is already off leaves it off and triggers no regeneration.
    context = TestHost.NewContext("No");
    cmd.FlamingoRunCommand(context);
    Assert.False(Util.AppSettings.DrawLightsOnTaggedLightObject);
    Assert.Equal(0, context.m_doc.RegenCount);

    // Yes turns the setting back on, and the next Popup shows the check mark again; Escape then
    // cancels the command.
    cmd.FlamingoRunCommand(TestHost.NewContext("Yes"));
    item.Popup();
    Assert.True(item.Checked);
    Assert.Equal(IRhinoCommand.result.cancel, cmd.FlamingoRunCommand(TestHost.NewContext("Escape")));
  }
}
