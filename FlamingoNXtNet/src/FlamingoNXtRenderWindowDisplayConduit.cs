/*
 * Shows a Flamingo raytrace in a Rhino viewport while it runs. The constructor creates a
 * CFlamingoNXtArView from the render parameters and subscribes to its raytrace notifications and
 * to the parameters' redraw and stop events. StartRenderingInWindow enables the conduit, starts
 * raytracing and allocates a DIB section. Each progress or completed-pass notification copies the
 * current image into that DIB section and redraws the view. ExecConduit then copies the DIB pixels
 * inside the render window rectangle into the viewport frame buffer. StopRendering halts
 * raytracing, posts a cancel message to the main window when needed, and closes the status form.
 */
using System;
using MIROZO.UI;
using MIROZO.OpenNURBS;
using MIROZO.Rhino;
using ArNxtToolkit;
using System.Drawing;
using System.Windows.Forms;
using FlamingoNXtNetInteropServices;
using NativeMethods = FlamingoNXtNetInteropServices.NativeMethods;
using FlamingoNXtNet.UI;

namespace FlamingoNXtNet
{
    public class FlamingoNXtRenderWindowDisplayConduit : MRhinoDisplayConduit
    {
        #region Member Variables
        /// <summary>
        /// Stays true until the first progress notification, so that first notification refreshes
        /// the display whatever the refresh rate.
        /// </summary>
        protected bool m_bInitialUpdate = true;
        /// <summary>
        /// Elapsed value of the last refresh, where 0 means no refresh has happened yet.
        /// </summary>
        private uint m_nUpdateElapsed = 0;
        private MArRaytraceNotify m_Notify = null;
        private FlamingoNXtRenderWindowStatusForm m_StatusForm = null;
        /// <summary>
        /// True while raytracing runs. It keeps StartRenderingInWindow from starting twice.
        /// </summary>
        private bool m_bStartRaytracing = false;
        /// <summary>
        /// Ensures the cancel message is posted at most once.
        /// </summary>
        protected bool m_bPostEscapeKey = true;
        /// <summary>
        /// Cleared the first time StopRendering finds raytracing running, after which later calls
        /// do nothing.
        /// </summary>
        protected bool m_bStopRendering = true;
        protected Font m_Font = null;



        protected CFlamingoNXtRhinoSdkRender m_FlamingoSdkRender = null;
        protected MArDibSection m_ArDibSection = null;
        #endregion

        #region Construction / Destruction
        public FlamingoNXtRenderWindowDisplayConduit(CFlamingoNXtRhinoSdkRender sdkRender)
            : base(new MSupportChannels(MSupportChannels.SC_ALL_CHANNELS), false)
        {
            m_FlamingoSdkRender = sdkRender;
            // RenderParams reads through m_FlamingoSdkRender, so that field must be assigned
            // before this check.
            if (null == m_FlamingoSdkRender || null == m_FlamingoSdkRender.RenderParams || null == RenderParams.FlamingoNXtArDoc)
            {
                throw new Exception(Localization.LocalizeString("FlamingoNXtRenderWindowDisplayConduit must be constructed with a valid CFlamingoNXtRhinoSdkRender object", 641));
            }

            RenderParams.FlamingoNXtArView = RenderParams.FlamingoNXtArDoc.NewFlamingoNXtArView(null, RenderParams.RenderOn3dmView,
                                                    RenderParams.RenderImageSize, RenderParams.RenderQuick, RenderParams.RenderRhinoView,
                                                    RenderParams.FlamingoNXtArDoc.PerspectiveProjection);
            if (null != RenderParams.FlamingoNXtArView)
            {
                RenderParams.FlamingoNXtArView.RaytraceNotify += new CFlamingoNXtArView.RatraceNotifyEvent(FlnXtArView_RaytraceNotify);
            }
            RenderParams.OnRedrawRenderDisplay += new CFlamingoNXtRhinoSdkRenderParams.RedrawRenderDisplayEvent(RedrawRenderWindow);
            RenderParams.StopRendering += new CFlamingoNXtRhinoSdkRenderParams.StopRenderingEvent(StopRendering);
        }

