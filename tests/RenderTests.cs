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
  static readonly Color Red = Color.FromArgb(255, 0, 0);

  /// <summary>A fresh document rendering w x h with a red box (-1..1) in the middle of the perspective view.</summary>
  static MRhinoCommandContext Scene(int w = 64, int h = 48)
  {
    MRhinoCommandContext context = TestHost.NewContext();
    MRhinoDoc doc = context.m_doc;
    doc.Properties().EditRenderSettings().m_image_width = w;
    doc.Properties().EditRenderSettings().m_image_height = h;
    TestHost.App.ActiveView().ClientSize = new Size(w, h);
    OnMaterial red = new OnMaterial { m_material_name = "Red" };
    red.SetDiffuse(Red);
    MRhinoObject box = doc.AddMeshObject(OnMesh.Box(new On3dPoint(-1, -1, -1), new On3dVector(2, 2, 2)));
    ((MRhinoObjectAttributes)box.Attributes()).m_material_index = doc.m_material_table.AddMaterial(red);
    ((MRhinoObjectAttributes)box.Attributes()).m_material_source = IOn.object_material_source.material_from_object;
    CFlamingoNXtArView.RenderConstraint = CFlamingoNXtArView.RenderWindowConstraint = 0;
    return context;
  }

  /// <summary>Renders into the render window, returns the window (closed when the test ends).</summary>
  static CFlamingoNXtRenderViewWnd Render(MRhinoCommandContext context, bool bPreview = false)
  {
    Assert.Equal(IRhinoCommand.result.success, TestHost.App.CurrentRenderPlugIn.Render(context, bPreview));
    return Application.OpenForms.OfType<CFlamingoNXtRenderViewWnd>().Last();
  }

  static Color Pixel(CFlamingoNXtArView view, int x, int y)
  {
    ArNxtColor c = new ArNxtColor(), l = new ArNxtColor();
    Assert.True(view.GetPixel(x, y, ref c, ref l));
    return Color.FromArgb((int)(c.m_a * 255), (int)(c.m_r * 255), (int)(c.m_g * 255), (int)(c.m_b * 255));
  }

  [Fact]
  public void RenderShowsTheMeshesInTheirMaterialColours()
  {
    MRhinoCommandContext context = Scene();
    context.m_doc.AddLight(new OnLight());
    using (CFlamingoNXtRenderViewWnd wnd = Render(context))
    {
      CFlamingoNXtArView view = wnd.RenderParams.FlamingoNXtArView;
      Assert.False(view.IsRaytracing);
      Assert.Equal(1, view.Passes);
      Assert.Equal(Red.ToArgb(), Pixel(view, 32, 24).ToArgb());
      Assert.Equal(Color.Black.ToArgb(), Pixel(view, 1, 1).ToArgb());
      Assert.Equal(Red.ToArgb(), wnd.RenderDisplay.Image.GetPixel(32, 24).ToArgb());
      Assert.Single(Util.ActiveDoc().SceneLights);
    }
  }
}
