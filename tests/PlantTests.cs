/*
 * Tests placing, tagging, editing, updating and scripting plants through the plant commands and
 * forms. Every plant starts from the Oak or Lawn file in the Libraries/Plants folder beside the
 * plug-in assembly. PlantFile copies one of them with a new trunk height, so a test can change a
 * linked file and see which objects are rebuilt. Data reads the plant user data attached to an
 * object, and Height rebuilds the plant from that data to read back its trunk height. Forms are
 * driven by TestHost.Drive: its callback fills controls and clicks a button when the command opens
 * the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ArNxtToolkit;
using FlamingoNXtNet;
using FlamingoNXtNet.Commands;
using FlamingoNXtNet.WinForms;
using FlamingoNXtScript;
using MIROZO.OpenNURBS;
using MIROZO.Rhino;
using Xunit;

public class PlantTests
{
  /// <summary>
  /// Located from the plug-in assembly's own folder, so the tests use the library installed with
  /// the plug-in.
  /// </summary>
  static readonly string Library = Path.Combine(Path.GetDirectoryName(typeof(FlamingoNXtNetPlugIn).Assembly.Location), "Libraries", "Plants");
  static readonly string Oak = Path.Combine(Library, "Oak.ArPlant");
  static readonly string Lawn = Path.Combine(Library, "Lawn.ArGroundCover");

  /// <summary>A copy of the oak (the lawn, for a ground cover name) with the trunk height given, in dir (default: a new folder).</summary>
  static string PlantFile(string name, float height, string dir = null)
  {
    // With no dir, each call makes a new Guid-named folder in temp. name may hold a subfolder,
    // such as "Trees/Birch.ArPlant", which is why the full path's directory is created next.
    string path = Path.Combine(dir ?? Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")), name);
    Directory.CreateDirectory(Path.GetDirectoryName(path));
    // The extension picks the source: a ground-cover name copies the lawn, any other name copies
    // the oak.
    string xml = File.ReadAllText(CFlamingoNXtPlantOnUserData.PlantFileNameIsGroundcover(name) ? Lawn : Oak);
    // Rewrites every TrunkHeight attribute, so a height of 6 writes TrunkHeight="6"; the rest of
    // the XML is copied unchanged.
    File.WriteAllText(path, Regex.Replace(xml, "TrunkHeight=\"[^\"]*\"", "TrunkHeight=\"" + height + "\""));
    return path;
  }

  static CFlamingoNXtPlantOnUserData Data(IRhinoObject obj) { return FlamingoNXtOnUserData<CFlamingoNXtPlantOnUserData>.GetAttributeUserData(obj); }

  static float Height(CFlamingoNXtPlantOnUserData ud)
  {
    // Builds the plant from the stored user data and disposes it once the height has been read.
    using (MArPlant p = ud.PlantFromUserData(null)) return p.PlantDef.TrunkHeight;
  }



  [Fact]
  public void InsertPlacesThePlantAtThePointWithItsFileAndRendersIt()
  {
    // Answers: the plant file, then the insertion point.
    MRhinoCommandContext context = TestHost.NewContext(Oak + " 1,2,3");
    Assert.Equal(IRhinoCommand.result.success, new CCommandFlamingoNXtPlant().FlamingoRunCommand(context));
    MRhinoMeshObject obj = (MRhinoMeshObject)context.m_doc.Objects.Single();
    CFlamingoNXtPlantOnUserData ud = Data(obj);
    Assert.Equal("1,2,3", ud.m_Location.ToString());
    Assert.Equal(Oak, ud.m_PlantFileName);
    Assert.NotEqual(0u, ud.m_Seed);
    Assert.False(ud.IsGroundCover);
    // The plant's lowest point sits at the picked z of 3.
    Assert.Equal(3.0, obj.BoundingBox().m_min.z, 3);
    Assert.True(Util.ActiveDoc().ModifiedFlags.RenderMeshModified);

    MRhinoDoc doc = context.m_doc;
    CFlamingoNXtArDoc ardoc = Util.ActiveDoc(ref doc);
    int meshes = ardoc.NumMeshes;
    // Adding the plant to the render document must add exactly one mesh.
    ud.AddPlantToDocument(ardoc);
    Assert.Equal(meshes + 1, ardoc.NumMeshes);
  }

  [Fact]
  public void GroundCoverTagsTheObjectItselfWithTheTopiaryChoice()
  {
    MRhinoCommandContext context = TestHost.NewContext();
    MRhinoMeshObject box = context.m_doc.AddMeshObject(OnMesh.Box(new On3dPoint(0, 0, 0), new On3dVector(1, 1, 1)));
    // Answers: the lawn file, the object to tag, then On for the topiary option.
    TestHost.App.CommandLine.Enqueue(Lawn + " " + box.Id() + " On");
    Assert.Equal(IRhinoCommand.result.success, new CCommandFlamingoNXtPlant().FlamingoRunCommand(context));
    CFlamingoNXtPlantOnUserData ud = Data(context.m_doc.Objects.Single());
    // The box itself carries the data; no new object is made, as Objects.Single shows.
    Assert.True(ud.m_bTopiary && ud.IsGroundCover && ud.m_bObjectTaggedAsPlant);
    // The stored checksum matches the file as it is on disk.
    Assert.False(ud.PlantFileCheckSumChanged(Lawn));

    // An empty answer for the topiary option clears it on the same object.
    TestHost.App.CommandLine.Enqueue(Lawn + " " + box.Id() + " \"\"");
    Assert.Equal(IRhinoCommand.result.success, new CCommandFlamingoNXtPlant().FlamingoRunCommand(context));
    Assert.False(Data(box).m_bTopiary);
  }

  [Fact]
  public void OnlyGroundCoverAndPlantFilesAreInserted()
  {
    // The extension check ignores case, and a null name is not ground cover.
    Assert.True(CFlamingoNXtPlantOnUserData.PlantFileNameIsGroundcover(@"c:\x\Moss.ARGROUNDCOVER"));
    Assert.False(CFlamingoNXtPlantOnUserData.PlantFileNameIsGroundcover(Oak));
    Assert.False(CFlamingoNXtPlantOnUserData.PlantFileNameIsGroundcover(null));
    // A file that is neither a plant nor ground cover fails, while a missing plant file cancels
    // and prints an error.
    Assert.Equal(IRhinoCommand.result.failure, new CCommandFlamingoNXtPlant().FlamingoRunCommand(TestHost.NewContext("notes.txt")));
    string output = TestHost.Output(() =>
      Assert.Equal(IRhinoCommand.result.cancel, new CCommandFlamingoNXtPlant().FlamingoRunCommand(TestHost.NewContext("missing.ArPlant"))));
    Assert.Contains("Error generating plant", output);
  }

  [Fact]
  public void EditReplacesThePlantKeepingPlacementAndSeed()
  {
    MRhinoCommandContext context = TestHost.NewContext();
    FlamingoNXtCreatePlant cp = new FlamingoNXtCreatePlant();
    // Arguments: file, point, x axis, normal, seed 7, then true.
    Assert.NotNull(cp.CreatePlant(Oak, new On3dPoint(5, 6, 0), new On3dVector(0, 1, 0), new On3dVector(0, 0, 1), 7, true));
    Guid old = cp.RhinoMeshObject;
    TestHost.App.CommandLine.Enqueue(old.ToString());
    // When the editor opens, it sets the trunk height to 5 and accepts.
    TestHost.Drive<PlantEditorForm>(f => { TestHost.Find<NumericUpDown>(f, "m_TrunkHeight").Value = 5; TestHost.Find<Button>(f, "m_OK").PerformClick(); });
    Assert.Equal(IRhinoCommand.result.success, new CCommandFlamingoNXtEditPlant().FlamingoRunCommand(context));

    // The edited plant replaces the old object; placement, axis and seed carry over.
    Assert.Null(context.m_doc.LookupObject(old));
    CFlamingoNXtPlantOnUserData ud = Data(context.m_doc.Objects.Single(o => !o.IsDeleted()));
    Assert.Equal("5,6,0", ud.m_Location.ToString());
    Assert.Equal(1.0, ud.m_Xaxis.y);
    Assert.Equal(7u, ud.m_Seed);
    Assert.Equal(Oak, ud.m_PlantFileName);
    // Flags the object's definition as no longer matching its file.
    Assert.True(ud.m_bModifiedPlantDefinition);
    Assert.Equal(5f, Height(ud));
  }

  [Fact]
  public void PlantEditorSavesToTheFileItNamesOrCancels()
  {
    // A file that does not exist yet; saving must create it.
    string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".ArPlant");
    TestHost.Drive<PlantEditorForm>(f =>
    {
      TestHost.Find<TextBox>(f, "m_FileName").Text = path;
      TestHost.Find<NumericUpDown>(f, "m_TrunkHeight").Value = 4;
      TestHost.Find<Button>(f, "m_OK").PerformClick();
    });
    Assert.Equal(IRhinoCommand.result.success, new CCommandFlamingoNXtPlantEditor().FlamingoRunCommand(TestHost.NewContext()));
    using (MArPlant p = new MArPlant())
    {
      // Init returns 1 when the file loads as a plant.
      Assert.Equal(1, p.Init(path));
      Assert.Equal(4f, p.PlantDef.TrunkHeight);
    }

    TestHost.Drive<PlantEditorForm>(f => TestHost.Find<Button>(f, "m_Cancel").PerformClick());
    Assert.Equal(IRhinoCommand.result.cancel, new CCommandFlamingoNXtPlantEditor().FlamingoRunCommand(TestHost.NewContext()));
    File.WriteAllText(path, "not a plant");
    // A file that holds no plant makes the editor return -1.
    Assert.Equal(-1, FlamingoNXtPlants.PlantEditor(false, path));
  }

  [Fact]
  public void PlantEditorLoadsThePickedFileAndSavesTheChangesBack()
  {
    string oak = PlantFile("Oak.ArPlant", 3);
    TestHost.Drive<PlantEditorForm>(f =>
    {
      // Browse loads the file given to NewContext below, so the saved XML keeps the oak's other
      // attributes.
      TestHost.Find<Button>(f, "m_Browse").PerformClick();
      TestHost.Find<NumericUpDown>(f, "m_Thickness").Value = 0.6m;
      TestHost.Find<Button>(f, "m_OK").PerformClick();
    });
    Assert.Equal(IRhinoCommand.result.success, new CCommandFlamingoNXtPlantEditor().FlamingoRunCommand(TestHost.NewContext(oak)));
    string xml = File.ReadAllText(oak);
    Assert.Contains("Thickness=\"0.6\"", xml);
    Assert.Contains("Type=\"Broadleaf\" Age=\"12\"", xml);
    Assert.Contains("BarkTexture=\"bark\"", xml);
  }

  [Fact]
  public void PlantEditorKeepsTheLoadedPlantWhenTheFileNamedHoldsNone()
  {
    string oak = PlantFile("Oak.ArPlant", 3), junk = Path.Combine(Path.GetDirectoryName(oak), "junk.ArPlant");
    File.WriteAllText(junk, "not a plant");
    TestHost.Drive<PlantEditorForm>(f =>
    {
      TestHost.Find<TextBox>(f, "m_FileName").Text = junk;
      TestHost.Find<Button>(f, "m_OK").PerformClick();
    });
    // The loaded oak is saved under the junk file's name, since junk holds no plant to load.
    Assert.Equal(1, FlamingoNXtPlants.PlantEditor(false, oak));
    Assert.Contains("BarkTexture=\"bark\"", File.ReadAllText(junk));
  }

  [Fact]
  public void UpdateRebuildsOnlyPlantsWhoseFileChanged()
  {
    // Two copies at height 2, each in its own new folder.
    string a = PlantFile("A.ArPlant", 2), b = PlantFile("B.ArPlant", 2);
    MRhinoCommandContext context = TestHost.NewContext();
    FlamingoNXtCreatePlant cp = new FlamingoNXtCreatePlant();
    cp.CreatePlant(a, new On3dPoint(1, 0, 0), OnUtil.On_xaxis, OnUtil.On_zaxis, 3, true);
    Guid idA = cp.RhinoMeshObject;
    cp.CreatePlant(b, new On3dPoint(2, 0, 0), OnUtil.On_xaxis, OnUtil.On_zaxis, 4, true);
    Guid idB = cp.RhinoMeshObject;
    // Rewrites A in place with height 6, so only A's file no longer matches its stored checksum.
    PlantFile("A.ArPlant", 6, Path.GetDirectoryName(a));

    var cmd = new CCommandFlamingoNXtUpdateLinkedPlants();
    // Answers the command's single prompt with No.
    TestHost.App.CommandLine.Enqueue("No");
    Assert.Contains("2 Plants found, one plant object updated", TestHost.Output(() => Assert.Equal(IRhinoCommand.result.success, cmd.FlamingoRunCommand(context))));
    // A's object is replaced by a new one, which is the last in the table; B's object is
    // untouched.
    Assert.Null(context.m_doc.LookupObject(idA));
    Assert.NotNull(context.m_doc.LookupObject(idB));
    CFlamingoNXtPlantOnUserData ud = Data(context.m_doc.Objects.Last());
    Assert.Equal(a, ud.m_PlantFileName);
    Assert.Equal("1,0,0", ud.m_Location.ToString());
    Assert.Equal(3u, ud.m_Seed);
    Assert.Equal(6f, Height(ud));

    TestHost.App.CommandLine.Enqueue("No");
    // With nothing changed since the last run, the command returns nothing.
    Assert.Contains("2 Plants found, no plant objects updated", TestHost.Output(() => Assert.Equal(IRhinoCommand.result.nothing, cmd.FlamingoRunCommand(context))));
  }

  [Fact]
  public void UpdateKeepsTheGroundCoverObjectWithTheFilesNewDefinition()
  {
    string lawn = PlantFile("L.ArGroundCover", 1);
    MRhinoCommandContext context = TestHost.NewContext();
    MRhinoMeshObject box = context.m_doc.AddMeshObject(OnMesh.Box(new On3dPoint(0, 0, 0), new On3dVector(1, 1, 1)));
    TestHost.App.CommandLine.Enqueue(lawn + " " + box.Id() + " On");
    new CCommandFlamingoNXtPlant().FlamingoRunCommand(context);
    PlantFile("L.ArGroundCover", 2, Path.GetDirectoryName(lawn));

    TestHost.App.CommandLine.Enqueue("No");
    Assert.Equal(IRhinoCommand.result.success, new CCommandFlamingoNXtUpdateLinkedPlants().FlamingoRunCommand(context));
    // A ground cover is rebuilt on the same tagged object rather than a replacement.
    Assert.Same(box, context.m_doc.Objects.Single(o => !o.IsDeleted()));
    CFlamingoNXtPlantOnUserData ud = Data(box);
    Assert.True(ud.m_bTopiary);
    // The checksum is refreshed to the rewritten file, which now gives height 2.
    Assert.False(ud.PlantFileCheckSumChanged(lawn));
    Assert.Equal(2f, Height(ud));
  }

  /// <summary>
  /// Walks the tree depth first, yielding each node before its children.
  /// </summary>
  static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes)
  {
    foreach (TreeNode n in nodes)
    {
      yield return n;
      foreach (TreeNode c in Nodes(n.Nodes)) yield return c;
    }
  }

  [Fact]
  public void LegacyPlantIsPickedFromTheLibrarySearchList()
  {
    // Two levels up from Trees/Birch.ArPlant is the new temp folder, used as the libraries folder.
    string lib = Path.GetDirectoryName(Path.GetDirectoryName(PlantFile("Trees/Birch.ArPlant", 2)));
    // The global setting is restored in finally so later tests see the original folder.
    string old = Util.AppSettings.V2Paths.LibrariesFolder;
    try
    {
      // The libraries folder is set, and the search folders can be edited, on the options page.
      Form page = new Form();
      page.Controls.Add(new FlamingoNXtOptionsPage());
      page.Show();
      Application.DoEvents();
      // The property grid is the first control of the options page.
      PropertyGrid grid = (PropertyGrid)page.Controls[0].Controls[0];
      GridItem root = grid.SelectedGridItem;
      while (null != root.Parent) root = root.Parent;
      GridItem v2 = root.GridItems[0].GridItems.Cast<GridItem>().Single(i => i.Label == "V2Paths");
      PropertyDescriptor folder = v2.GridItems["LibrariesFolder"].PropertyDescriptor;
      Assert.False(folder.IsReadOnly);
      // Sets the folder through the property descriptor, as an edit in the grid would.
      folder.SetValue(v2.Value, lib);
      Assert.Equal("StringCollectionEditor", v2.GridItems["SearchLibFolders"].PropertyDescriptor.GetEditor(typeof(System.Drawing.Design.UITypeEditor)).GetType().Name);
      page.Close();
      TestHost.Drive<LegacyPlantForm>(f =>
      {
        TreeView tree = TestHost.Find<TreeView>(f, "m_Tree");
        // The tree's first root node is the libraries folder itself.
        Assert.Equal(lib, tree.Nodes[0].Text);
        tree.SelectedNode = Nodes(tree.Nodes).Single(n => n.Text == "Birch");
        TestHost.Find<Button>(f, "m_OK").PerformClick();
      });
      // Answers the insertion point.
      MRhinoCommandContext context = TestHost.NewContext("4,5,6");
      Assert.Equal(IRhinoCommand.result.success, new CCommandFlamingoNxtOldStylePlant().FlamingoRunCommand(context));
      CFlamingoNXtPlantOnUserData ud = Data(context.m_doc.Objects.Single());
      Assert.Equal(Path.Combine(lib, "Trees", "Birch.ArPlant"), ud.m_PlantFileName);
      Assert.Equal("4,5,6", ud.m_Location.ToString());
    }
    finally { Util.AppSettings.V2Paths.LibrariesFolder = old; }
  }

  [Fact]
  public void ScriptPlantReportsPlacementFileAndDefinition()
  {
    TestHost.NewContext();
    FlamingoNXtCreatePlant cp = new FlamingoNXtCreatePlant();
    cp.CreatePlant(Oak, new On3dPoint(1, 2, 3), OnUtil.On_yaxis, OnUtil.On_zaxis, 9, true);
    FNSPlant plant = new FNSPlant(Data(TestHost.App.ActiveDoc().LookupObject(cp.RhinoMeshObject)));
    // Location, axes and file come back exactly as passed to CreatePlant.
    Assert.Equal(new double[] { 1, 2, 3 }, plant.Location());
    Assert.Equal(new double[] { 0, 1, 0 }, plant.XAxis());
    Assert.Equal(new double[] { 0, 0, 1 }, plant.Normal());
    Assert.Equal(Oak, plant.PlantFile());
    Assert.StartsWith("<plant ", plant.XMLString());
    // The library oak's trunk height is 3.
    Assert.Contains("TrunkHeight=\"3\"", plant.PlantDef());
    // Null user data gives null values and prints an error marker instead of throwing.
    Assert.Contains("*FNSPlant ERROR*", TestHost.Output(() => Assert.Null(new FNSPlant(null).Location())));
  }

  [Fact]
  public void PlantsMenuItemsReachThePlantCommands()
  {
    // The plug-in menu is looked up before any context exists.
    MRhinoPlugInMenu plants = TestHost.App.PlugInMenus.Single(m => m.Title == "Flamingo nXt").Items.Single(i => i.Text == "Plants").SubMenu;
    TestHost.NewContext();
    string output = TestHost.Output(() => { foreach (MRhinoMenuItem i in plants.Items.Where(i => !i.IsSeparator)) i.Click(); });
    // Splitting on the phrase gives one more piece than its occurrences, so this requires exactly
    // 5 "No licence" messages across the non-separator items.
    Assert.Equal(5, output.Split(new[] { "No licence" }, StringSplitOptions.None).Length - 1);
    Assert.DoesNotContain("Unknown command", output);
  }
}
