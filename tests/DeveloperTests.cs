/*
 * Runs the plug-in's developer and diagnostic commands on fresh contexts from TestHost. Printed
 * output is captured with TestHost.Output, and the dialogs a command opens are answered in advance
 * with TestHost.Drive. Several tests reach outside the document: the Windows event log, a desktop
 * folder, temp folders, app settings, and a material library server on a loopback port. Settings
 * changed for a test are put back in finally blocks where the test does so.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FlamingoNXtNet;
using FlamingoNXtNet.Commands;
using FlamingoNXtNet.Lighting;
using MIROZO.OpenNURBS;
using MIROZO.Rhino;
using Xunit;
using CArMaterial = FlamingoNXtNet.CFlamingoNXtArMaterials.CArMaterial;

public class DeveloperTests
{
  /// <summary>
  /// Shorthand for the success result used throughout.
  /// </summary>
  const IRhinoCommand.result Success = IRhinoCommand.result.success;


  [Fact]
  public void AboutPrintsThePlugInsNameAndVersion()
  {
    MRhinoCommandContext context = TestHost.NewContext();
    // Batch mode is switched on only for the about command and reset in finally, so later tests do
    // not run in batch mode.
    Util.FlamingoNXt().InBatchMode = true;
    try
    {
      string output = TestHost.Output(() => Assert.Equal(Success, new FlamingoNXtAboutCommand().FlamingoRunCommand(context)));
      // The expected version is the plug-in assembly's own version.
      Assert.Contains("FlamingoNXtNet " + typeof(FlamingoNXtNetPlugIn).Assembly.GetName().Version, output);
    }
    finally { Util.FlamingoNXt().InBatchMode = false; }
  }

  [Fact]
  public void TestFormsOpenAndDebugOptionsAnswerTheDialogsResult()
  {
    MRhinoCommandContext context = TestHost.NewContext();
    Assert.Equal(Success, new CCommandFlamingoNXtTestForm().FlamingoRunCommand(context));
    // The test form stays open and modeless, and Single requires exactly one such form with a
    // single tab page.
    TestNewTabForm modeless = Application.OpenForms.OfType<TestNewTabForm>().Single();
    Assert.Single(modeless.Controls.OfType<TabControl>().Single().TabPages);
    modeless.Close();
    // Drive registers its answer before the command that shows the form runs.
    TestHost.Drive<TestNewTabForm>(f => f.Close());
    Assert.Equal(Success, new FlamingoNXtNetTestCommand().FlamingoRunCommand(context));
    // Accept gives success, and the cancel answered before the next run gives cancel.
    TestHost.Drive<FlamingoNXtDebugOptionsForm>(f => f.AcceptButton.PerformClick());
    Assert.Equal(Success, new CCommandFlamingoNXtDebugOptions().FlamingoRunCommand(context));
    TestHost.Drive<FlamingoNXtDebugOptionsForm>(f => f.CancelButton.PerformClick());
    Assert.Equal(IRhinoCommand.result.cancel, new CCommandFlamingoNXtDebugOptions().FlamingoRunCommand(context));
  }

  [Fact]
  public void TestCrashFailsInTheEngineAndReachesTheCaller()
  {
    var cmd = new FlamingoNXtNetTestCrashCommand();
    // With exception handling off, the engine's AccessViolationException reaches this caller.
    Assert.False(cmd.UseExceptionHandling);
    var e = Assert.Throws<AccessViolationException>(() => cmd.FlamingoRunCommand(TestHost.NewContext()));
    Assert.Contains("protected memory", e.Message);
  }

  [Fact]
  public void EventLogCommandRegistersItsSourceThenWritesAnEntry()
  {
    var cmd = new FlamingoNXtNetTestEventLogCommand();
    Assert.Equal(Success, cmd.FlamingoRunCommand(TestHost.NewContext()));
    // The first run registers the source. Entries are then counted so the second run can be shown
    // to add exactly one entry with the expected text.
    Assert.True(EventLog.SourceExists("Flamingo nXt Source"));
    int before = new EventLog("nxt Log Name").Entries.Count;
    Assert.Equal(Success, cmd.FlamingoRunCommand(TestHost.NewContext()));
    EventLog log = new EventLog("nxt Log Name");
    Assert.Equal(before + 1, log.Entries.Count);
    Assert.Equal("Writing to event log.", log.Entries[log.Entries.Count - 1].Message);
  }

  [Fact]
  public void ExtractFormsSavesOnePicturePerFormAndReportsTheOthers()
  {
    string folder = new FlamingoNXtNet.Hosting.ExtractFormAndUserControlBitmaps().OutputFolder;
    // The output folder is emptied first, so only this run's pictures are counted.
    if (Directory.Exists(folder)) Directory.Delete(folder, true);
    string output = TestHost.Output(() => Assert.Equal(Success, new CommandFlamingoNXtExtractForms().FlamingoRunCommand(TestHost.NewContext())));
    // Every concrete Form or UserControl in the plug-in. Only those with a parameterless
    // constructor are expected to get a picture named after the type.
    var types = typeof(FlamingoNXtNetPlugIn).Assembly.GetTypes().Where(t => !t.IsAbstract && (typeof(Form).IsAssignableFrom(t) || typeof(UserControl).IsAssignableFrom(t)));
    Assert.Equal(types.Where(t => t.GetConstructor(Type.EmptyTypes) != null).Select(t => t.Name + ".png").OrderBy(n => n),
      Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n));
    // The output must name the sky page's full type followed by " :: Exception:".
    Assert.Contains(typeof(FlamingoNXtUserControlLightingBackgroundSky).FullName + " :: Exception:", output);
    // A saved picture must have real dimensions, more than 1 × 1.
    using (Bitmap b = new Bitmap(Path.Combine(folder, "TestNewTabForm.png")))
      Assert.True(b.Width > 1 && b.Height > 1);
  }

  [Fact]
  public void WriteDebugModelWritesAModelIntoTheDesktopFolder()
  {
    MRhinoCommandContext context = TestHost.NewContext();
    context.m_doc.AddMeshObject(OnMesh.Box(new On3dPoint(0, 0, 0), new On3dVector(1, 1, 1)));
    string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "Flamingo nXt Debug Models");
    // Files already in the desktop folder are counted first, so the run must add exactly one.
    int before = Directory.Exists(folder) ? Directory.GetFiles(folder).Length : 0;
    string output = TestHost.Output(() => Assert.Equal(Success, new CCommandFlamingoNXtWriteDebugModel().FlamingoRunCommand(context)));
    Assert.Contains("written to the \"Flamingo nXt Debug Models\" folder", output);
    // The newest .nXtModel file is taken as the one just written.
    FileInfo model = new DirectoryInfo(folder).GetFiles("*.nXtModel").OrderBy(f => f.LastWriteTime).Last();
    Assert.Equal(before + 1, Directory.GetFiles(folder).Length);
    Assert.True(model.Length > 0);
  }

  [Fact]
  public void FindZeroFaceMeshesSelectsOnlyTheEmptyMeshes()
  {
    MRhinoCommandContext context = TestHost.NewContext();
    MRhinoObject box = context.m_doc.AddMeshObject(OnMesh.Box(new On3dPoint(0, 0, 0), new On3dVector(1, 1, 1)));
    MRhinoObject empty = context.m_doc.AddMeshObject(new OnMesh());
    // The box starts selected, and the command must deselect it and select only the mesh with no
    // faces.
    box.Select(true, true, true, true, true, true);
    var cmd = new CCommandFlamingoNXtFindZeroFaceMeshes();
    Assert.Contains("1 objects found with zero faces", TestHost.Output(() => Assert.Equal(Success, cmd.FlamingoRunCommand(context))));
    Assert.True(empty.IsSelected());
    Assert.False(box.IsSelected());
    // A second document holding only a box gets the "No objects" message.
    context = TestHost.NewContext();
    context.m_doc.AddMeshObject(OnMesh.Box(new On3dPoint(0, 0, 0), new On3dVector(1, 1, 1)));
    Assert.Contains("No objects found with zero faces", TestHost.Output(() => cmd.FlamingoRunCommand(context)));
  }

  [Fact]
  public void DownloadAddsTheLibrarysMaterialsWithFreeNames()
  {
    // A loopback server prefix on port 8778 and a unique folder to serve from.
    string prefix = "http://127.0.0.1:8778/", folder = Path.Combine(Path.GetTempPath(), "developer-tests", Guid.NewGuid().ToString("N"));
    Directory.CreateDirectory(folder);
    foreach (string name in new[] { "Gold", "Oak" })
      File.WriteAllText(Path.Combine(folder, name + ".xml"), new CArMaterial { Name = name }.ToXMLString(false));
    // A file that does not parse as a material, which the download must skip.
    File.WriteAllText(Path.Combine(folder, "broken.xml"), "<not a material");
    Util.AppSettings.MaterialLibraryUrl = prefix;
    MRhinoCommandContext context = TestHost.NewContext();
    // The document already holds "Gold", so the downloaded Gold is added as "Gold (2)".
    Util.ActiveDoc().Materials.AddMaterial(new CArMaterial { Name = "Gold" });
    var cmd = new CCommandFlamingoNXtTestDownloadMaterials();
    using (new MaterialLibrary.MaterialLibraryServer(prefix, folder))
      Assert.Equal(Success, cmd.FlamingoRunCommand(context));
    var materials = Util.ActiveDoc().Materials;
    Assert.Equal(new[] { "Gold", "Gold (2)", "Oak" }, Enumerable.Range(0, materials.Count).Select(i => materials.Material(i).Name).ToArray());
    // With the server disposed, a second run fails and prints the library URL.
    Assert.Contains(prefix, TestHost.Output(() => Assert.Equal(IRhinoCommand.result.failure, cmd.FlamingoRunCommand(context))));
  }

  [Fact]
  public void SaveRenderWindowAsIncludeAlphaSetsTheFlagByYesOrNo()
  {
    var cmd = new CCommandFlamingoNXtSaveRenderWindowAsIncludeAlpha();
    Assert.Equal(Success, cmd.FlamingoRunCommand(TestHost.NewContext("Yes")));
    // The flag is static on the render frame, so Yes and No each set it for the whole process.
    Assert.True(CFlamingoNXtRenderFrame.m_bSaveRenderImageAsIncludeAlpha);
    Assert.Equal(Success, cmd.FlamingoRunCommand(TestHost.NewContext("No")));
    Assert.False(CFlamingoNXtRenderFrame.m_bSaveRenderImageAsIncludeAlpha);
  }

  [Fact]
  public void GetUserDataPrintsTheUserStringsAndTheLightsXml()
  {
    MRhinoCommandContext context = TestHost.NewContext();
    MRhinoObject box = context.m_doc.AddMeshObject(OnMesh.Box(new On3dPoint(0, 0, 0), new On3dVector(1, 1, 1)));
    var cmd = new FlamingoNXtNetGetUserData();
    // "All" answers the command's prompt.
    TestHost.App.CommandLine.Enqueue("All");
    Assert.Contains("does not contain Flamingo nXt user data", TestHost.Output(() => Assert.Equal(Success, cmd.FlamingoRunCommand(context))));
    Assert.True(Util.AttachUserData(new MRhinoObjRef(box), new CFlamingoNXtLightUserData { FlamingoNXtArLight = new CFlamingoNXtArLightOnRhinoObject { Name = "Spot" } }));
    TestHost.App.CommandLine.Enqueue("All");
    string output = TestHost.Output(() => Assert.Equal(Success, cmd.FlamingoRunCommand(context)));
    Assert.Contains("User key:FlamingoNXtLight", output);
    Assert.Contains("Udata tag: \"FlamingoNXtLight\"", output);
    // The search starts at "User data XMLString", so the match must come from the printed XML
    // section.
    Assert.Contains("<FlamingoNXtLight Name=\"Spot\"", output.Substring(output.IndexOf("User data XMLString")));
  }

  [Fact]
  public void ClearBitmapCacheRunsAndTheMenuItemReachesIt()
  {
    Assert.Equal(Success, new CCommandFlamingoNXtClearBitmapCache().FlamingoRunCommand(TestHost.NewContext()));
    // Searches every submenu of every plug-in menu, and Single requires exactly one "Clear bitmap
    // cache" item.
    MRhinoMenuItem item = TestHost.App.PlugInMenus.SelectMany(m => m.Items).Where(i => i.SubMenu != null)
      .SelectMany(i => i.SubMenu.Items).Single(i => i.Text == "Clear bitmap cache");
    Assert.Contains("No licence", TestHost.Output(() => item.Click()));
  }

  [Fact]
  public void ImageEditorOpensTheImageItIsGiven()
  {
    string png = Path.Combine(Path.GetTempPath(), "developer-tests-editor.png");
    using (Bitmap b = new Bitmap(7, 5)) b.Save(png);
    // The editor returns 1 and prints the 7 × 5 size of the image it opens.
    Assert.Contains("7 x 5", TestHost.Output(() => Assert.Equal(1, Util.RunNXtImageEditor(true, png))));
    string path = Util.AppSettings.ImageEditorPath;
    // Pointing the setting at a path that does not exist gives −1 and "Program not found". The
    // setting is restored in finally.
    Util.AppSettings.ImageEditorPath = path + ".missing";
    try { Assert.Contains("Program not found", TestHost.Output(() => Assert.Equal(-1, Util.RunNXtImageEditor(true, png)))); }
    finally { Util.AppSettings.ImageEditorPath = path; }
  }
}
