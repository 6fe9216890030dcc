/*
 * Exercises the material commands end to end: export, import of render materials, thumbnail
 * creation, audit, repair, bitmap extraction, the two library converters and the Utilities menu.
 * Each test gets a command context from TestHost.NewContext, whose text supplies the answers to
 * the command's prompts in order. It fills the active Flamingo document through Util.ActiveDoc,
 * runs FlamingoRunCommand, then checks the result code, the text captured by TestHost.Output and
 * the files written. Every test writes into its own fresh folder from TempDir, so tests never see
 * each other's files.
 */
using System;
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
using CArMaterial = FlamingoNXtNet.CFlamingoNXtArMaterials.CArMaterial;

public class MaterialsTests
{
  /// <summary>
  /// Alias for the result most tests expect, to keep the assertions short.
  /// </summary>
  const IRhinoCommand.result Success = IRhinoCommand.result.success;

  static string TempDir()
  {
    // The "N" format gives 32 hex digits without dashes, so each call yields a new folder under
    // materials-tests; nothing removes these folders afterwards.
    string dir = Path.Combine(Path.GetTempPath(), "materials-tests", Guid.NewGuid().ToString("N"));
    Directory.CreateDirectory(dir);
    return dir;
  }

  /// <summary>
  /// Wraps a path in double quotes so it is passed to a prompt as one answer.
  /// </summary>
  static string Q(string s) { return "\"" + s + "\""; }

  static CArMaterial Mat(string name, float red)
  {
    CArMaterial m = new CArMaterial { Name = name };
    // Only red varies; green 0.5 and blue 0.25 are fixed. At 8 bits, Mat(name, 1f) becomes 255,
    // 128, 64, the colour the thumbnail test expects at the preview centre.
    m.Color = new ArNxtColor(red, 0.5f, 0.25f, 1f);
    return m;
  }

  static CArMaterial ReadBack(string file)
  {
    CArMaterial m = new CArMaterial();
    Guid id;
    // Fails the test at once if the file cannot be imported; the imported id is discarded.
    Assert.True(m.Import(file, false, null, out id));
    return m;
  }

  static string Png(int width, int height)
  {
    string file = Path.Combine(TempDir(), "tex.png");
    // A blank bitmap of the given size, named tex.png; the extraction test looks for that file
    // name in the destination.
    using (Bitmap b = new Bitmap(width, height))
      b.Save(file, ImageFormat.Png);
    return file;
  }

