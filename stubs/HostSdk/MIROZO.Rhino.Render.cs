// Stand-in for the host CAD program's SDK: rendering support (namespace MIROZO.Rhino): the render
// driver base class, views and viewports, display conduits and the frame buffer they draw into.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using MIROZO.OpenNURBS;
using MIROZO.UI;

namespace MIROZO.Rhino
{
  public class MRhinoDib : MRhinoUiDib
  {
    public MRhinoDib() { }
    public MRhinoDib(int width, int height, int depth) : base(width, height, depth) { }
  }

  public class MRhinoDisplayPipeline
  {
    private readonly MRhinoViewport m_vp;
    private readonly Stack<uint> m_colors = new Stack<uint>();

    public MRhinoDisplayPipeline(MRhinoViewport vp) { m_vp = vp; }

    public MRhinoViewport GetRhinoVP() { return m_vp; }
    public void PushObjectColor(uint c) { m_colors.Push(c); }
    /// <summary>
    /// Pushed colors are only stacked and never read, so they tint nothing that is drawn, whereas
    /// in the host the pushed color overrides the color of objects drawn until it is popped.
    /// </summary>
    public void PopObjectColor() { if (m_colors.Count > 0) m_colors.Pop(); }
  }

  public class MRhinoViewport
  {
    private readonly On3dmView m_view = new On3dmView();
    private readonly MRhinoDisplayPipeline m_pipeline;
    private readonly Guid m_id = Guid.NewGuid();

    public MRhinoViewport() { m_pipeline = new MRhinoDisplayPipeline(this); }

    public Guid ViewportId() { return m_id; }
    public On3dmView View() { return m_view; }
    public MRhinoDisplayPipeline DisplayPipeline() { return m_pipeline; }
    /// <summary>Lines and circles drawn so far (nothing is rasterized).</summary>
    public int DrawCount { get; private set; }
    /// <summary>
    /// Each draw call only adds one to DrawCount and never uses its arguments, whereas the host
    /// viewport draws the line or circle into the view.
    /// </summary>
    public void DrawLine(IOn3dPoint a, IOn3dPoint b) { DrawCount++; }
    public void DrawCircle(OnCircle c) { DrawCount++; }
  }

  /// <summary>A view window: a viewport, a client size and the frame buffer conduits draw into.</summary>
  public class MRhinoView
  {
    private readonly MRhinoViewport m_vp = new MRhinoViewport();
    private MRhinoUiDib m_frame;

    public MRhinoView(MRhinoDoc doc, Size clientSize) { Document = doc; ClientSize = clientSize; }

    public MRhinoDoc Document { get; }
    public Size ClientSize { get; set; }
    public Rectangle ClientRectangle { get { return new Rectangle(Point.Empty, ClientSize); } }
    public int RedrawCount { get; private set; }
    public MRhinoUiDib FrameBuffer { get { return m_frame; } }
    public MRhinoViewport ActiveViewport() { return m_vp; }

    /// <summary>Redraws: runs every enabled conduit on the overlay and post-process frame buffer channels.</summary>
    public void Redraw(uint flags = 0)
    {
      RedrawCount++;
      if (null == m_frame || m_frame.Width() != ClientSize.Width || m_frame.Height() != ClientSize.Height)
        m_frame = new MRhinoUiDib(ClientSize.Width, ClientSize.Height, 32);
      MRhinoDisplayPipeline dp = m_vp.DisplayPipeline();
      foreach (MRhinoDisplayConduit c in MRhinoDisplayConduit.m_enabled.ToList())
        c.Run(ref dp, m_frame);
    }
  }

  public class MSupportChannels
  {
    public const uint SC_DRAWOVERLAY = 0x00000400;
    public const uint SC_POSTPROCESSFRAMEBUFFER = 0x00400000;
    public const uint SC_ALL_CHANNELS = 0xFFFFFFFF;

    public MSupportChannels(uint channels) { Channels = channels; }
    public uint Channels { get; }
  }

  public class MChannelAttributes
  {
    public MRhinoUiDib m_pFrameBuffer;
    public bool m_bFrameBufferModified;
  }

  public class MRhinoDisplayConduit : IDisposable
  {
    internal static readonly List<MRhinoDisplayConduit> m_enabled = new List<MRhinoDisplayConduit>();
    private readonly MSupportChannels m_channels;
    protected MChannelAttributes m_pChannelAttrs;

    public MRhinoDisplayConduit(MSupportChannels channels, bool bSupportsRendering) { m_channels = channels; }

    public void Enable() { if (!m_enabled.Contains(this)) m_enabled.Add(this); }
    public void Disable() { m_enabled.Remove(this); }
    public bool IsEnabled() { return m_enabled.Contains(this); }

    public virtual bool ExecConduit(ref MRhinoDisplayPipeline dp, uint channel, ref bool terminate) { return true; }

    internal void Run(ref MRhinoDisplayPipeline dp, MRhinoUiDib frame)
    {
      m_pChannelAttrs = new MChannelAttributes { m_pFrameBuffer = frame };
      bool terminate = false;
      // Only these two channels are run, overlay first, once per Redraw, and neither ExecConduit's
      // return value nor terminate is acted on, whereas the host pipeline calls a conduit on each
      // channel it supports across the whole frame, such as the bounding box and object drawing
      // channels.
      foreach (uint channel in new[] { MSupportChannels.SC_DRAWOVERLAY, MSupportChannels.SC_POSTPROCESSFRAMEBUFFER })
        if (0 != (m_channels.Channels & channel)) ExecConduit(ref dp, channel, ref terminate);
    }