        /// <summary>
        /// Copies each notification into the reused m_Notify, passes it to the status form, and
        /// refreshes the image only on progress or completed-pass actions. It returns 1 on every
        /// path.
        /// </summary>
        private int FlnXtArView_RaytraceNotify(MArRaytraceNotify pNotify)
        {
            if (null == m_Notify)
            {
                m_Notify = new MArRaytraceNotify();
            }
            if (null != m_Notify)
            {
                m_Notify.CopyFrom(pNotify);
            }

            if (null != m_StatusForm)
            {
                m_StatusForm.RaytraceNotify(m_Notify);
            }

            if (null != m_Notify)
            {
                switch (m_Notify.Action)
                {
                case (int)MArRaytraceNotify.EActionType.eProgress:
                    if (0u == m_nUpdateElapsed)
                    {
                        m_nUpdateElapsed = m_Notify.Elapsed;
                    }
                    // Throttle example: with a rate of 500 and the last refresh at 1000, a
                    // progress notice at 1300 is skipped, while one at 1500 refreshes.
                    if (m_Notify.Elapsed - m_nUpdateElapsed < Util.AppSettings.RenderDisplayRefreshRate && false == m_bInitialUpdate)
                    {
                        return 1;
                    }
                    m_bInitialUpdate = false;
                    m_nUpdateElapsed = m_Notify.Elapsed;
                    UpdateDibSection();
                    break;
                
                // A completed pass always refreshes and bypasses the throttle.
                case (int)MArRaytraceNotify.EActionType.eCompletedPass:
                    m_nUpdateElapsed = m_Notify.Elapsed;
                    UpdateDibSection();
                    break;

                default:
                    break;
                }
            }
            return 1;
        }

        /// <summary>
        /// Copies the latest raytrace image into the DIB section once that exists, then redraws the
        /// view in either case.
        /// </summary>
        private void UpdateDibSection()
        {
            if (null != m_ArDibSection)
            {
                RenderParams.FlamingoNXtArView.DisplayRaytracingInDibSection(m_ArDibSection, false);
            }
            RedrawRenderWindow(false);
        }
        #endregion

        #region Operations
        /// <summary>
        /// Returns false without starting when raytracing is already running or no ArView exists. A
        /// status form is created only in interactive mode.
        /// </summary>
        public bool StartRenderingInWindow(MRhinoView view, Rectangle rect)
        {
            if (false == m_bStartRaytracing && null != RenderParams && null != RenderParams.FlamingoNXtArView)
            {
                Enable();
                RedrawRenderWindow(false);

                if (CFlamingoNXtArView.IsInteractive)
                {
                    m_StatusForm = new FlamingoNXtRenderWindowStatusForm(this, null);
                    if (null == m_StatusForm)
                    {
                        return false;
                    }
                }

                RenderParams.FlamingoNXtArDoc.Prep();
                // Any result above 0 counts as started, and ContinueModal is set to match.
                m_bStartRaytracing = RenderParams.FlamingoNXtArView.StartRaytracing(false) > 0;

                RenderParams.StartRaytracingDateTime = DateTime.Now;
                CFlamingoNXtRhinoSdkRenderParams.ContinueModal = m_bStartRaytracing;

                if (m_bStartRaytracing)
                {
                    // The DIB section is sized to the render image, and ExecConduit draws nothing
                    // until it exists.
                    m_ArDibSection = new MArDibSection(RenderParams.RenderImageSize.Width, RenderParams.RenderImageSize.Height, -1);
                    RhUtil.RhinoApp().SetCommandPrompt(Localization.LocalizeString("Press Enter when done", 642));
                    if (null != m_StatusForm)
                    {
                        m_StatusForm.Show(RhUtil.RhinoApp().MainWnd());
                    }
                }
            }
            return m_bStartRaytracing;
        }
        protected void SendCancleMessageToRenderWindowMessageLoop()
        {
            if (m_bPostEscapeKey)
            {
                IWin32Window mainWindow = RhUtil.RhinoApp().MainWnd();
                if (null != mainWindow)
                {
                    IntPtr handle = mainWindow.Handle;
                    if (IntPtr.Zero != handle)
                    {
                        m_bPostEscapeKey = false;
                        // PostMessage queues Rhino's render-frame cancel message and returns at
                        // once, without waiting for it to be handled.
                        NativeMethods.PostMessage(handle, RhUtil.RhinoSdkRenderRenderFrameCancelMsg(), 0, IntPtr.Zero);
                    }
                }
            }
        }
        public void StopRendering(bool bFinishPass)
        {
            if (m_bStopRendering)
            {
                if (m_bStartRaytracing)
                {
                    m_bStartRaytracing = false;
                    m_bStopRendering = false;
                    RenderParams.FlamingoNXtArView.StopRaytracing();
                }
                // The cancel message is sent only for renders in a window that are not
                // render-window renders.
                if (false == RenderParams.RenderWindow && RenderParams.RenderInWindow)
                {
                    SendCancleMessageToRenderWindowMessageLoop();
                }

                // Copies the final image and redraws after raytracing stops.
                UpdateDibSection();

                CloseStatusForm();
                CFlamingoNXtRhinoSdkRenderParams.ContinueModal = false;
            }
        }
        public void CloseStatusForm()
        {
            if (null != m_StatusForm)
            {
                m_StatusForm.CloseStatusForm();
            }
            m_StatusForm = null;
        }