  [Fact]
  public void ExportWritesOneFilePerNamedMaterialThatReadsBackEqual()
  {
    // With no prompt answers queued, the export must end with nothing rather than success.
    TestHost.Output(() => Assert.Equal(IRhinoCommand.result.nothing, new CCommandFlamingoNXtExportAllMaterials().FlamingoRunCommand(TestHost.NewContext())));
    string dir = TempDir();
    MRhinoCommandContext context = TestHost.NewContext(Q(dir));
    CFlamingoNXtArDoc doc = Util.ActiveDoc();
    CArMaterial red = Mat("Red", 1f);
    doc.Materials.AddMaterial(red);
    doc.Materials.AddMaterial(Mat("Blue", 0f));
    // The unnamed material gets no file: only Blue and Red appear below.
    doc.Materials.AddMaterial(Mat("", 0.5f));
    TestHost.Output(() => Assert.Equal(Success, new CCommandFlamingoNXtExportAllMaterials().FlamingoRunCommand(context)));
    // Sorting removes any dependence on the order Directory.GetFiles returns.
    Assert.Equal(new[] { "Blue.ArMaterial", "Red.ArMaterial" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(s => s));
    CArMaterial back = ReadBack(Path.Combine(dir, "Red.ArMaterial"));
    Assert.Equal(red.ID, back.ID);
    // Comparing the full XML checks that every stored field survives the round trip, not only the
    // ID.
    Assert.Equal(red.ToXMLString(), back.ToXMLString());
    // Queues the folder and then Cancel for the next prompt; the run must report cancel.
    TestHost.App.CommandLine.Enqueue(Q(dir) + " Cancel");
    TestHost.Output(() => Assert.Equal(IRhinoCommand.result.cancel, new CCommandFlamingoNXtExportAllMaterials().FlamingoRunCommand(context)));
  }

  [Fact]
  public void ExportNamesTheFileOfAMaterialWithASlashInsideTheChosenFolder()
  {
    string dir = TempDir();
    MRhinoCommandContext context = TestHost.NewContext(Q(dir));
    Util.ActiveDoc().Materials.AddMaterial(Mat("Red/Dark", 1f));
    TestHost.Output(() => Assert.Equal(Success, new CCommandFlamingoNXtExportAllMaterials().FlamingoRunCommand(context)));
    // The slash becomes an underscore, so the file lands directly in dir rather than in a "Red"
    // subfolder.
    Assert.Equal(new[] { "Red_Dark.ArMaterial" }, Directory.GetFiles(dir).Select(Path.GetFileName));
  }

  [Fact]
  public void ImportMakesRenderMaterialsOfLayerAndTexturedObjectMaterials()
  {
    // Prompt answers in order: no preview render time, UV mapping of textures on, and an empty
    // final answer.
    MRhinoCommandContext context = TestHost.NewContext("PreviewRenderTime=0 UVMapTextures=Yes \"\"");
    MRhinoDoc rdoc = context.m_doc;
    OnMaterial plain = new OnMaterial { m_material_name = "Plain" };
    plain.SetDiffuse(Color.Red);
    OnMaterial wood = new OnMaterial { m_material_name = "Wood" };
    wood.m_textures.Add(new OnTexture { m_filename = Png(64, 32) });
    // Layer 0 takes the untextured "Plain" material as its render material.
    OnLayer layer = new OnLayer(rdoc.m_layer_table[0]) { m_rendering_material_index = rdoc.m_material_table.AddMaterial(plain) };
    rdoc.m_layer_table.ModifyLayer(layer, 0);
    MRhinoObject box = rdoc.AddMeshObject(OnMesh.Box(new On3dPoint(0, 0, 0), new On3dVector(2, 5, 1)));
    // The box takes its material from the object, here the textured "Wood", so both material
    // sources are covered.
    rdoc.ModifyObjectAttributes(new MRhinoObjRef(box), new MRhinoObjectAttributes(box.Attributes())
      { m_material_index = rdoc.m_material_table.AddMaterial(wood), m_material_source = IOn.object_material_source.material_from_object });

    Assert.Equal(Success, new CCommandFlamingoNXtImportBasicMaterials().FlamingoRunCommand(context));
    FlamingoNXtNet.CFlamingoNXtArMaterials materials = Util.ActiveDoc().Materials;
    // One render material per source material: Plain from the layer, Wood from the box.
    Assert.Equal(2, materials.Count);
    CArMaterial fromLayer = (CArMaterial)materials.Material(materials.MaterialGuidFromOnMaterial(rdoc.m_material_table[rdoc.m_layer_table[0].RenderMaterialIndex()]));
    Assert.Equal("Plain", fromLayer.Name);
    Assert.Equal(1f, fromLayer.Color.m_r);
    CArMaterial fromObject = (CArMaterial)materials.Material(materials.MaterialGuidFromOnMaterial(box.ObjectMaterial()));
    // The expected preview scale and tiling depend on the 2 by 5 by 1 box and the 64 by 32 image
    // above; changing either changes these numbers.
    Assert.Equal(5f, fromObject.PreviewScale);
    Assert.Equal(5f, fromObject.TileX(0));
    Assert.Equal(2.5f, fromObject.TileY(0));
    // UVMapTextures=Yes leaves mapping user data on the box, whose stored type is checked as
    // given.
    Assert.Equal(7, CFlamingoNXtMappingOnUserData.GetAttributeUserData(box).m_iType);
  }

  [Fact]
  public void CreateThumbNailsRendersAPreviewIntoEveryMaterialFile()
  {
    string dir = TempDir();
    foreach (string name in new[] { "A", "B" })
      Mat(name, 1f).Export(Path.Combine(dir, name + ".ArMaterial"));
    // Answers: the folder holding the two files, then 3, then Yes.
    MRhinoCommandContext context = TestHost.NewContext(Q(dir) + " 3 Yes");
    TestHost.Output(() => Assert.Equal(Success, new CCommandFlamingoNXtCreateThumbNails().FlamingoRunCommand(context)));
    foreach (string file in Directory.GetFiles(dir))
    {
      using (Bitmap b = ReadBack(file).ThumbnailImage)
      {
        Assert.Equal(200, b.Width);
        // The centre pixel must show the material colour and the corner the grey background, so
        // the preview was rendered and not left blank.
        Assert.Equal(Color.FromArgb(255, 128, 64).ToArgb(), b.GetPixel(100, 100).ToArgb());
        Assert.Equal(Color.FromArgb(128, 128, 128).ToArgb(), b.GetPixel(2, 2).ToArgb());
      }
    }
  }

  [Fact]
  public void AuditReportsDuplicateMaterialIdsOfTableAndBrowser()
  {
    // The audit writes its XML report to the desktop, so XDG_DESKTOP_DIR is pointed at a temp
    // folder; the finally block restores the old value.
    string desktop = TempDir(), old = Environment.GetEnvironmentVariable("XDG_DESKTOP_DIR");
    Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", desktop);
    try
    {
      MRhinoCommandContext context = TestHost.NewContext();
      CFlamingoNXtArDoc doc = Util.ActiveDoc();
      CArMaterial a = Mat("A", 1f);
      doc.Materials.AddMaterial(a);
      // Reuses a's ID under a different name to create the conflict the audit must find.
      doc.Materials.AddMaterial(new CArMaterial { Name = "A copy", ID = a.ID });
      doc.Materials.AddMaterial(Mat("B", 0f));
      // Showing the materials page is what sets StaticMaterialBrowser, which is read next.
      TestHost.ControlPanelPage<FlamingoNXtDockBarUserControlMaterials>(context);
      FlamingoNXtMaterialBrowserUserControl browser = FlamingoNXtDockBarUserControlMaterials.StaticMaterialBrowser;
      // A browser item whose Tag Guid belongs to no material in the table.
      browser.Items.Add(new ListViewItem("Lost") { Tag = Guid.NewGuid() });
      string output = TestHost.Output(() => Assert.Equal(Success, new CCommandFlamingoNXtAuditMaterials().FlamingoRunCommand(context)));
      Assert.Contains("1 Materials found with one or more conflicting ID\n", output);
      // Both entries sharing a.ID are counted under that ID.
      Assert.Contains("   2 Materials with ID " + a.ID, output);
      Assert.Contains("1 Materials found with one or more conflicting ID in the material browser", output);
      Assert.Contains("does not contain a material ID", output);
      // Exactly one XML report is written for the run.
      Assert.Single(Directory.GetFiles(desktop, "*.xml", SearchOption.AllDirectories));
      using (Form f = new Form()) { f.Controls.Add(new FlamingoNXtDockBarUserControlMaterials()); f.Show(); }  // the page shown last is gone
      // After the last shown page is disposed, a page that is only constructed gives the audit no
      // browser, so it asks for the browser to be displayed.
      using (new FlamingoNXtDockBarUserControlMaterials())  // a page made, never shown
        Assert.Contains("You must display the material browser", TestHost.Output(() => new CCommandFlamingoNXtAuditMaterials().FlamingoRunCommand(context)));
    }
    finally { Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", old); }
  }

  [Fact]
  public void RepairRelinksABrokenMaterialIdToTheSameNamedMaterial()
  {
    MRhinoCommandContext context = TestHost.NewContext();
    CFlamingoNXtArDoc doc = Util.ActiveDoc();
    CArMaterial wood = Mat("Wood", 1f);
    doc.Materials.AddMaterial(wood);
    CommandFlamingoNXtRepairMaterialTable repair = new CommandFlamingoNXtRepairMaterialTable();
    // While no table entry holds a dangling material ID, the command finds nothing to repair and
    // returns nothing.
    Assert.Contains("No broken material links found", TestHost.Output(() => Assert.Equal(IRhinoCommand.result.nothing, repair.FlamingoRunCommand(context))));
    foreach (string name in new[] { "Wood", "Glass" })
    {
      OnMaterial m = new OnMaterial { m_material_name = name };
      // Stores a random Guid that matches no Flamingo material, which breaks both entries' links.
      m.SetUserString(FlamingoNXtNet.CFlamingoNXtArMaterials.MaterialDataUserStringID, Guid.NewGuid().ToString());
      context.m_doc.m_material_table.AddMaterial(m);
    }
    string output = TestHost.Output(() => Assert.Equal(Success, repair.FlamingoRunCommand(context)));
    // The "Wood" entry is relinked by name to the existing Wood material; "Glass" has no namesake,
    // so only one of the two is fixed.
    Assert.Equal(wood.ID, doc.Materials.MaterialGuidFromOnMaterial(context.m_doc.m_material_table[0]));
    Assert.Contains("\"Glass\" not found", output);
    Assert.Contains("2 Broken material links found, 1 fixed", output);
  }

  [Fact]
  public void ExtractCopiesEmbeddedImagesIntoOneFolderAndRelinksTheFile()
  {
    // The material file sits in a subfolder of src, so the command must search below the source
    // folder.
    string src = TempDir(), dst = TempDir(), file = Path.Combine(src, "sub", "M.ArMaterial");
    Directory.CreateDirectory(Path.GetDirectoryName(file));
    CArMaterial mat = Mat("M", 1f);
    using (MArMaterialImage image = new MArMaterialImage())
    {
      image.Init(Png(8, 8));
      image.Embedded = true;
      // The image is embedded in the material, so the exported file carries the bitmap data
      // itself.
      mat.SetImage(0, image);
    }
    mat.Export(file);
    // Answers: the source folder, then the destination folder.
    Assert.Equal(Success, new CommandFlamingoNXtExtractMaterialBitmaps().FlamingoRunCommand(TestHost.NewContext(Q(src) + " " + Q(dst))));
    Assert.True(File.Exists(Path.Combine(dst, "tex.png")));
    using (MArMaterialImage image = ReadBack(file).GetImage(0))
    {
      Assert.Equal(Path.Combine(dst, "tex.png"), image.Name);
      // After extraction the file points at the copied bitmap by path instead of embedding it.
      Assert.True(image.Linked && !image.Embedded);
    }
  }

  [Fact]
  public void ConvertLegacyLibraryWritesAMaterialFilePerLegacyFile()
  {
    string src = TempDir(), dst = TempDir();
    Directory.CreateDirectory(Path.Combine(src, "Metals"));
    using (MArXmlWriter w = new MArXmlWriter())
    {
      // A legacy .mat file inside a Metals subfolder; the converted file must keep that subfolder.
      w.Init(Path.Combine(src, "Metals", "Steel.mat"));
      Mat("Steel", 0.7f).Write(w, true);
      w.Close();
    }
    using (ConvertLegacyMaterialLibraryForm form = new ConvertLegacyMaterialLibraryForm())
    {
      form.SourceFolder.Text = src;
      form.DestinationFolder.Text = dst;
      Assert.Equal(1, form.Convert());
      // A second run over the same folders converts nothing, so the count of converted files drops
      // to 0.
      Assert.Equal(0, form.Convert());
    }
    CArMaterial back = ReadBack(Path.Combine(dst, "Metals", "Steel.ArMaterial"));
    Assert.Equal("Steel", back.Name);
    // The converted material gets a non-empty ID.
    Assert.NotEqual(Guid.Empty, back.ID);
  }

  [Fact]
  public void ConvertPlasticsWritesAPlasticMaterialPerColourLine()
  {
    string src = TempDir(), dst = TempDir();
    // The second line has spaces around its numbers and still counts; the third is not a colour
    // and is skipped, giving 2.
    File.WriteAllLines(Path.Combine(src, "Gloss.csv"), new[] { "Red,255,0,0", "Blue, 0, 0, 255", "not a colour" });
    using (ConvertPlasticsForm form = new ConvertPlasticsForm())
    {
      form.SourceFolder.Text = src;
      form.DestinationFolder.Text = dst;
      Assert.Equal(2, form.Convert());
    }
    // The CSV file name becomes the output subfolder and each line's first field the material
    // name.
    CArMaterial blue = ReadBack(Path.Combine(dst, "Gloss", "Blue.ArMaterial"));
    Assert.Equal((int)MArMaterial.kEditorTemplate.kTemplatePlastic, blue.Template);
    // Channel value 255 becomes 1.0.
    Assert.Equal(1f, blue.Color.m_b);
  }

  [Fact]
  public void MaterialsMenuItemsReachTheirCommands()
  {
    TestHost.NewContext();
    // Finds the first "Utilities" item across all plug-in menus.
    MRhinoMenuItem utilities = TestHost.App.PlugInMenus.SelectMany(m => m.Items).First(i => i.Text == "Utilities");
    MRhinoPlugInMenu materials = utilities.SubMenu.Items.Single(i => i.Text == "Materials").SubMenu;
    Assert.Equal(3, materials.Items.Count);
    // Without a licence, each of the three items must reach a command that prints "No licence".
    foreach (MRhinoMenuItem item in materials.Items)
      Assert.Contains("No licence", TestHost.Output(item.Click));
  }
}