    public void Dispose() { Disable(); }
  }

  public class MRhinoSdkRenderFrame
  {
  }

  public interface IRhinoSdkRender
  {
    enum RenderReturnCodes
    {
      render_ok = 0, render_empty_scene = 1, render_cancel = 2, render_no_active_view = 3,
      render_on_unsaved_document = 4, render_wrong_view_type = 5, render_error_starting_render = 6
    }
  }

  /// <summary>
  /// Render driver. Render and RenderWindow gather the scene through the overridable callbacks,
  /// start the render, then pump messages while RenderContinueModal() is true, then call StopRendering().
  /// </summary>
  public class MRhinoSdkRender : IRhinoSdkRender
  {
    private readonly MRhinoDoc m_doc;
    private readonly MRhinoRenderPlugIn m_plugin;
    private MRhinoView m_view;

    public MRhinoSdkRender(MRhinoDoc doc, MRhinoRenderPlugIn plugin) { m_doc = doc; m_plugin = plugin; }

    public MRhinoDoc Document() { return m_doc; }
    public MRhinoRenderPlugIn PlugIn() { return m_plugin; }
    public MRhinoView RhinoView() { return m_view; }
    public void SetRhinoView(MRhinoView v) { m_view = v; }

    public virtual bool NeedToProcessGeometryTable() { return true; }
    public virtual bool NeedToProcessLightTable() { return true; }
    public virtual bool IgnoreRhinoObject(IRhinoObjRef obj) { return false; }
    public virtual bool AddRenderMeshToScene(IRhinoObjRef objref, IRhinoMaterial material, IOnMesh mesh) { return true; }
    public virtual bool AddLightToScene(IRhinoLight light) { return true; }
    public virtual bool RenderSceneWithNoMeshes() { return false; }
    public virtual bool RenderPreCreateWindow() { return true; }
    public virtual MRhinoSdkRenderFrame NewRenderFrame(MRhinoDoc doc) { return null; }
    public virtual bool StartRenderingInWindow(MRhinoView view, Rectangle rect) { return false; }
    public virtual bool RenderEnterModalLoop() { return true; }
    public virtual bool RenderContinueModal() { return false; }
    public virtual bool RenderExitModalLoop() { return true; }
    public virtual void StopRendering() { }

    /// <summary>Feeds the visible meshes and lights to the callbacks; false when the scene is empty and may not be.</summary>
    private bool GatherScene()
    {
      int meshes = 0;
      if (NeedToProcessGeometryTable())
      {
        foreach (MRhinoObject o in m_doc.Objects.ToList())
        {
          if (!o.IsVisible() || !o.IsMeshable(IOn.mesh_type.render_mesh)) continue;
          MRhinoObjRef r = new MRhinoObjRef(o);
          if (IgnoreRhinoObject(r)) continue;
          IOnMesh[] list;
          o.GetMeshes(IOn.mesh_type.render_mesh, out list);
          foreach (IOnMesh m in list)
            if (AddRenderMeshToScene(r, o.ObjectMaterial(), m)) meshes++;
        }
      }
      if (NeedToProcessLightTable())
      {
        for (int i = 0; i < m_doc.m_light_table.LightCount(); i++)
          if (m_doc.m_light_table[i].IsVisible()) AddLightToScene(m_doc.m_light_table[i]);
      }
      return meshes > 0 || RenderSceneWithNoMeshes();
    }

    /// <summary>Pumps messages while RenderContinueModal(); Enter or Escape typed meanwhile ends it. Then stops the render.</summary>
    private void ModalLoop()
    {
      while (RenderContinueModal() && !RhUtil.RhinoApp().CommandLine.EnterOrEscapeTyped())
      {
        Application.DoEvents();
        Thread.Sleep(10);
      }
      StopRendering();
    }

    /// <summary>
    /// The context, size and title arguments are ignored here, whereas the host uses size and title
    /// for the render window it opens.
    /// </summary>
    public virtual IRhinoSdkRender.RenderReturnCodes Render(IRhinoCommandContext context, Size size, string title)
    {
      if (null == m_view) m_view = RhUtil.RhinoApp().ActiveView();
      if (null == m_view) return IRhinoSdkRender.RenderReturnCodes.render_no_active_view;
      if (!RenderPreCreateWindow() || !GatherScene()) return IRhinoSdkRender.RenderReturnCodes.render_error_starting_render;
      if (null == NewRenderFrame(m_doc)) return IRhinoSdkRender.RenderReturnCodes.render_error_starting_render;
      RenderEnterModalLoop();
      ModalLoop();
      RenderExitModalLoop();
      return IRhinoSdkRender.RenderReturnCodes.render_ok;
    }

    /// <summary>
    /// The context and bInPopupWindow arguments are ignored, so the render always goes through
    /// StartRenderingInWindow on the chosen view.
    /// </summary>
    public virtual IRhinoSdkRender.RenderReturnCodes RenderWindow(IRhinoCommandContext context, MRhinoView view, Rectangle rect, bool bInPopupWindow)
    {
      m_view = view ?? m_view ?? RhUtil.RhinoApp().ActiveView();
      if (null == m_view) return IRhinoSdkRender.RenderReturnCodes.render_no_active_view;
      if (!GatherScene() || !StartRenderingInWindow(m_view, rect)) return IRhinoSdkRender.RenderReturnCodes.render_error_starting_render;
      RenderEnterModalLoop();
      ModalLoop();
      RenderExitModalLoop();
      return IRhinoSdkRender.RenderReturnCodes.render_ok;
    }
  }
}
