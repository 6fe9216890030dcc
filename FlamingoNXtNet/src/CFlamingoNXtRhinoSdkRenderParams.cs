using System;
using System.Drawing;
using FlamingoNXtNet.RDK;
using MIROZO.OpenNURBS;
using MIROZO.Rhino;

namespace FlamingoNXtNet
{
  /// <summary>
  /// What one render works with: the host document and view, the image size, the render document
  /// and the view that raytraces it, and where the image goes: into the host view (RenderWindow
  /// without RenderInWindow, drawn by the display conduit) or into the plug-in's render window.
  /// </summary>
  public class CFlamingoNXtRhinoSdkRenderParams
  {
    public delegate void RedrawRenderDisplayEvent(bool bUpdateImageBuffer);
    public delegate void StopRenderingEvent(bool bFinishPass);

    /// <summary>Raised to redraw what shows the image while it renders.</summary>
    public event RedrawRenderDisplayEvent OnRedrawRenderDisplay;
    /// <summary>Raised to stop the render (the status window's button, closing the render window).</summary>
    public event StopRenderingEvent StopRendering;
    public event EventHandler ImageCreated;
    public event EventHandler ImageReset;

    /// <summary>While true the host's render loop goes on; whoever shows the render clears it when the render ends.</summary>
    public static bool ContinueModal { get; set; }

    private CFlamingoNXtArView m_view;
    private Size m_size;

    /// <param name="render_window_view">The view rendered into, null for a render into the render window of the active view</param>
    /// <param name="rect">The part of that view</param>
    public CFlamingoNXtRhinoSdkRenderParams(MRhinoDoc doc, MRhinoRenderPlugIn plugin, bool inScriptMode, bool bRenderQuick,
      MRhinoView render_window_view, Rectangle rect, bool bRenderInWindow)
    {
      RhinoDoc = doc;
      PlugIn = plugin;
      InScriptMode = inScriptMode;
      RenderQuick = bRenderQuick;
      RenderWindow = null != render_window_view;
      RenderInWindow = bRenderInWindow;
      RenderWindowRect = rect;
      RenderRhinoView = render_window_view ?? RhUtil.RhinoApp().ActiveView();
      FlamingoNXtArDoc = Util.ActiveDoc(ref doc);
      IOn3dmRenderSettings settings = doc.Properties().RenderSettings();
      m_size = RenderWindow && !rect.IsEmpty ? rect.Size : new Size(settings.m_image_width, settings.m_image_height);
    }

    public MRhinoDoc RhinoDoc { get; private set; }
    public MRhinoRenderPlugIn PlugIn { get; private set; }
    public bool InScriptMode { get; private set; }
    /// <summary>A preview: rendered at half the resolution.</summary>
    public bool RenderQuick { get; private set; }
    public bool RenderWindow { get; private set; }
    public bool RenderInWindow { get; private set; }
    public Rectangle RenderWindowRect { get; private set; }
    public MRhinoView RenderRhinoView { get; private set; }
    public CFlamingoNXtArDoc FlamingoNXtArDoc { get; private set; }
    public DateTime StartRaytracingDateTime { get; set; }

    /// <summary>The view that raytraces; it stops at the render window constraints when the render goes into a host view.</summary>
    public CFlamingoNXtArView FlamingoNXtArView
    {
      get { return m_view; }
      set
      {
        m_view = value;
        if (null != m_view)
          m_view.RenderWindowView = RenderWindow;
      }
    }

    public Size RenderImageSize { get { return m_size; } }

    public void SetRenderImageSize(Size size)
    {
      m_size = size;
    }

    /// <summary>The camera of the view rendered.</summary>
    public On3dmView RenderOn3dmView
    {
      get { return null == RenderRhinoView ? null : RenderRhinoView.ActiveViewport().View(); }
    }

    public Guid ViewportID
    {
      get { return null == RenderRhinoView ? Guid.Empty : RenderRhinoView.ActiveViewport().ViewportId(); }
    }

    /// <summary>The factor from render units to document units.</summary>
    public double ToDocScale
    {
      get { return null == FlamingoNXtArDoc ? 1.0 : 1.0 / FlamingoNXtArDoc.GetRhinoDocScale(true); }
    }

    public void InvokeRedrawRenderDisplay(bool bUpdateImageBuffer)
    {
      RedrawRenderDisplayEvent e = OnRedrawRenderDisplay;
      if (null != e)
        e(bUpdateImageBuffer);
    }

    public void InvokeStopRendering(bool bFinishPass)
    {
      StopRenderingEvent e = StopRendering;
      if (null != e)
        e(bFinishPass);
    }

    public void InvokeImageCreated(RDKImage image, EventArgs e)
    {
      if (null != ImageCreated)
        ImageCreated(image, e);
    }

    public void InvokeImageReset(RDKImage image, EventArgs e)
    {
      if (null != ImageReset)
        ImageReset(image, e);
    }

    /// <summary>Stops and releases the view, and drops the render document and the listeners.</summary>
    public void ZeroOut()
    {
      if (null != m_view)
      {
        m_view.StopRaytracing();
        m_view.Dispose();
      }
      m_view = null;
      FlamingoNXtArDoc = null;
      OnRedrawRenderDisplay = null;
      StopRendering = null;
      ImageCreated = null;
      ImageReset = null;
    }
  }
}
