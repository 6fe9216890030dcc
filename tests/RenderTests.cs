/*
 * xUnit tests that build a small scene, render it through CFlamingoNXtRhinoSdkRender, and check
 * pixels, saved files, constraints and the post-process image wrapper. Scene makes a fresh
 * document holding a red box centred in the view and clears both static render constraints. Render
 * runs the render and returns the newest open render window, which each test disposes; Pixel reads
 * the render view and scales its 0..1 floats to bytes. Several tests set static fields
 * (constraints, alpha saving, the instance reference count) that stay set until Scene or the test
 * itself resets them.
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
using FlamingoNXtNet.RDK;
using MIROZO.OpenNURBS;
using MIROZO.Rhino;
using PostProcess;
using Xunit;

public class RenderTests
{
  /// <summary>
  /// Opaque pure red, used both as the box's diffuse colour and as the expected pixel value.
  /// </summary>
  static readonly Color Red = Color.FromArgb(255, 0, 0);

  /// <summary>A fresh document rendering w x h with a red box (-1..1) in the middle of the perspective view; the command line holds input.</summary>
  internal static MRhinoCommandContext Scene(int w = 64, int h = 48, string input = "")
  {
    MRhinoCommandContext context = TestHost.NewContext(input);
    MRhinoDoc doc = context.m_doc;
    doc.Properties().EditRenderSettings().m_image_width = w;
    doc.Properties().EditRenderSettings().m_image_height = h;
    // The active view gets the same w x h as the render settings, so a render of the view's client
    // rectangle covers exactly these pixels.
    TestHost.App.ActiveView().ClientSize = new Size(w, h);
    OnMaterial red = new OnMaterial { m_material_name = "Red" };
    red.SetDiffuse(Red);
    // A box from corner (-1,-1,-1) with size 2 on each axis spans -1..1, centred on the origin and
    // so in the middle of the view.
    MRhinoObject box = doc.AddMeshObject(OnMesh.Box(new On3dPoint(-1, -1, -1), new On3dVector(2, 2, 2)));
    ((MRhinoObjectAttributes)box.Attributes()).m_material_index = doc.m_material_table.AddMaterial(red);
    ((MRhinoObjectAttributes)box.Attributes()).m_material_source = IOn.object_material_source.material_from_object;
    // Both constraints are cleared so renders run to completion unless a test sets a limit after
    // calling Scene.
    CFlamingoNXtArView.RenderConstraint = CFlamingoNXtArView.RenderWindowConstraint = 0;
    return context;
  }

  /// <summary>Renders into the render window, returns the window (closed when the test ends).</summary>
  static CFlamingoNXtRenderViewWnd Render(MRhinoCommandContext context, bool bPreview = false)
  {
    Assert.Equal(IRhinoCommand.result.success, CFlamingoNXtRhinoSdkRender.FlamingoNXtRender(CFlamingoNXtNetApp.PlugIn, context, bPreview));
    // The render window just opened is the last open form of its type.
    return Application.OpenForms.OfType<CFlamingoNXtRenderViewWnd>().Last();
  }

  static Color Pixel(CFlamingoNXtArView view, int x, int y)
  {
    ArNxtColor c = new ArNxtColor(), l = new ArNxtColor();
    Assert.True(view.GetPixel(x, y, ref c, ref l));
    // Channels are scaled by 255 and truncated, so 1.0 gives 255 and 0.5 gives 127.
    return Color.FromArgb((int)(c.m_a * 255), (int)(c.m_r * 255), (int)(c.m_g * 255), (int)(c.m_b * 255));
  }

  [Fact]
  public void RenderShowsTheMeshesInTheirMaterialColours()
  {
    MRhinoCommandContext context = Scene();
    // One light is added, and the assertion at the end expects exactly that one light in the
    // toolkit document's scene.
    context.m_doc.AddLight(new OnLight());
    using (CFlamingoNXtRenderViewWnd wnd = Render(context))
    {
      CFlamingoNXtArView view = wnd.RenderParams.FlamingoNXtArView;
      // By the time FlamingoNXtRender returns, the render has stopped and completed one pass.
      Assert.False(view.IsRaytracing);
      Assert.Equal(1, view.Passes);
      // At 64 x 48 the pixel (32, 24) is the centre, where the box sits.
      Assert.Equal(Red.ToArgb(), Pixel(view, 32, 24).ToArgb());
      Assert.Equal(0, Pixel(view, 1, 1).ToArgb());  // the black background, transparent
      // The window's displayed image must match the render view's own pixel.
      Assert.Equal(Red.ToArgb(), wnd.RenderDisplay.Image.GetPixel(32, 24).ToArgb());
      Assert.Single(Util.ActiveDoc().SceneLights);
    }
  }

  [Fact]
  public void ObjectsTaggedAsLightsBringTheirLightsIntoTheScene()
  {
    MRhinoCommandContext context = Scene();
    // Queued before the tag command runs, "All" answers its object selection so the box gets
    // tagged.
    TestHost.App.CommandLine.Enqueue("All");
    Assert.Equal(IRhinoCommand.result.success, new FlamingoNXtNet.Commands.CCommandFlamingoNXtTagObjectsAsLights().FlamingoRunCommand(context));
    using (Render(context))
    {
      IOnLight light = Util.ActiveDoc().SceneLights.Single();
      // The single scene light derived from the tagged box lies at the box's centre in x and z,
      // which are both 0.
      Assert.Equal(0.0, light.Location().x, 6);
      Assert.Equal(0.0, light.Location().z, 6);
    }
  }

  [Fact]
  public void ARenderAfterTheDocumentChangedShowsTheChange()
  {
    MRhinoCommandContext context = Scene();
    using (Render(context)) { }
    // After one render the object is recoloured through the host's command; the second render must
    // show blue, so it cannot reuse the scene built by the first.
    TestHost.App.RunCommandLine("Color 0,0,255", false);
    using (CFlamingoNXtRenderViewWnd wnd = Render(context))
      Assert.Equal(Color.Blue.ToArgb(), Pixel(wnd.RenderParams.FlamingoNXtArView, 32, 24).ToArgb());
  }

  [Fact]
  public void DecalsShowOnTheirObjectsFaces()
  {
    string png = Path.Combine(Path.GetTempPath(), "RenderTestsDecal.png");
    using (Bitmap green = new Bitmap(4, 4))
    {
      using (Graphics g = Graphics.FromImage(green))
        g.Clear(Color.Lime);
      // A 4 x 4 all-lime PNG in the temp folder serves as the decal image.
      green.Save(png, ImageFormat.Png);
    }
    MRhinoCommandContext context = Scene();
    FlamingoNXtArDecal decal = new FlamingoNXtArDecal();
    Assert.True(decal.Init(png));
    // Origin (-1,-1,-1) with an x axis of length 1 and a z axis of length 2 covers x -1..0 and z
    // -1..1 on the box's y = -1 face.
    decal.SetPlanarFrame(new On3dPoint(-1, -1, -1), new On3dVector(1, 0, 0), new On3dVector(0, 0, 2));  // left half of the front
    CFlamingoNXtDecalOnUserData ud = new CFlamingoNXtDecalOnUserData();
    ud.Decals.Add(decal);
    // The decal reaches the render through user data attached to the box, the document's first
    // object.
    FlamingoNXtOnUserData<CFlamingoNXtDecalOnUserData>.AttachAttributeUserData(context.m_doc.Objects[0], ud);
    using (CFlamingoNXtRenderViewWnd wnd = Render(context))
    {
      // Column 24 lies left of the centre and inside the decal; column 40 lies right of it and
      // shows the box's own red.
      Assert.Equal(Color.Lime.ToArgb(), Pixel(wnd.RenderParams.FlamingoNXtArView, 24, 24).ToArgb());
      Assert.Equal(Red.ToArgb(), Pixel(wnd.RenderParams.FlamingoNXtArView, 40, 24).ToArgb());
    }
  }

  [Fact]
  public void RenderWindowFillsTheViewportsFrameBuffer()
  {
    MRhinoCommandContext context = Scene();
    CFlamingoNXtArView.RenderWindowConstraint = CFlamingoNXtArView.kPassConstraint;
    // Limits the render-window path to one pass so the render into the viewport stops by itself.
    CFlamingoNXtArView.RenderWindowConstraintPasses = 1;
    MRhinoView view = TestHost.App.ActiveView();
    // This overload renders into the given view's client rectangle and fills its frame buffer
    // rather than a separate window.
    Assert.Equal(IRhinoCommand.result.success, CFlamingoNXtRhinoSdkRender.FlamingoNXtRender(CFlamingoNXtNetApp.PlugIn, context, false, view, view.ClientRectangle, false));
    float r = 0, g = 0, b = 0;
    Assert.True(view.FrameBuffer.GetPixel(32, 24, ref r, ref g, ref b));
    // The centre reads back as exactly (1, 0, 0).
    Assert.Equal(new[] { 1f, 0f, 0f }, new[] { r, g, b });
    Assert.True(view.FrameBuffer.GetPixel(1, 47, ref r, ref g, ref b));  // the top row too
    Assert.Equal(0f, r);
    // ContinueModal is false once the render returns, so no modal loop is left running.
    Assert.False(CFlamingoNXtRhinoSdkRenderParams.ContinueModal);
  }

  [Fact]
  public void PreviewRendersAtHalfTheResolution()
  {
    using (CFlamingoNXtRenderViewWnd wnd = Render(Scene(), true))
    {
      int w = 0, h = 0;
      wnd.RenderParams.FlamingoNXtArView.Resolution(ref w, ref h);
      // Preview halves each dimension: 64 x 48 becomes 32 x 24, and the centre moves to (16, 12).
      Assert.Equal(new[] { 32, 24 }, new[] { w, h });
      Assert.Equal(Red.ToArgb(), Pixel(wnd.RenderParams.FlamingoNXtArView, 16, 12).ToArgb());
    }
  }

  [Fact]
  public void ConstraintCommandsSetTheTimeAndPassLimits()
  {
    // Each "" closes a sub-prompt and the last one ends the command; Minutes=1 and Seconds=5 are
    // stored as 65000 below, (1 x 60 + 5) x 1000.
    string input = "Time Enabled=Yes Minutes=1 Seconds=5 \"\" Passes Enabled=Yes Passes=3 \"\" \"\"";
    Assert.Equal(IRhinoCommand.result.success, new CCommandFlamingoNXtRenderConstraints().FlamingoRunCommand(TestHost.NewContext(input)));
    Assert.Equal(6, CFlamingoNXtArView.RenderConstraint);
    Assert.Equal(65000u, CFlamingoNXtArView.RenderConstraintTime);
    Assert.Equal(3u, CFlamingoNXtArView.RenderConstraintPasses);
    // Enabling and then disabling passes leaves the window constraint at 0, yet the pass count of
    // 2 is still stored.
    input = "Passes Enabled=Yes Passes=2 Enabled=No \"\" \"\"";
    Assert.Equal(IRhinoCommand.result.success, new CCommandFlamingoNXtRenderWindowConstraints().FlamingoRunCommand(TestHost.NewContext(input)));
    Assert.Equal(0, CFlamingoNXtArView.RenderWindowConstraint);
    Assert.Equal(2u, CFlamingoNXtArView.RenderWindowConstraintPasses);
    // Escape at the sub-prompt makes the command return cancel.
    Assert.Equal(IRhinoCommand.result.cancel, new CCommandFlamingoNXtRenderConstraints().FlamingoRunCommand(TestHost.NewContext("Time Escape")));
  }

  [Fact]
  public void TimeConstraintStopsARenderBeforeItsPassEnds()
  {
    // A larger image and four extra boxes give the render enough work for the limit below to cut
    // it off.
    MRhinoCommandContext context = Scene(240, 180);
    for (int i = 0; i < 4; i++)
      context.m_doc.AddMeshObject(OnMesh.Box(new On3dPoint(i - 2, 2, -1), new On3dVector(0.5, 0.5, 0.5)));
    CFlamingoNXtArView.RenderConstraint = CFlamingoNXtArView.kTimeConstraint;
    // A time limit of 1 ends the render before its first pass, so no pass completes and the centre
    // stays transparent.
    CFlamingoNXtArView.RenderConstraintTime = 1;
    using (CFlamingoNXtRenderViewWnd wnd = Render(context))
    {
      CFlamingoNXtArView view = wnd.RenderParams.FlamingoNXtArView;
      Assert.True(view.RenderConstraintReached);
      Assert.Equal(0, view.Passes);
      Assert.Equal(0, Pixel(view, 120, 90).A);  // the box: not rendered
    }
  }

  [Fact]
  public void SavedImageHasTheAlphaChannelWhenTheOptionIsOn()
  {
    string file = Path.Combine(Path.GetTempPath(), "RenderTests.png");
    using (CFlamingoNXtRenderViewWnd wnd = Render(Scene()))
    {
      foreach (bool bAlpha in new[] { true, false })
      {
        // The static option decides the format of the saved file: 32-bit ARGB with alpha, 24-bit
        // RGB without it.
        CFlamingoNXtRenderFrame.m_bSaveRenderImageAsIncludeAlpha = bAlpha;
        Assert.True(wnd.SaveRenderImage(file));
        // The bitmap is disposed inside each iteration, before the next save writes to the same
        // file.
        using (Bitmap saved = new Bitmap(file))
        {
          Assert.Equal(bAlpha ? PixelFormat.Format32bppArgb : PixelFormat.Format24bppRgb, saved.PixelFormat);
          // With alpha the background reads 0 and the box 255; without alpha every pixel reads
          // 255.
          Assert.Equal(new[] { bAlpha ? 0 : 255, 255 }, new int[] { saved.GetPixel(1, 1).A, saved.GetPixel(32, 24).A });  // background, box
        }
      }
    }
  }

  [Fact]
  public void InstanceDefinitionsAreSharedOncePlacedOftenEnough()
  {
    // Two placements of the block meet a minimum of 2 but not 3, so each pass of the loop checks
    // one side of the threshold.
    foreach (int min in new[] { 2, 3 })
    {
      MRhinoCommandContext context = Scene();
      MRhinoDoc doc = context.m_doc;
      int idef = doc.m_instance_definition_table.AddInstanceDefinition("Block", new[] { new MRhinoMeshObject(OnMesh.Box(new On3dPoint(0, 0, 0), new On3dVector(1, 1, 1))) }, doc);
      doc.AddInstanceObject(idef, OnXform.Translation(3, 0, 0));
      doc.AddInstanceObject(idef, OnXform.Translation(-4, 0, 0));
      // The minimum is set only for this render and set back to 2 right after.
      CFlamingoNXtNetApp.App.AppSettings.MinInstanceReferenceCount = min;
      Render(context).Close();
      CFlamingoNXtNetApp.App.AppSettings.MinInstanceReferenceCount = 2;
      CFlamingoNXtArDoc arDoc = Util.ActiveDoc();
      // At 2 the block is meshed once and shared through one instance reference; at 3 it is meshed
      // per placement, giving three meshes.
      Assert.Equal(2 == min ? 2 : 3, arDoc.NumMeshes);  // the red box, the block once or per reference
      // 36 faces either way: three boxes of 12 faces, counted per placement even when the block's
      // mesh is shared.
      Assert.Equal(36, arDoc.NumFaces);
      Assert.Equal(2 == min ? 1 : 0, arDoc.InstanceObjRefList.Count);
    }
  }

  [Fact]
  public void ObjectsThatDoNotRenderAreLeftOut()
  {
    MRhinoDoc doc = Scene().m_doc;
    MRhinoObject point = doc.AddPointObject(new On3dPoint(0, 0, 3));
    FlamingoNXtGenerateRhinoRenderMeshes meshes = new FlamingoNXtGenerateRhinoRenderMeshes();
    // Generate returns the number of objects meshed: only the box, because a point does not
    // render.
    Assert.Equal(1, meshes.Generate(doc, Util.ActiveDoc()));
    Assert.DoesNotContain(point, meshes.RenderMeshObjects);
    Assert.False(Util.ObjectIsRenderable(point));
    // Plant user data makes the point part of the render, raising the count to 2.
    FlamingoNXtOnUserData<CFlamingoNXtPlantOnUserData>.AttachAttributeUserData(point, new CFlamingoNXtPlantOnUserData());
    meshes = new FlamingoNXtGenerateRhinoRenderMeshes();
    Assert.Equal(2, meshes.Generate(doc, Util.ActiveDoc()));
    Assert.Contains(point, meshes.RenderMeshObjects);
  }

  [Fact]
  public void ImageChannelsAndHistogramComeFromTheRender()
  {
    using (CFlamingoNXtRenderViewWnd wnd = Render(Scene()))
    using (RDKImage image = new RDKImage(wnd.RenderParams.FlamingoNXtArView, wnd, wnd.RenderParams, false))
    {
      float v;
      // The centre pixel reads red 1 and green 0 from the rendered box.
      Assert.True(image.GetChannelValue(PostProcessPlugIn.PPID_RED, 32, 24, out v));
      Assert.Equal(1f, v);
      Assert.True(image.GetChannelValue(PostProcessPlugIn.PPID_GREEN, 32, 24, out v));
      Assert.Equal(0f, v);
      // The alpha channel identifier maps to the alpha buffer type.
      Assert.Equal(RDKImage.BufferType.alpha, image.GetBufferTypeFromGUID(IRhRdkRenderWindow.Channel.Alpha));
      // No alpha-transparency or object-id channels are available, and distance cannot be read.
      Assert.False(image.ChannelInformationAvailable(PostProcessPlugIn.PPID_ALPHA_TRANSPARENCY));
      Assert.False(image.ChannelInformationAvailable(PostProcessPlugIn.PPID_OBJECT_IDS));
      Assert.False(image.GetChannelValue(PostProcessPlugIn.PPID_DISTANCE_FROM_CAMERA, 32, 24, out v));
      PostProcessPlugIn plugin = new PostProcessPlugIn(image);
      // The brightest luminance of the render is exactly 1.0.
      Assert.Equal(1.0, plugin.GetMaxLuminance());
      PostProcessHistogramUserControl histogram = new PostProcessHistogramUserControl { Size = new Size(102, 40) };
      histogram.UpdateFromView(plugin);
      // 64 x 48 / 2 = 1536, so the tallest bin holds more than half the image.
      Assert.True(histogram.GetMaxValue > 64 * 48 / 2);  // the black background, in the first bin
    }
  }

  [Fact]
  public unsafe void ImagePixelsReadTopDownAndKeepTheLockStateFound()
  {
    using (CFlamingoNXtRenderViewWnd wnd = Render(Scene()))
    using (RDKImage image = new RDKImage(wnd.RenderParams.FlamingoNXtArView, wnd, wnd.RenderParams, false))
    {
      Bitmap bitmap = new Bitmap(2, 2, PixelFormat.Format24bppRgb);
      bitmap.SetPixel(0, 0, Red);  // the top row red, the bottom row black
      bitmap.SetPixel(1, 0, Red);
      // Attach replaces the pixels read through the wrapper with this 2 x 2 bitmap.
      image.Attach(bitmap);
      Guid[] ids = { PostProcessPlugIn.PPID_RED };
      float[] values = new float[1];
      float v;
      Assert.True(image.GetChannelValue(PostProcessPlugIn.PPID_RED, 0, 0, out v));
      Assert.True(image.GetChannelValues(ref ids, 0, 0, ref values, 1));
      // Row 0 reads red 1, so y = 0 is the bitmap's top row; y = 1 below reads 0.
      Assert.Equal(new[] { 1f, 1f }, new[] { v, values[0] });
      // The bits start unlocked; after the caller locks them, reading must leave them locked, and
      // the caller unlocks them.
      Assert.False(image.BitsLocked);
      image.LockBits();
      Assert.True(image.GetChannelValues(ref ids, 0, 1, ref values, 1));
      Assert.Equal(0f, values[0]);
      Assert.True(image.BitsLocked);  // the caller's lock stays
      image.UnlockBits();
    }
  }

  [Fact]
  public void HistogramPaintsAfterItsControlShrinks()
  {
    using (CFlamingoNXtRenderViewWnd wnd = Render(Scene()))
    using (RDKImage image = new RDKImage(wnd.RenderParams.FlamingoNXtArView, wnd, wnd.RenderParams, false))
    using (PostProcessHistogramUserControl histogram = new PostProcessHistogramUserControl { Size = new Size(102, 40) })
    using (Bitmap bitmap = new Bitmap(52, 40))
    {
      histogram.UpdateFromView(new PostProcessPlugIn(image));
      // Shrinks the control after the histogram was built at 102 wide, then paints it at the new
      // 52-pixel width.
      histogram.Size = new Size(52, 40);
      histogram.DrawToBitmap(bitmap, new Rectangle(0, 0, 52, 40));
      Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(44, 1).ToArgb());  // the white point line, drawn last
    }
  }

  [Fact]
  public void MenuItemsRunTheRenderAndConstraintCommandsBehindTheLicenceCheck()
  {
    Scene();
    MRhinoPlugInMenu menu = TestHost.App.PlugInMenus.Single(m => m.Title == "Flamingo nXt");
    int windows = Application.OpenForms.OfType<CFlamingoNXtRenderViewWnd>().Count();
    MRhinoPlugInMenu constraints = menu.Items.Single(i => i.Text == "Constraints").SubMenu;
    string output = TestHost.Output(() =>
    {
      // Four render items and the first two constraint items make six clicks.
      foreach (string item in new[] { "&Render", "Render &Preview", "Render &Window", "Render Preview Win&dow" })
        menu.Items.Single(i => i.Text == item).Click();
      foreach (MRhinoMenuItem i in constraints.Items.Take(2)) i.Click();
    });
    // Splitting on the message yields one piece more than its occurrences, so the count 6 means
    // every click stopped at the licence check.
    Assert.Equal(6, output.Split(new[] { "No licence" }, StringSplitOptions.None).Length - 1);
    // No click opened a render window.
    Assert.Equal(windows, Application.OpenForms.OfType<CFlamingoNXtRenderViewWnd>().Count());
  }

  [Fact]
  public void WithTheDesktopFileOnARenderFirstWritesItsRenderFile()
  {
    string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "Flamingo nXt Debug Models");
    foreach (string answer in new[] { "Yes", "No" })
    {
      MRhinoCommandContext context = Scene(input: answer);
      Assert.Equal(IRhinoCommand.result.success, new CCommandFlamingoNxtCreateRenderFileOnDesktop().FlamingoRunCommand(context));
      // The folder may not exist before the first render that writes a file, so the count starts
      // at 0 then.
      int before = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.nXtModel").Length : 0;
      Render(context).Close();
      // Answering Yes makes the next render add one .nXtModel file; No adds none.
      Assert.Equal(before + ("Yes" == answer ? 1 : 0), Directory.GetFiles(folder, "*.nXtModel").Length);
    }
  }
}
