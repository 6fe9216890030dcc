using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using ArNxtToolkit;
using FlamingoNXtNet.RDK;
using FlamingoNXtNet.UI;
using MIROZO.Rhino;

namespace FlamingoNXtNet
{
  /// <summary>
  /// The frame of a render into the plug-in's render window: it opens the window on a new view of
  /// the render, starts the raytrace, and ends the host's render loop when the raytrace ends or a
  /// render constraint stops it. The window stays open showing the image.
  /// </summary>
  public class CFlamingoNXtRenderFrame : MRhinoSdkRenderFrame
  {
    /// <summary>Whether the render window saves its image with the alpha channel.</summary>
    public static bool m_bSaveRenderImageAsIncludeAlpha = false;

    private readonly CFlamingoNXtRhinoSdkRenderParams m_RenderParams;
    private readonly CFlamingoNXtRenderViewWnd m_ViewWnd;
    private uint m_uLastRedraw;

    public CFlamingoNXtRenderFrame(ref CFlamingoNXtRhinoSdkRenderParams render_params)
    {
      m_RenderParams = render_params;
      CFlamingoNXtArDoc doc = render_params.FlamingoNXtArDoc;
      CFlamingoNXtArView view = doc.NewFlamingoNXtArView(null, render_params.RenderOn3dmView, render_params.RenderImageSize,
        render_params.RenderQuick, render_params.RenderRhinoView, doc.PerspectiveProjection);
      render_params.FlamingoNXtArView = view;
      render_params.StopRendering += b => StopRendering();
      m_ViewWnd = new CFlamingoNXtRenderViewWnd(render_params);
      m_ViewWnd.Show(RhUtil.RhinoApp().MainWnd());
      if (null == view)
        return;
      view.RaytraceNotify += OnRaytraceNotify;
      doc.Prep();
      render_params.StartRaytracingDateTime = DateTime.Now;
      // Set before the start: a quick raytrace can end (and clear it) before StartRaytracing returns.
      CFlamingoNXtRhinoSdkRenderParams.ContinueModal = true;
      if (view.StartRaytracing(false) <= 0)
        CFlamingoNXtRhinoSdkRenderParams.ContinueModal = false;
    }

    public CFlamingoNXtRenderViewWnd RenderViewWnd { get { return m_ViewWnd; } }

    /// <summary>Redraws the window now and then; the render ends with the pass or at a constraint.</summary>
    private int OnRaytraceNotify(MArRaytraceNotify notify)
    {
      bool bEnd = (int)MArRaytraceNotify.EActionType.eCompletedPass == notify.Action || m_RenderParams.FlamingoNXtArView.RenderConstraintReached;
      if (bEnd || notify.Elapsed - m_uLastRedraw >= Util.AppSettings.RenderDisplayRefreshRate)
      {
        m_uLastRedraw = notify.Elapsed;
        m_RenderParams.InvokeRedrawRenderDisplay(true);
      }
      if (bEnd)
        CFlamingoNXtRhinoSdkRenderParams.ContinueModal = false;
      return 1;
    }

    /// <summary>Stops the raytrace and ends the render loop; the window keeps the image.</summary>
    public void StopRendering()
    {
      CFlamingoNXtArView view = m_RenderParams.FlamingoNXtArView;
      if (null != view && view.IsRaytracing)
        view.StopRaytracing();
      CFlamingoNXtRhinoSdkRenderParams.ContinueModal = false;
      m_RenderParams.InvokeRedrawRenderDisplay(true);
    }
  }

  /// <summary>The plug-in's render window: the image of a render, which Save As writes to a file.</summary>
  public class CFlamingoNXtRenderViewWnd : Form
  {
    public CFlamingoNXtRenderViewWnd(CFlamingoNXtRhinoSdkRenderParams render_params)
    {
      RenderParams = render_params;
      Text = Localization.LocalizeString("Render", 1302);
      RenderDisplay = new FlamingoNXtRenderDisplay { Dock = DockStyle.Fill };
      ToolStrip tools = new ToolStrip { Dock = DockStyle.Top };
      tools.Items.Add(Localization.LocalizeString("Save As...", 1306), null, (s, e) => SaveAs());
      Controls.Add(RenderDisplay);
      Controls.Add(tools);
      ClientSize = new Size(render_params.RenderImageSize.Width, render_params.RenderImageSize.Height + tools.Height);
      render_params.OnRedrawRenderDisplay += RedrawRenderDisplay;
    }

    public CFlamingoNXtRhinoSdkRenderParams RenderParams { get; private set; }
    public FlamingoNXtRenderDisplay RenderDisplay { get; private set; }

    /// <summary>Shows the view's image again; from any thread.</summary>
    public void RedrawRenderDisplay(bool bUpdateImageBuffer)
    {
      if (IsDisposed || !IsHandleCreated)
        return;
      if (InvokeRequired)
      {
        BeginInvoke((MethodInvoker)delegate { RedrawRenderDisplay(bUpdateImageBuffer); });
        return;
      }
      long[] histogram = null;
      CFlamingoNXtArView view = RenderParams.FlamingoNXtArView;
      if (null != view && bUpdateImageBuffer)
        RenderDisplay.SetImage(view.MakeBitmapEx(false, ref histogram));
    }

