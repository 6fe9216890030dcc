/*
 * Covers tagging objects as lights, pointing tagged lights, the widget drawn on tagged objects,
 * light meshes, parsing of light user strings, the material library upload, and the Lights menu.
 * Box adds a box offset along x, and Tag attaches light user data named "Spot" with a given
 * distribution. The pointing command learns which object to point from a static serial number,
 * which the light browser sets and each run clears back to 0. Widget and direction lengths are
 * expected to equal the box's diagonal, whatever the distance to the picked point.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FlamingoNXt;
using FlamingoNXtNet;
using FlamingoNXtNet.Commands;
using FlamingoNXtNet.Lighting;
using FlamingoNXtNet.Mapping;
using MIROZO.OpenNURBS;
using MIROZO.Rhino;
using Xunit;
using CArMaterial = FlamingoNXtNet.CFlamingoNXtArMaterials.CArMaterial;

public class LightsTests
{
  const IRhinoCommand.result Success = IRhinoCommand.result.success;
  /// <summary>
  /// √(2² + 2² + 2²) = √12 ≈ 3.464, the length the stored directions and the widget cones are
  /// expected to have.
  /// </summary>
  static readonly double Diagonal = Math.Sqrt(12);  // of the 2 x 2 x 2 box, centred at 1,1,1

  static MRhinoObject Box(MRhinoCommandContext context, double x = 0)
  {
    // The x offsets used (0, 5, 10) keep the boxes apart.
    return context.m_doc.AddMeshObject(OnMesh.Box(new On3dPoint(x, 0, 0), new On3dVector(2, 2, 2)));
  }

  static CFlamingoNXtLightUserData Tag(MRhinoObject obj, int distribution)
  {
    // AttachUserData must report success for the tag to count.
    CFlamingoNXtLightUserData ud = new CFlamingoNXtLightUserData { FlamingoNXtArLight = new CFlamingoNXtArLightOnRhinoObject { Name = "Spot", Distribution = distribution } };
    Assert.True(Util.AttachUserData(new MRhinoObjRef(obj), ud));
    return ud;
  }


  [Fact]
  public void TaggingAttachesADefaultLightToEachPickedRenderableObjectOnce()
  {
    MRhinoCommandContext context = TestHost.NewContext();
    MRhinoObject a = Box(context), b = Box(context, 5);
    // The point is selected too, but is not renderable.
    a.Select(); b.Select(); context.m_doc.AddPointObject(new On3dPoint(9, 9, 9)).Select();
    var cmd = new CCommandFlamingoNXtTagObjectsAsLights();
    string output = TestHost.Output(() => Assert.Equal(Success, cmd.FlamingoRunCommand(context)));
    Assert.Contains("2 Objects tagged", output);
    // A default tag names the light "Light", unlike the "Spot" from Tag.
    Assert.All(new[] { a, b }, o => Assert.Equal("Light", Util.GetLightUserData(o).FlamingoNXtArLight.Name));
    Assert.Null(Util.GetLightUserData(context.m_doc.Objects[2]));
    CFlamingoNXtModifiedFlags flags = Util.ActiveDoc().ModifiedFlags;
    // Tagging sets both the light flag and the render mesh flag.
    Assert.True(flags.LightModified && flags.RenderMeshModified);

    // With the light flag cleared, a rerun tags nothing and must leave the flag off.
    flags.SetLightFlags(false);
    output = TestHost.Output(() => cmd.FlamingoRunCommand(context));
    Assert.Contains("Object already tagged as light", output);
    Assert.Contains("0 Objects tagged", output);
    Assert.False(flags.LightModified);
  }

  [Fact]
  public void PointingSetsTheDirectionAndTheSpotBeamFromThePickedPoints()
  {
    MRhinoCommandContext context = TestHost.NewContext();
    MRhinoObject box = Box(context);
    Tag(box, CFlamingoNXtArLight.kSpot);
    var cmd = new CCommandFlamingoNXtPointTaggedLights();
    // Without a serial number set, the command only prints that the light browser must run it.
    Assert.Contains("can only be run by the light browser", TestHost.Output(() => cmd.FlamingoRunCommand(context)));

    // Aim along +x; the beam point, on the cone's end plane as far from its axis as the cone is long, is 45 degrees off.
    CCommandFlamingoNXtPointTaggedLights.m_object_serial_number = box.RuntimeSerialNumber();
    // Invariant formatting keeps a decimal point in the typed √12 whatever the culture.
    TestHost.App.CommandLine.Enqueue(FormattableString.Invariant($"9,1,1 0,{1 + Diagonal},1"));
    Assert.Equal(Success, cmd.FlamingoRunCommand(context));
    On3dVector dir = FlamingoNXtOnUserData<CFlamingoNXtLightOnUserData>.GetAttributeUserData(box).m_direction;
    // The pick at 9,1,1 is 8 units from the centre, but the stored direction has length √12.
    Assert.Equal(Diagonal, dir.x, 6);
    // A length equal to x means the direction has no y or z part.
    Assert.Equal(0.0, dir.Length() - dir.x, 6);
    Assert.Equal(90.0, Util.RadianToDegree(Util.GetLightUserData(box).FlamingoNXtArLight.Beam), 3);
    // Each run clears the serial number back to 0.
    Assert.Equal(0u, CCommandFlamingoNXtPointTaggedLights.m_object_serial_number);

    // Enter keeps the direction; a typed beam is in degrees and must be under 180.
    CCommandFlamingoNXtPointTaggedLights.m_object_serial_number = box.RuntimeSerialNumber();
    // Enter keeps the direction, 200 is refused with a message, and 60 is then accepted.
    TestHost.App.CommandLine.Enqueue("\"\" 200 60");
    Assert.Contains("Beam angle must be less than 180.0", TestHost.Output(() => Assert.Equal(Success, cmd.FlamingoRunCommand(context))));
    Assert.Equal(60.0, Util.RadianToDegree(Util.GetLightUserData(box).FlamingoNXtArLight.Beam), 3);

    // The render scene's light of the object: a spot at the box centre, aimed as pointed, half the beam off its axis.
    OnLight light = CFlamingoNXtArLightOnRhinoObject.WorldLight(box);
    Assert.Equal(IOn.light_style.spot_light, light.m_style);
    Assert.Equal("1,1,1", light.m_location.ToString());
    Assert.Equal(1.0, light.m_direction.x, 6);
    Assert.Equal(30.0, light.m_spot_angle, 3);
  }

  [Fact]
  public void EnterAtTheBeamPromptOfASpotWithoutABeamGivesNinetyDegrees()
  {
    MRhinoCommandContext context = TestHost.NewContext();
    MRhinoObject box = Box(context);
    Assert.True(Util.AttachUserData(new MRhinoObjRef(box), new CFlamingoNXtLightUserData
      { FlamingoNXtArLight = new CFlamingoNXtArLightOnRhinoObject { Name = "Spot", Distribution = CFlamingoNXtArLight.kSpot, Beam = 0f } }));
    CCommandFlamingoNXtPointTaggedLights.m_object_serial_number = box.RuntimeSerialNumber();
    // A target point, then Enter at the beam prompt.
    TestHost.App.CommandLine.Enqueue("9,1,1 \"\"");
    Assert.Equal(Success, new CCommandFlamingoNXtPointTaggedLights().FlamingoRunCommand(context));
    Assert.Equal(90.0, Util.RadianToDegree(Util.GetLightUserData(box).FlamingoNXtArLight.Beam), 3);
  }

  [Fact]
  public void TheLightBrowserListsTaggedObjectsAndPointHandsTheChosenOneToTheCommand()
  {
    MRhinoCommandContext context = TestHost.NewContext();
    MRhinoObject a = Box(context), b = Box(context, 5);
    Tag(a, CFlamingoNXtArLight.kSpot); Tag(b, CFlamingoNXtArLight.kSpot); Box(context, 10);
    // The third box is untagged, so the browser lists only the two tagged ones, each as its name
    // followed by its id.
    var browser = TestHost.ControlPanelPage<FlamingoNXtLightBrowser>(context);
    ListView list = TestHost.Find<ListView>(browser.FindForm(), "m_list");
    Assert.Equal(new[] { "Spot " + a.Id(), "Spot " + b.Id() }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
    list.Items[1].Selected = true;
    Assert.Contains("No licence", TestHost.Output(() => TestHost.Find<Button>(browser.FindForm(), "m_point").PerformClick()));
    // From the centre of b at 6,1,1, the point 6,9,1 lies along +y. 60 is the beam.
    TestHost.App.CommandLine.Enqueue("6,9,1 60");
    Assert.Equal(Success, new CCommandFlamingoNXtPointTaggedLights().FlamingoRunCommand(context));
    On3dVector dir = FlamingoNXtOnUserData<CFlamingoNXtLightOnUserData>.GetAttributeUserData(b).m_direction;
    Assert.Equal(0.0, dir.Length() - dir.y, 6);
    // a was never pointed, so it has no direction user data.
    Assert.Null(FlamingoNXtOnUserData<CFlamingoNXtLightOnUserData>.GetAttributeUserData(a));
  }

  [Fact]
  public void TheWidgetIsTheSpotConeOrTheDirectionLineDrawnWhileTheSettingIsOn()
  {
    MRhinoCommandContext context = TestHost.NewContext();
    MRhinoObject box = Box(context);
    CFlamingoNXtArLight spot = Tag(box, CFlamingoNXtArLight.kSpot).FlamingoNXtArLight;  // beam 60 degrees
    // The direction has length 5, yet the cone comes out √12 long, so only the direction's heading
    // is used.
    var up = new CFlamingoNXtLightOnUserData { m_direction = new On3dVector(0, 0, 5) };
    FlamingoNXTaggedLightObjectDrawing d;
    Assert.True(FlamingoNXtLightTaggedObjectDisplayConduit.GetLightPoints(box, spot, up, out d));
    Assert.Equal("1,1,1", d.Points[0].ToString());
    Assert.Equal(1 + Diagonal, d.Circle.Center().z, 6);
    // √12 × tan 30° = √12 / √3 = 2, so the rim circle has radius 2.
    Assert.Equal(Diagonal * Math.Tan(Math.PI / 6), d.Circle.radius, 6);
    // The apex plus four rim points, each 30 degrees off the axis.
    Assert.Equal(5, d.Points.Count());
    Assert.All(d.Points.Skip(1), p => Assert.Equal(30.0, Util.RadianToDegree(Util.ON_3dVectorAngle(p - d.Points[0], up.m_direction)), 3));

    spot.Distribution = CFlamingoNXtArLight.kDiffuse;
    Assert.True(FlamingoNXtLightTaggedObjectDisplayConduit.GetLightPoints(box, spot, null, out d));
    Assert.Null(d.Circle);
    // Without a direction, the line ends at 1 − √12 ≈ −2.464.
    Assert.Equal(1 - Diagonal, d.Points[1].z, 6);  // straight down without a direction

    MRhinoView view = TestHost.App.ActiveView();
    int before = view.ActiveViewport().DrawCount;
    view.Redraw();
    Assert.Equal(before + 5, view.ActiveViewport().DrawCount);  // the stored spot: circle and four lines
    Util.AppSettings.DrawLightsOnTaggedLightObject = false;
    // With the setting off, a redraw adds no draws, and the setting is turned back on in finally.
    try { view.Redraw(); }
    finally { Util.AppSettings.DrawLightsOnTaggedLightObject = true; }
    Assert.Equal(before + 5, view.ActiveViewport().DrawCount);
  }

  [Fact]
  public void LightMeshesAddOneMeshPerLightOnTheirLayer()
  {
    MRhinoCommandContext context = TestHost.NewContext();
    // A point light at 0,0,5 and a spot at 3,0,5. A third light is added and then deleted.
    context.m_doc.AddLight(new OnLight { m_location = new On3dPoint(0, 0, 5) });
    context.m_doc.AddLight(new OnLight { m_style = IOn.light_style.spot_light, m_location = new On3dPoint(3, 0, 5) });
    context.m_doc.m_light_table.DeleteLight(context.m_doc.AddLight(new OnLight()));
    var cmd = new CCommandFlamingonXtLightMeshes();
    Assert.Equal(Success, cmd.FlamingoRunCommand(context));
    // Two runs give four objects in all, two meshes per run, but the layer is created only once.
    Assert.Equal(Success, cmd.FlamingoRunCommand(context));
    int layer = context.m_doc.m_layer_table.FindLayer("Flamingo light meshes");
    // The new layer sits at index 1, after the default layer, for a total of 2.
    Assert.Equal(1, layer);
    Assert.Equal(2, context.m_doc.m_layer_table.LayerCount());
    Assert.Equal(4, context.m_doc.Objects.Count);
    Assert.All(context.m_doc.Objects, o => Assert.Equal(layer, ((MRhinoObjectAttributes)o.Attributes()).m_layer_index));
    // The point light's mesh has 8 faces.
    Assert.Equal(8, ((OnMesh)((MRhinoMeshObject)context.m_doc.Objects[0]).Mesh()).FaceCount());  // octahedron
    OnBoundingBox cone = context.m_doc.Objects[1].BoundingBox();  // one unit down from the spot, 45 degrees wide
    // The spot cone reaches 1 unit below z = 5, and 45 degrees wide means radius 1, so 3 − 1 = 2
    // is its lowest x.
    Assert.Equal(4.0, cone.m_min.z, 6);
    Assert.Equal(2.0, cone.m_min.x, 6);
  }

  [Fact]
  public void GetUserDataParsesTheLightAndObjectUserStrings()
  {
    MRhinoCommandContext context = TestHost.NewContext();
    MRhinoObject box = Box(context);
    Tag(box, CFlamingoNXtArLight.kSpot);
    var parse = new CFlamingoNXtParseXMLString();
    var light = new CFlamingoNXtLightUserData();
    var obj = new CFlamingoNXtObjectUserData();
    Assert.True(parse.ParseUserData(new MRhinoObjRef(box), light));
    // The kSpot distribution appears in the XML as Distribution="2".
    Assert.StartsWith("<FlamingoNXtLight Name=\"Spot\" Distribution=\"2\"", light.XMLString());
    // No object user string is present yet, so the object parse fails.
    Assert.False(parse.ParseUserData(new MRhinoObjRef(box), obj));

    MRhinoObjectAttributes attrs = new MRhinoObjectAttributes(box.Attributes());
    attrs.SetUserString("FlamingoNXtObject", "<FlamingoNXtObject MappingType=\"7\"/>");
    // The light key is given object XML, so it no longer holds a light element.
    attrs.SetUserString("FlamingoNXtLight", "<FlamingoNXtObject MappingType=\"7\"/>");
    context.m_doc.ModifyObjectAttributes(new MRhinoObjRef(box), attrs);
    Assert.True(parse.ParseUserData(new MRhinoObjRef(box), obj));
    Assert.Equal(7, obj.MappingType);
    // Parsing a light from an object element fails, and GetLightUserData then returns null.
    Assert.False(parse.ParseUserData(box, light));
    Assert.Null(Util.GetLightUserData(box));
  }

  [Fact]
  public void UploadSendsThePickedMaterialToTheLibraryWhichListsAndServesIt()
  {
    // A loopback prefix on port 8777, distinct from the download test's 8778.
    string prefix = "http://127.0.0.1:8777/", error, xml;
    string[] urls;
    Util.AppSettings.MaterialLibraryUrl = prefix;
    MRhinoCommandContext context = TestHost.NewContext();
    Util.ActiveDoc().Materials.AddMaterial(new CArMaterial { Name = "Gold" });
    var cmd = new CCommandFlamingoNXtTestUploadMaterial();
    using (new MaterialLibrary.MaterialLibraryServer(prefix, Path.Combine(Path.GetTempPath(), "lights-tests", Guid.NewGuid().ToString("N"))))
    {
      // Drive picks the first material and accepts before the command opens the browser.
      TestHost.Drive<FlamingoNXtMaterialBrowserForm>(f =>
      {
        f.Controls.OfType<FlamingoNXtMaterialBrowserUserControl>().Single().Items[0].Selected = true;
        f.AcceptButton.PerformClick();
      });
      string output = TestHost.Output(() => Assert.Equal(Success, cmd.FlamingoRunCommand(context)));
      Assert.Contains("Upload Material result:Stored as " + prefix + "materials/upload-", output);
      // The list must name exactly one URL, whose XML parses back into the material "Gold".
      Assert.True(FlamingoGoogleAppEngine.RequestMaterialListString(out error, out urls));
      Assert.True(FlamingoGoogleAppEngine.RequestResponseString(urls.Single(), out xml));
      CArMaterial back = new CArMaterial();
      Assert.True(back.FromXMLString(xml));
      Assert.Equal("Gold", back.Name);
      // A file the server never stored cannot be fetched.
      Assert.False(FlamingoGoogleAppEngine.RequestResponseString(prefix + "materials/none.xml", out xml));
    }
    // With the server disposed, listing fails and the error names the prefix.
    Assert.False(FlamingoGoogleAppEngine.RequestMaterialListString(out error, out urls));
    Assert.Contains(prefix, error);
    TestHost.Drive<FlamingoNXtMaterialBrowserForm>(f => f.CancelButton.PerformClick());
    // Cancelling the browser cancels the upload.
    Assert.Equal(IRhinoCommand.result.cancel, cmd.FlamingoRunCommand(context));
  }

  [Fact]
  public void LightsMenuItemsReachTheirCommands()
  {
    TestHost.NewContext();
    MRhinoPlugInMenu lights = TestHost.App.PlugInMenus.SelectMany(m => m.Items).First(i => i.Text == "Lights").SubMenu;
    // The Lights submenu holds two items, and each one, like the menu script, reaches the licence
    // check.
    Assert.Equal(2, lights.Items.Count);
    foreach (MRhinoMenuItem item in lights.Items)
      Assert.Contains("No licence", TestHost.Output(item.Click));
    Assert.Contains("No licence", TestHost.Output(() => Assert.True(TestHost.App.RunMenuScript("! _FlamingoNXtLightMeshes"))));
  }
}
