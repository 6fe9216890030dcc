using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using MIROZO.OpenNURBS;
using MIROZO.Rhino;

namespace FlamingoNXtNet
{
  /// <summary>
  /// One image of a batch render: the camera it renders, its size and passes, and the file its
  /// image is saved to (on the farm, by that file's name in the job's output folder).
  /// </summary>
  public class FlamingoNXtBatchRenderItem
  {
    private readonly On3dmView m_View;

    /// <param name="view">the camera to render; copied</param>
    public FlamingoNXtBatchRenderItem(On3dmView view)
    {
      m_View = new On3dmView
      {
        m_name = view.m_name,
        m_camera_location = new On3dPoint(view.m_camera_location),
        m_camera_target = new On3dPoint(view.m_camera_target),
        m_camera_up = new On3dVector(view.m_camera_up),
        m_lens_length = view.m_lens_length,
        m_bPerspective = view.m_bPerspective,
      };
      FileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), view.m_name + ".png");
    }

    public string ViewName { get { return m_View.m_name; } }
    public bool UseDocumentRenderSize { get; set; } = true;
    public Size RenderResolutionSettings { get; set; } = new Size(640, 480);
    public int Passes { get; set; } = 10;
    public string FileName { get; set; }
    public bool SaveAlpha { get; set; }

    [Browsable(false)]
    public string FarmPngFile { get { return Path.GetFileName(FileName); } }
    [Browsable(false)]
    public bool FarmPngFileAlpha { get { return SaveAlpha; } }

    /// <summary>The camera this item renders.</summary>
    public On3dmView GetView(MRhinoDoc doc)
    {
      return m_View;
    }

    public override string ToString()
    {
      return ViewName + " - " + Path.GetFileName(FileName);
    }
  }

  /// <summary>
  /// The document's batch render list; Render renders each item here and saves its image.
  /// </summary>
  public class FlamingoNXtBatchRender
  {
    private readonly CFlamingoNXtArDoc m_Doc;
    private readonly List<FlamingoNXtBatchRenderItem> m_Items = new List<FlamingoNXtBatchRenderItem>();

    public FlamingoNXtBatchRender(CFlamingoNXtArDoc doc)
    {
      m_Doc = doc;
    }

    public List<FlamingoNXtBatchRenderItem> Items { get { return m_Items; } }

    public List<FlamingoNXtBatchRenderItem> ToList()
    {
      return new List<FlamingoNXtBatchRenderItem>(m_Items);
    }

    /// <summary>
    /// Renders the items one after the other without a render window and saves each image;
    /// success when every image was saved. Stopping a render in its status window ends the batch.
    /// </summary>
    /// <param name="parent">the window the status window is centred on, if any</param>
    public IRhinoCommand.result Render(bool bInteractive, Control parent)
    {
      if (m_Items.Count < 1)
      {
        RhUtil.RhinoApp().Print(UI.Localization.LocalizeString("Render batch list is empty", 938) + "\n");
        return IRhinoCommand.result.failure;
      }
      int nSaved = 0;
      bool bWasInBatchMode = Util.FlamingoNXt().InBatchMode;
      Util.FlamingoNXt().InBatchMode = true;
      try
      {
        using (MRhinoCommandContext context = new MRhinoCommandContext(m_Doc.RhinoDoc, bInteractive))
        using (RenderWithoutGUI render = new RenderWithoutGUI())
        {
          if (!render.CreateFlamingoRenderMeshesLightsAndMaterials(context))
            return IRhinoCommand.result.failure;
          Size docSize = render.RenderParams.RenderImageSize;
          string sStatus = UI.Localization.LocalizeString("Batch item {0} of {1}", 944);
          for (int i = 0; i < m_Items.Count && !render.RaytraceStopped; i++)
          {
            FlamingoNXtBatchRenderItem item = m_Items[i];
            RhUtil.RhinoApp().SetCommandPrompt(string.Format(sStatus, i + 1, m_Items.Count));
            render.RenderParams.SetRenderImageSize(item.UseDocumentRenderSize ? docSize : item.RenderResolutionSettings);
            if (render.RenderView(item.GetView(m_Doc.RhinoDoc), (uint)Math.Max(1, item.Passes), parent, !bInteractive) &&
              render.SaveRenderImageAs(item.FileName, item.SaveAlpha))
            {
              nSaved++;
              RhUtil.RhinoApp().Print(item.FileName + "\n");
            }
          }
        }
      }
      finally
      {
        Util.FlamingoNXt().InBatchMode = bWasInBatchMode;
        RhUtil.RhinoApp().SetCommandPrompt(string.Empty);
      }
      RhUtil.RhinoApp().Print(string.Format(UI.Localization.LocalizeString("Processed {0} of {1} tasks\n", 945), nSaved, m_Items.Count));
      return nSaved == m_Items.Count ? IRhinoCommand.result.success : IRhinoCommand.result.failure;
    }
  }
}