    /// <summary>Saves the image, with the alpha channel when the plug-in's setting asks, after the document's post-processing.</summary>
    public bool SaveRenderImage(string filename)
    {
      if (null == RenderParams.FlamingoNXtArView)
        return false;
      using (PostProcess.PostProcessList list = new PostProcess.PostProcessList())
      {
        list.Image = new RDKImage(RenderParams.FlamingoNXtArView, this, RenderParams, CFlamingoNXtRenderFrame.m_bSaveRenderImageAsIncludeAlpha);
        if (null != RenderParams.FlamingoNXtArDoc)
          list.CopyFrom(RenderParams.FlamingoNXtArDoc.PostProcessListTable.Current);
        list.ProcessImage();
        Util.SaveBitmap(list.Image.Bitmap, filename);
      }
      return true;
    }

    private void SaveAs()
    {
      using (SaveFileDialog dlg = new SaveFileDialog { Filter = "PNG (*.png)|*.png|Bitmap (*.bmp)|*.bmp|JPEG (*.jpg)|*.jpg" })
      {
        if (DialogResult.OK == dlg.ShowDialog(this))
          SaveRenderImage(dlg.FileName);
      }
    }

    /// <summary>Closing the window stops its render.</summary>
    protected override void OnFormClosing(FormClosingEventArgs e)
    {
      base.OnFormClosing(e);
      RenderParams.OnRedrawRenderDisplay -= RedrawRenderDisplay;
      RenderParams.InvokeStopRendering(false);
    }
  }

  /// <summary>Draws the render's image over its whole client area; points can be picked on it.</summary>
  public class FlamingoNXtRenderDisplay : Control
  {
    private Bitmap m_Image;
    private Point? m_PickDown, m_PickUp;
    private bool m_bPicking;

    public FlamingoNXtRenderDisplay()
    {
      SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
      BackColor = Color.Black;
    }

    /// <summary>Set to save the images composited with wires in debug files.</summary>
    public static bool CreateDebugCompositeBitmaps { get; set; }

    public Bitmap Image { get { return m_Image; } }

    /// <summary>Shows the bitmap (the display owns it from now on).</summary>
    public void SetImage(Bitmap bitmap)
    {
      if (null == bitmap)
        return;
      if (null != m_Image)
        m_Image.Dispose();
      m_Image = bitmap;
      Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      if (null != m_Image)
        e.Graphics.DrawImage(m_Image, ClientRectangle);
    }

    public DialogResult PickPointOnImage(Control parent, out PointF result, string prompt, Cursor cursor)
    {
      Rectangle r;
      PointF p;
      return Pick(false, out r, out result, out p, prompt, cursor);
    }

    public DialogResult PickRectangleOnImage(Control parent, out Rectangle pickedWindowRectangle, out PointF pointOnImage1, out PointF pointOnImage2, string prompt, Cursor cursor)
    {
      return Pick(true, out pickedWindowRectangle, out pointOnImage1, out pointOnImage2, prompt, cursor);
    }

    /// <summary>Waits for a click (or a drag for a rectangle) on the image; Escape or closing aborts.</summary>
    private DialogResult Pick(bool bRectangle, out Rectangle rect, out PointF p1, out PointF p2, string prompt, Cursor cursor)
    {
      rect = Rectangle.Empty;
      p1 = p2 = PointF.Empty;
      if (null == m_Image)
        return DialogResult.Abort;
      Cursor old = Cursor;
      Cursor = cursor ?? Cursors.Cross;
      RhUtil.RhinoApp().SetCommandPrompt(prompt);
      m_PickDown = m_PickUp = null;
      m_bPicking = true;
      Focus();
      while (m_bPicking && !IsDisposed && null == m_PickUp)
      {
        Application.DoEvents();
        Thread.Sleep(10);
      }
      m_bPicking = false;
      if (IsDisposed)
        return DialogResult.Abort;
      Cursor = old;
      if (null == m_PickUp)
        return DialogResult.Cancel;
      Point a = bRectangle ? m_PickDown ?? m_PickUp.Value : m_PickUp.Value, b = m_PickUp.Value;
      rect = Rectangle.FromLTRB(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Max(a.X, b.X), Math.Max(a.Y, b.Y));
      p1 = OnImage(a);
      p2 = OnImage(b);
      return DialogResult.OK;
    }

    private PointF OnImage(Point p)
    {
      return new PointF(p.X * (float)m_Image.Width / Math.Max(1, ClientSize.Width), p.Y * (float)m_Image.Height / Math.Max(1, ClientSize.Height));
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
      if (m_bPicking)
        m_PickDown = e.Location;
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
      if (m_bPicking)
        m_PickUp = e.Location;
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      base.OnKeyDown(e);
      if (Keys.Escape == e.KeyCode)
        m_bPicking = false;
    }
  }
}