        /// <summary>
        /// Only asks the render view to redraw. The pixel copy itself happens later in ExecConduit.
        /// </summary>
        public void RedrawRenderWindow(bool bUpdateImageBuffer)
        {
            if (null != RenderParams)   // other checks performed in rhino code call
            {
                RenderParams.RenderRhinoView.Redraw(0);
            }
        }

        /// <summary>
        /// Acts only in the post-process frame buffer channel, and only for the viewport whose id
        /// matches ViewportID. Every path returns true.
        /// </summary>
        public override bool ExecConduit(ref MRhinoDisplayPipeline pipeline, uint channel, ref bool terminate)
        {
            if (MSupportChannels.SC_POSTPROCESSFRAMEBUFFER != channel)
            {
                return true;
            }
            CFlamingoNXtRhinoSdkRenderParams renderParams = RenderParams;
            if (null == renderParams)
            {
                return true;
            }
            bool bRetCode = true;
            if (pipeline.GetRhinoVP().ViewportId() != renderParams.ViewportID)
            {
                bRetCode = true;
            }
            else if (null == m_pChannelAttrs || null == m_pChannelAttrs.m_pFrameBuffer)
            {
                bRetCode = true;
            }
            else if (null != m_ArDibSection)
            {
                // Visits the frame buffer pixels, replaces those inside the render window
                // rectangle with DIB section pixels, and marks the buffer as modified.
                RenderWindowDibIt rit = new RenderWindowDibIt(m_ArDibSection, renderParams.RenderWindowRect, m_pChannelAttrs.m_pFrameBuffer);
                rit.Iterate();
                m_pChannelAttrs.m_bFrameBufferModified = true;
            }
            renderParams = null;
            return bRetCode;
        }

        #endregion

        #region Properties

        public CFlamingoNXtRhinoSdkRenderParams RenderParams
        {
            get
            {
                if (null != m_FlamingoSdkRender)
                {
                    return m_FlamingoSdkRender.RenderParams;
                }
                return null;
            }
        }
        #endregion

        #region RenderWindowDibIt
        internal class RenderWindowDibIt : MRhinoUiDibTrueColorIterator
        {
            protected MArDibSection m_DibSection;
            readonly int PixelSize;
            unsafe byte* m_dib_section_bits;
            private int m_t;
            private int m_l;
            private int m_b;
            private int m_r;
            public unsafe RenderWindowDibIt(MArDibSection dibSection, Rectangle rWindow, MRhinoUiDib dib)
                : base(dib)
            {
                m_DibSection = dibSection;
                // Bytes per pixel come from row length over width. For example, a Linelen of 2400
                // with a width of 800 gives 3.
                PixelSize = m_DibSection.Linelen / m_DibSection.Width;
                m_dib_section_bits = (byte*)m_DibSection.Bits.ToPointer();
                m_l = rWindow.Left;
                m_r = rWindow.Right;
                // Top and bottom are flipped because the viewport buffer rows run bottom-up; e.g.
                // height 600 and rectangle top 100, bottom 300 give rows 300 to 499.
                m_t = dib.Height() - rWindow.Bottom;
                m_b = dib.Height() - rWindow.Top;
            }
            /// <summary>
            /// Reads the bytes in blue, green, red order and always reports alpha as 255.
            /// Coordinates outside the DIB section return false with black.
            /// </summary>
            private unsafe bool GetDibSectionPixel(int x, int y, out byte r, out byte g, out byte b, out byte a)
            {
                b = 0;
                g = 0;
                r = 0;
                a = 255;

                if (x < 0 || x >= m_DibSection.Width || y < 0 || y >= m_DibSection.Height)
                {
                    return false;
                }

                byte *pDspPixel = m_dib_section_bits + y * m_DibSection.Linelen + x * PixelSize;
                r = *(pDspPixel + 2);
                g = *(pDspPixel + 1);
                b = *pDspPixel;

                return true;
            }
            /// <summary>
            /// Left and top bounds are inclusive, right and bottom exclusive. Pixels outside them,
            /// or outside the DIB section, keep their frame buffer colour.
            /// </summary>
            protected override void ProcessPixel(int x, int y, ref byte r, ref byte g, ref byte b, ref byte a)
            {
                if (x >= m_l && x < m_r && y >= m_t && y < m_b)
                {
                    byte rr, gg, bb, aa;
                    if (GetDibSectionPixel(x, y, out rr, out gg, out bb, out aa))
                    {
                        r = rr;
                        g = gg;
                        b = bb;
                        a = aa;
                    }
                }
            }
        }
        #endregion
    }
}
