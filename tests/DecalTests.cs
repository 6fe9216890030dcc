/*
 * Drives the decal command and the decal list command on mesh boxes, feeding prompts through the
 * command line and reading decals back from the object's attribute user data. BoxContext adds a
 * selected box. ThreeDecals attaches decals of strengths 0.1, 0.2 and 0.3, so that any edit,
 * delete or move can be read off as an array of strengths. Some tests hand the objects and decal
 * to edit to a command's static SetObjectsToEdit before running it. Others click buttons on the
 * Object Properties decal page, expect "No licence" output, and then run the command themselves.
 * The test images are written into a shared temporary folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ArNxtToolkit;
using FlamingoNXtNet;
using FlamingoNXtNet.Commands;
using MIROZO.OpenNURBS;
using MIROZO.Rhino;
using Xunit;

public class DecalTests
{
  /// <summary>
  /// A folder under the temp path, shared by every test in the class and created when an image is
  /// written.
  /// </summary>
  static readonly string Folder = Path.Combine(Path.GetTempPath(), "DecalTests");

  /// <summary>
  /// Writes a blank 40 × 20 bitmap in the given pixel format, encoded as GIF when the name ends in
  /// .gif and as PNG otherwise. It returns the path so the path can be typed, in quotes, at the
  /// file prompt.
  /// </summary>
  static string Image(string name, PixelFormat format)
  {
    Directory.CreateDirectory(Folder);
    string path = Path.Combine(Folder, name);
    using (Bitmap bm = new Bitmap(40, 20, format))
      bm.Save(path, name.EndsWith(".gif") ? ImageFormat.Gif : ImageFormat.Png);
    return path;
  }

  /// <summary>
  /// A static initializer, so one 24-bit PNG is written when the class is first used, and every
  /// test shares it.
  /// </summary>
  static readonly string Png = Image("decal.png", PixelFormat.Format24bppRgb);

  /// <summary>A fresh document with a selected mesh box, the command line holding input.</summary>
  static MRhinoCommandContext BoxContext(string input, out MRhinoObject box)
  {
    MRhinoCommandContext context = TestHost.NewContext(input);
    // The same construction as in the light tests, a 2 × 2 × 2 box centred at 1,1,1, which is why
    // the top face lies at z = 2.
    box = context.m_doc.AddMeshObject(OnMesh.Box(new On3dPoint(0, 0, 0), new On3dVector(2, 2, 2)));
    // The command works on this selection. Compare the point test, which types the object's id
    // instead.
    box.Select();
    return context;
  }

  static List<FlamingoNXtArDecal> Decals(IRhinoObject obj)
  {
    // An object without decal user data yields an empty list, so Assert.Empty also holds for
    // objects that never got a decal.
    CFlamingoNXtDecalOnUserData ud = FlamingoNXtOnUserData<CFlamingoNXtDecalOnUserData>.GetAttributeUserData(obj);
    return null == ud ? new List<FlamingoNXtArDecal>() : ud.Decals;
  }

  static void AssertVector(float x, float y, float z, ArNxt3fVector v)
  {
    // Each component is compared to 3 decimals.
    Assert.Equal(x, v.m_x, 3); Assert.Equal(y, v.m_y, 3); Assert.Equal(z, v.m_z, 3);
  }

  /// <summary>An object holding decals of strengths 10, 20 and 30 percent.</summary>
  static MRhinoObject ThreeDecals(MRhinoCommandContext context)
  {
    MRhinoObject box = context.m_doc.AddMeshObject(OnMesh.Box(new On3dPoint(0, 0, 0), new On3dVector(1, 1, 1)));
    CFlamingoNXtDecalOnUserData ud = new CFlamingoNXtDecalOnUserData();
    // i / 10.0f is float division, giving 0.1, 0.2 and 0.3.
    for (int i = 1; i <= 3; i++)
    {
      FlamingoNXtArDecal d = new FlamingoNXtArDecal();
      d.Init(Png);
      d.Strength = i / 10.0f;
      ud.Decals.Add(d);
    }
    // The user data is attached once, after all three decals are in its list.
    FlamingoNXtOnUserData<CFlamingoNXtDecalOnUserData>.AttachAttributeUserData(box, ud);
    return box;
  }

  /// <summary>
  /// Strengths come back in list order, so deletes and moves show up as a changed array.
  /// </summary>
  static float[] Strengths(IRhinoObject obj) { return Decals(obj).Select(d => d.Strength).ToArray(); }

  [Fact]
  public void AddingAPlanarDecalStoresTheFramePickedOnTheObject()
  {
    MRhinoObject box;
    // The tokens are the quoted file, Planar, Enter, an origin on the top face, a width point 2
    // units along x, and two Enters. A width of 2 with a 40 × 20 image gives a height of 1, hence
    // XAxis (2,0,0) and YAxis (0,1,0).
    var context = BoxContext($"\"{Png}\" Planar \"\" 0,0,2 2,0,2 \"\" \"\"", out box);
    Assert.Equal(IRhinoCommand.result.success, new CommandFlamingoNXtDecal().FlamingoRunCommand(context));
    FlamingoNXtArDecal decal = Decals(box).Single();
    Assert.Equal(Png, decal.Name);
    Assert.Equal((int)FlamingoNXtArDecal.kMapping.FLM_PLANAR, decal.Projection);
    Assert.Equal(2f, decal.Location.m_z);
    AssertVector(2, 0, 0, decal.XAxis);
    AssertVector(0, 1, 0, decal.YAxis);  // Enter: the image's proportions (40 x 20)
    // Adding a decal marks the Flamingo document's materials as modified.
    Assert.True(Util.ActiveDoc().ModifiedFlags.MaterialModified);
  }

  [Fact]
  public void AddingACylindricalDecalStoresCentreRadiusAndAxis()
  {
    MRhinoObject box;
    // Strength=50 is a percentage and is stored as 0.5. The centre is 1,1,0, the radius point 1
    // unit along x, and the height point 1 unit up.
    var context = BoxContext($"\"{Png}\" Cylindrical Strength=50 \"\" 1,1,0 2,1,0 1,1,1 \"\"", out box);
    Assert.Equal(IRhinoCommand.result.success, new CommandFlamingoNXtDecal().FlamingoRunCommand(context));
    FlamingoNXtArDecal decal = Decals(box).Single();
    Assert.Equal((int)FlamingoNXtArDecal.kMapping.FLM_CYLINDRICAL, decal.Projection);
    Assert.Equal(0.5f, decal.Strength);
    Assert.Equal(1f, decal.Location.m_z);  // the frame editor moved the centre
    AssertVector(1, 0, 0, decal.XAxis);
    AssertVector(0, 0, (float)(Math.PI / 4), decal.YAxis);  // a quarter turn of a 2:1 image
    // π/2 is the arc of a quarter turn at radius 1, twice the π/4 height stored in YAxis.
    Assert.Equal((float)(Math.PI / 2), decal.ZScale, 4);
  }

  /// <summary>
  /// The rows are coincident width points, a third point in line with the first two, and a radius
  /// point straight above the centre.
  /// </summary>
  [Theory]
  [InlineData("Planar \"\" 0,0,0 0,0,0", "Invalid width point")]
  [InlineData("Planar \"\" 0,0,0 2,0,0 3,0,0", "Error computing height")]
  [InlineData("Cylindrical \"\" 0,0,0 0,0,5", "Invalid radius")]
  public void PlacementWithoutASizeFails(string input, string message)
  {
    MRhinoObject box;
    var context = BoxContext($"\"{Png}\" " + input, out box);
    // TestHost.Output captures what the command prints, so the error text can be checked.
    string output = TestHost.Output(() => Assert.Equal(IRhinoCommand.result.failure, new CommandFlamingoNXtDecal().FlamingoRunCommand(context)));
    Assert.Contains(message, output);
    // A failed placement must leave the object without decals.
    Assert.Empty(Decals(box));
  }

  [Fact]
  public void SphericalDecalsAreNotPlaced()
  {
    MRhinoObject box;
    var context = BoxContext($"\"{Png}\" Spherical \"\"", out box);
    // Spherical ends with cancel, not failure.
    string output = TestHost.Output(() => Assert.Equal(IRhinoCommand.result.cancel, new CommandFlamingoNXtDecal().FlamingoRunCommand(context)));
    Assert.Contains("Spherical mapping is not supported yet", output);
    Assert.Empty(Decals(box));
  }

  [Fact]
  public void ImagesUnder24BitsAreConvertedIntoACopy()
  {
    // An 8-bit indexed GIF, under the 24 bits the decal expects.
    string gif = Image("low.gif", PixelFormat.Format8bppIndexed);
    MRhinoObject box;
    // No mapping keyword is typed, and the remaining prompts are answered with an origin, a width
    // point and Enters.
    var context = BoxContext($"\"{gif}\" \"\" 0,0,0 1,0,0 \"\" \"\"", out box);
    Assert.Equal(IRhinoCommand.result.success, new CommandFlamingoNXtDecal().FlamingoRunCommand(context));
    // The converted copy sits beside the original and takes its name plus "_ConvertedByFlamingo"
    // with a .png extension. The decal names the copy.
    Assert.Equal(Path.Combine(Folder, "low_ConvertedByFlamingo.png"), Decals(box).Single().Name);
    using (System.Drawing.Image copy = System.Drawing.Image.FromFile(Decals(box).Single().Name))
      Assert.Equal(24, System.Drawing.Image.GetPixelFormatSize(copy.PixelFormat));
  }

  [Fact]
  public void AFileThatIsNoImageIsRefused()
  {
    string txt = Path.Combine(Folder, "not-an-image.txt");
    // A text file, which the image loader must refuse.
    File.WriteAllText(txt, "text");
    MRhinoObject box;
    var context = BoxContext($"\"{txt}\"", out box);
    string output = TestHost.Output(() => Assert.Equal(IRhinoCommand.result.failure, new CommandFlamingoNXtDecal().FlamingoRunCommand(context)));
    Assert.Contains("Error loading decal file", output);
  }

  [Fact]
  public void AnObjectThatCannotBeMeshedIsRefused()
  {
    var context = TestHost.NewContext();
    MRhinoObject point = context.m_doc.AddPointObject(new On3dPoint(1, 2, 3));
    // The point is not selected, so its id is typed at the object prompt.
    TestHost.App.CommandLine.Enqueue(point.Id().ToString());
    string output = TestHost.Output(() => Assert.Equal(IRhinoCommand.result.cancel, new CommandFlamingoNXtDecal().FlamingoRunCommand(context)));
    // A point has no render mesh, so the command cancels before asking for an image.
    Assert.Contains("Object is not render meshable", output);
    Assert.Empty(Decals(point));
  }

  [Fact]
  public void EditingChangesOneDecalAndKeepsTheOthers()
  {
    var context = TestHost.NewContext("Strength=80 \"\"");
    MRhinoObject box = ThreeDecals(context);
    var edit = new List<FlamingoNXtEditObject> { new FlamingoNXtEditObject(box) };
    // A copy of the middle decal tells the command which decal to replace. The two booleans are
    // passed as they stand.
    CommandFlamingoNXtDecal.SetObjectsToEdit(edit, new FlamingoNXtArDecal(Decals(box)[1]), true, false);
    Assert.Equal(IRhinoCommand.result.success, new CommandFlamingoNXtDecal().FlamingoRunCommand(context));
    Assert.Equal(new[] { 0.1f, 0.8f, 0.3f }, Strengths(box));
  }

  [Fact]
  public void RunningOnAnObjectWithDecalsEditsItsFirstDecal()
  {
    // A selected object that already has decals sends the command into editing decal 0. The input
    // sets Strength=70, presses Enter, moves the location to 5,5,5 and presses Enter again.
    var context = TestHost.NewContext("Strength=70 \"\" 5,5,5 \"\"");
    MRhinoObject box = ThreeDecals(context);
    box.Select();
    Assert.Equal(IRhinoCommand.result.success, new CommandFlamingoNXtDecal().FlamingoRunCommand(context));
    Assert.Equal(new[] { 0.7f, 0.2f, 0.3f }, Strengths(box));
    Assert.Equal(5f, Decals(box)[0].Location.m_x);
  }

  /// <summary>
  /// Moving the first decal up or the last decal down leaves the order unchanged.
  /// </summary>
  [Theory]
  [InlineData(CommandFlamingoNXtDecalModifyList.kEditMode.kDelete, 1, new[] { 0.1f, 0.3f })]
  [InlineData(CommandFlamingoNXtDecalModifyList.kEditMode.kMoveUp, 1, new[] { 0.2f, 0.1f, 0.3f })]
  [InlineData(CommandFlamingoNXtDecalModifyList.kEditMode.kMoveDown, 1, new[] { 0.1f, 0.3f, 0.2f })]
  [InlineData(CommandFlamingoNXtDecalModifyList.kEditMode.kMoveUp, 0, new[] { 0.1f, 0.2f, 0.3f })]
  [InlineData(CommandFlamingoNXtDecalModifyList.kEditMode.kMoveDown, 2, new[] { 0.1f, 0.2f, 0.3f })]
  public void ModifyListDeletesAndMovesADecal(CommandFlamingoNXtDecalModifyList.kEditMode mode, int index, float[] expected)
  {
    var context = TestHost.NewContext();
    MRhinoObject box = ThreeDecals(context);
    var edit = new List<FlamingoNXtEditObject> { new FlamingoNXtEditObject(box) };
    CommandFlamingoNXtDecalModifyList.SetObjectsToEdit(edit, new FlamingoNXtArDecal(Decals(box)[index]), mode);
    Assert.Equal(IRhinoCommand.result.success, new CommandFlamingoNXtDecalModifyList().FlamingoRunCommand(context));
    Assert.Equal(expected, Strengths(box));
    // The objects to edit are used up by the first run, so a second run without SetObjectsToEdit
    // fails.
    Assert.Equal(IRhinoCommand.result.failure, new CommandFlamingoNXtDecalModifyList().FlamingoRunCommand(context));  // used once
  }

  /// <summary>Opens the object properties of the selected objects, clicks button on the decals page's decal at index and returns what the page listed.</summary>
  static string[] ClickOnPage(string button, int index)
  {
    // The properties command must open on its Decals page. The newest form titled "Object
    // Properties" is taken and disposed at the end.
    Assert.Contains("Opened Object Properties: Decals", TestHost.Output(() => TestHost.App.RunCommandLine("ObjectProperties", true)));
    using (Form f = Application.OpenForms.Cast<Form>().Last(o => o.Text.StartsWith("Object Properties")))
    {
      ListView list = TestHost.Find<ListView>(f, "m_list");
      list.Items[index].Selected = true;
      // The button prints "No licence" instead of running a command, so the caller runs the
      // command itself and relies on the page having handed over the objects and the selected
      // decal.
      Assert.Contains("No licence", TestHost.Output(() => TestHost.Find<Button>(f, button).PerformClick()));
      return list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
    }
  }

  [Fact]
  public void ThePropertyPageListsTheDecalsOfTheObjectsAndHandsTheChosenOneToTheCommands()
  {
    var context = TestHost.NewContext();
    // Two objects carrying identical sets of three decals.
    var both = new[] { ThreeDecals(context), ThreeDecals(context) };
    // Select All is ended by the empty answer, and Escape stays queued.
    TestHost.App.RunCommandLine("Select All \"\" Escape", true);
    Assert.Equal("Escape", TestHost.App.CommandLine.NextToken());  // the empty answer ended the selection
    // Two objects with the same decals still list one row per decal, showing the file name and the
    // strength as a percentage.
    Assert.Equal(new[] { "decal.png 10%", "decal.png 20%", "decal.png 30%" }, ClickOnPage("Delete", 1));
    Assert.Equal(IRhinoCommand.result.success, new CommandFlamingoNXtDecalModifyList().FlamingoRunCommand(context));
    // After deleting 0.2, two rows remain. Moving row 1 (0.3) up gives 0.3, 0.1, and editing row 0
    // then turns 0.3 into 0.8.
    Assert.Equal(2, ClickOnPage("Move Up", 1).Length);
    Assert.Equal(IRhinoCommand.result.success, new CommandFlamingoNXtDecalModifyList().FlamingoRunCommand(context));
    ClickOnPage("Edit", 0);
    // Strength=80 followed by two Enters.
    TestHost.App.CommandLine.Enqueue("Strength=80 \"\" \"\"");
    Assert.Equal(IRhinoCommand.result.success, new CommandFlamingoNXtDecal().FlamingoRunCommand(context));
    // The delete, the move and the edit must each have reached both objects.
    Assert.All(both, o => Assert.Equal(new[] { 0.8f, 0.1f }, Strengths(o)));
  }

  [Fact]
  public void DeletingTheLastDecalRemovesTheUserData()
  {
    var context = TestHost.NewContext();
    MRhinoObject box = context.m_doc.AddMeshObject(OnMesh.Box(new On3dPoint(0, 0, 0), new On3dVector(1, 1, 1)));
    CFlamingoNXtDecalOnUserData ud = new CFlamingoNXtDecalOnUserData();
    ud.Decals.Add(new FlamingoNXtArDecal());
    FlamingoNXtOnUserData<CFlamingoNXtDecalOnUserData>.AttachAttributeUserData(box, ud);
    // The decal passed is a new default decal, not a copy taken from the list. Deleting the only
    // decal must remove the user data altogether.
    CommandFlamingoNXtDecalModifyList.SetObjectsToEdit(new List<FlamingoNXtEditObject> { new FlamingoNXtEditObject(box) }, new FlamingoNXtArDecal(), CommandFlamingoNXtDecalModifyList.kEditMode.kDelete);
    Assert.Equal(IRhinoCommand.result.success, new CommandFlamingoNXtDecalModifyList().FlamingoRunCommand(context));
    Assert.Null(FlamingoNXtOnUserData<CFlamingoNXtDecalOnUserData>.GetAttributeUserData(box));
  }
}
