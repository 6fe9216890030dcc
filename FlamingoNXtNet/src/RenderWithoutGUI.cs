using System;
using System.Collections.Generic;
using MIROZO.OpenNURBS;
using MIROZO.Rhino;
using ArNxtToolkit;


namespace FlamingoNXtNet
{
    /// <summary>
    /// Runs a Flamingo nXt raytrace without the normal render window. Call
    /// CreateFlamingoRenderMeshesLightsAndMaterials first to build m_RenderParams, then RenderView
    /// to raytrace and post-process. After that, SaveRenderImageAs or one of the MakeRhinoDib
    /// methods reads the result. Dispose releases the params, the status form and the post-process
    /// list.
    /// </summary>
    public class RenderWithoutGUI : IDisposable
    {
        /// <summary>
        /// Owned by this instance and filled by ref in FlamingoNXtRender; ZeroOut is called on it
        /// before it is replaced or dropped.
        /// </summary>
        CFlamingoNXtRhinoSdkRenderParams m_RenderParams = null;
        /// <summary>
        /// Created by RenderView only when nobody has subscribed to RaytraceNotify; if the user
        /// closes it, the render is stopped.
        /// </summary>
        FlamingoNXtRenderWindowStatusForm m_StatusForm = null;
        /// <summary>
        /// A copy of the document's current post-process list, rebuilt on each RenderView; its
        /// Image holds the final picture that SaveRenderImageAs writes.
        /// </summary>
        protected PostProcess.PostProcessList m_PostProcessList = null;
        /// <summary>
        /// Set by StopRendering and cleared by StartRendering; the notify callback cancels while it
        /// is set, and RenderView then reports failure.
        /// </summary>
        private bool m_bRaytracingStopped = false;


        public RenderWithoutGUI() { }
        /// <summary>
        /// Each step null-checks and then nulls its field, so a second call does nothing more;
        /// clearing m_RaytraceNotify also drops every external subscriber.
        /// </summary>
        public void Dispose()
        {
            CloseStatusForm();
            if (m_RenderParams != null) m_RenderParams.ZeroOut();
            m_RenderParams = null;
            m_RaytraceNotify = null;
            m_StatusForm = null;

            if (m_PostProcessList != null)
            {
                m_PostProcessList.Dispose();
            }
            m_PostProcessList = null;
        }

        /// <summary>
        /// Any earlier params are discarded first, so a null context leaves no params and returns
        /// false. The result is true only when FlamingoNXtRender filled m_RenderParams through its
        /// ref argument.
        /// </summary>
        public bool CreateFlamingoRenderMeshesLightsAndMaterials(MRhinoCommandContext context)
        {
            if (RenderParams != null)
            {
                RenderParams.ZeroOut();
                m_RenderParams = null;
            }
            if (context != null)
            {
                RhUtil.RhinoApp().SetCommandPrompt(UI.Localization.LocalizeString("Creating render meshes and materials", 950));
                // Archiving is switched on only for the duration of the FlamingoNXtRender call and
                // switched off again afterwards.
                Util.Toolkit().Archiving = true;
                CFlamingoNXtRhinoSdkRender.FlamingoNXtRender(CFlamingoNXtNetApp.PlugIn, context, false, null, System.Drawing.Rectangle.Empty, false, ref m_RenderParams);
                Util.Toolkit().Archiving = false;
            }
            return (null != m_RenderParams);
        }
        /// <summary>
        /// Blocks until the raytrace ends. A null view falls back to RenderOn3dmView, iPasses 0
        /// keeps the current pass limit, and a null parent makes Rhino's main window the owner.
        /// Returns false if there are no params, the view is not created, the start fails or the
        /// render was stopped.
        /// </summary>
        public bool RenderView(On3dmView on3dmview, uint iPasses, System.Windows.Forms.Control parent, bool inScriptMode)
        {
            bool bRaytraceOK = false;

            // The FPU call is paired with ON_FPU_AfterSloppyCall at the end; the catch below does
            // not rethrow, so the closing call is still reached after an exception.
            OnUtil.ON_FPU_BeforeSloppyCall();

            try
            {
                if (RenderParams != null)
                {
                    System.Windows.Forms.IWin32Window owner_window = (parent == null) ? RhUtil.RhinoApp().MainWnd() : parent;

                    if (on3dmview == null)
                    {
                        on3dmview = RenderParams.RenderOn3dmView;
                    }
                    RenderParams.FlamingoNXtArDoc.SetViewToRender(on3dmview);
                    // A new render view replaces any earlier one on the params, so each call
                    // renders with fresh view state.
                    RenderParams.FlamingoNXtArView = RenderParams.FlamingoNXtArDoc.NewFlamingoNXtArView(null, on3dmview, RenderParams.RenderImageSize, false, RenderParams.RenderRhinoView, RenderParams.FlamingoNXtArDoc.PerspectiveProjection);
                    bRaytraceOK = (null != RenderParams.FlamingoNXtArView);

                    if (bRaytraceOK)
                    {
                        // The previous list is disposed so its image from an earlier render is not
                        // kept alongside the new one.
                        if (m_PostProcessList != null)
                        {
                            m_PostProcessList.Dispose();
                            m_PostProcessList = null;
                        }
                        if (m_RenderParams != null)
                        {
                            m_PostProcessList = new PostProcess.PostProcessList();
                            PostProcess.PostProcessList currentList = RenderParams.FlamingoNXtArDoc.PostProcessListTable.Current;
                            if (currentList != null)
                            {
                                m_PostProcessList.CopyFrom(currentList);
                            }
                        }
                        // RenderConstraintPasses is set through the type, so a non-zero value also
                        // applies to later renders that pass 0.
                        if (iPasses > 0) CFlamingoNXtArView.RenderConstraintPasses = iPasses;

                        // Subscribing before StartRendering lets the first progress notifications
                        // reach the handler. The removal after the loop works with a new delegate
                        // instance because delegates compare by target and method.
                        RenderParams.FlamingoNXtArView.RaytraceNotify += new CFlamingoNXtArView.RatraceNotifyEvent(FlamingoNXtArView_RaytraceNotify);

                        // The static ContinueModal flag takes the same start result as
                        // bRaytraceOK.
                        CFlamingoNXtRhinoSdkRenderParams.ContinueModal = bRaytraceOK = StartRendering(inScriptMode);

                        // An external RaytraceNotify subscriber replaces the status form as the
                        // progress receiver, so the form is shown only when there is none.
                        if (m_RaytraceNotify == null && m_StatusForm == null)
                        {
                            {
                                m_StatusForm = new FlamingoNXtRenderWindowStatusForm(null, RenderParams);
                                if (m_StatusForm != null)
                                {
                                    m_StatusForm.Text = UI.Localization.LocalizeString("Flamingo nXt Batch Render", 951);
                                    m_StatusForm.Show(owner_window);
                                    if (parent != null)
                                    {
                                        // Centres the form over the parent. For example, a parent
                                        // at X=100 with width 800 and a form of width 300 gives
                                        // 100+400-150=350.
                                        m_StatusForm.Location = new System.Drawing.Point(parent.Location.X + parent.Width / 2 - m_StatusForm.Width / 2, parent.Location.Y + parent.Height / 2 - m_StatusForm.Height / 2);
                                    }
                                }
                            }
                        }

                        // Polls every half second while Rhino keeps processing messages. Hiding or
                        // closing the status form calls StopRendering. The actual cancel happens
                        // when the next notify callback returns 0, and the loop keeps waiting
                        // until IsRaytracing turns false.
                        while (RenderParams.FlamingoNXtArView.IsRaytracing)
                        {
                            RhUtil.RhinoApp().Wait(500);

                            if (m_RaytraceNotify == null && m_StatusForm != null && !m_StatusForm.Visible)
                            {
                                StopRendering();
                            }
                        }
                        RenderParams.FlamingoNXtArView.RaytraceNotify -= new CFlamingoNXtArView.RatraceNotifyEvent(FlamingoNXtArView_RaytraceNotify);

                        // A stopped render counts as a failure even though the raytrace finished,
                        // so no post-processing runs.
                        if (m_bRaytracingStopped)
                        {
                            bRaytraceOK = false;
                        }

                        if (bRaytraceOK)
                        {

                            int w = 0, h = 0;
                            // The 24-bit DIB is only a temporary target for
                            // DisplayRaytracingInDibSection and is disposed immediately. It is
                            // skipped when either dimension is zero.
                            RenderParams.FlamingoNXtArView.Resolution(ref w, ref h);
                            if (w > 0 && h > 0)
                            {
                                MArDibSection TheDibSection = new MArDibSection(w, h, 24);
                                if (TheDibSection != null)
                                {
                                    RenderParams.FlamingoNXtArView.DisplayRaytracingInDibSection(TheDibSection, true);
                                    RenderParams.FlamingoNXtArView.LockToneOp = true;
                                    TheDibSection.Dispose();
                                    TheDibSection = null;
                                }
                            }

                            if (m_PostProcessList != null)
                            {
                                // The post-process image is built from the finished view, and
                                // ProcessImage applies the effects copied from the document's
                                // list.
                                m_PostProcessList.Image = new RDK.RDKImage(RenderParams.FlamingoNXtArView, null, RenderParams, false);
                                m_PostProcessList.ProcessImage();
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are printed and not rethrown; the method returns whatever bRaytraceOK
                // held when the exception occurred.
                Util.PrintExceptionMessage(e);
            }
            // The status form is closed on every path, including after an exception.
            CloseStatusForm();

            OnUtil.ON_FPU_AfterSloppyCall();
            return bRaytraceOK;
        }

        /// <summary>
        /// Clears the stop flag first so that a stop left over from an earlier run cannot cancel
        /// this one. The document is prepped, materials are loaded and the sun is initialised
        /// before StartRaytracing; a result above zero counts as started.
        /// </summary>
        protected bool StartRendering(bool inScriptMode)
        {
            m_bRaytracingStopped = false;
            bool ret = (RenderParams != null && RenderParams.FlamingoNXtArDoc != null && (null != RenderParams.FlamingoNXtArView));
            if (ret)
            {
                RenderParams.FlamingoNXtArDoc.Prep();
                RenderParams.FlamingoNXtArDoc.LoadAllMaterials();
                RenderParams.FlamingoNXtArDoc.Sun.Init();

                ret = (RenderParams.FlamingoNXtArView.StartRaytracing(inScriptMode) > 0);
            }
            return ret;
        }
        /// <summary>
        /// Has no effect unless a raytrace is running; it only sets the flag, and
        /// FlamingoNXtArView_RaytraceNotify turns that flag into a cancel.
        /// </summary>
        public void StopRendering()
        {
            if (RenderParams != null && RenderParams.FlamingoNXtArView != null)
            {
                if (RenderParams.FlamingoNXtArView.IsRaytracing)
                {
                    m_bRaytracingStopped = true;
                }
            }
        }
        /// <summary>
        /// The form is hidden before it is disposed; the method can be called at any time,
        /// including when no form exists.
        /// </summary>
        public void CloseStatusForm()
        {
            if (m_StatusForm != null)
            {
                if (m_StatusForm.Visible)
                {
                    m_StatusForm.Hide();
                }
                m_StatusForm.Dispose();
            }
            m_StatusForm = null;
        }

        /// <summary>
        /// Returning 0 asks the raytracer to cancel and 1 lets it continue. While running, each
        /// notification goes to the external subscribers first and then to the status form.
        /// </summary>
        private int FlamingoNXtArView_RaytraceNotify(MArRaytraceNotify pNotify)
        {
            if (m_bRaytracingStopped)
            {
                return 0; //CANCEL        
            }
            else
            {
                if (m_RaytraceNotify != null)
                {
                    m_RaytraceNotify(pNotify);
                }
                if (m_StatusForm != null)
                {
                    m_StatusForm.RaytraceNotify(pNotify);
                }
                return 1; //OK 
            }
        }

        /// <summary>
        /// True when any of the five document render settings for annotation, curves, isoparms,
        /// mesh edges or points is on. False when the document, its properties or its render
        /// settings are missing.
        /// </summary>
        public bool IncludeWiresOrAnnotation
        {
            get
            {
                bool ret = false;
                if (RenderParams != null && RenderParams.RhinoDoc != null && RenderParams.RhinoDoc.Properties() != null)
                {
                    var RS = RenderParams.RhinoDoc.Properties().RenderSettings();
                    if (RS != null)
                    {
                        ret = RS.m_bRenderAnnotation || RS.m_bRenderCurves || RS.m_bRenderIsoparams || RS.m_bRenderMeshEdges || RS.m_bRenderPoints;
                    }
                }
                return ret;
            }
        }
        /// <summary>
        /// Needs a successful RenderView first, because m_PostProcessList must exist. With
        /// bSaveAlpha, the rendered image is swapped out for an alpha bitmap, which is reprocessed
        /// and saved, and then the original is restored. Returns true only if SaveBitmap did not
        /// throw.
        /// </summary>
        public bool SaveRenderImageAs(string filename, bool bSaveAlpha)
        {
            bool bFileWritten = false;
            if (m_PostProcessList != null && RenderParams != null)
            {
                try
                {
                    System.Drawing.Bitmap backup_image = null;
                    if (bSaveAlpha)
                    {
                        long[] masks = null;
                        // MakeBitmapEx is called with true to request an alpha channel; if it
                        // yields null, the user is told and the image without alpha is saved
                        // instead.
                        var alpha_dib = RenderParams.FlamingoNXtArView.MakeBitmapEx(true, ref masks);
                        if (alpha_dib == null)
                        {
                            System.Windows.Forms.MessageBox.Show(UI.Localization.LocalizeString("Unable to create bitmap with alpha channel to save", this, 1159));
                        }
                        else
                        {
                            // Detach hands back the rendered image so it can be reattached after
                            // saving.
                            backup_image = m_PostProcessList.Image.Detach();
                            m_PostProcessList.Image.Attach(alpha_dib);
                            m_PostProcessList.ProcessImage();
                            alpha_dib = null;
                        }
                    }
                    try
                    {
                        Util.SaveBitmap(m_PostProcessList.Image.Bitmap, filename);
                        bFileWritten = true;
                    }
                    catch (Exception e)
                    {
                        string msg = UI.Localization.LocalizeString("Error saving bitmap ", this, 1160) + filename + "\n";
                        Util.PrintExceptionMessage(e, msg);
                    }

                    // backup_image is set only in the alpha path. Here the alpha version is
                    // detached and disposed, and the rendered image is attached again for later
                    // saves.
                    if (backup_image != null)
                    {
                        var bmp = m_PostProcessList.Image.Detach(); // makes the Flamingo-Rendered image again
                        m_PostProcessList.Image.Attach(backup_image);
                        if (bmp != null)
                        {
                            bmp.Dispose();
                        }
                        bmp = null;
                        backup_image = null;
                    }
                }
                catch (Exception e)
                {
                    string msg = UI.Localization.LocalizeString("Error saving bitmap ", this, 1161) + filename + "\n";
                    Util.PrintExceptionMessage(e, msg);
                }
            }
            return bFileWritten;
        }

        /// <summary>
        /// Makes a DIB from the render view and composites wires or annotation onto it when the
        /// render settings ask for them. On failure, dib is disposed and returned as null.
        /// </summary>
        private bool MakeRhinoDibOld(out MRhinoDib dib, bool b32BitDib)
        {
            dib = new MRhinoDib();
            bool bDibCreated = RenderParams != null && RenderParams.FlamingoNXtArView != null && RenderParams.FlamingoNXtArView.MakeRhinoDib(ref dib, b32BitDib);
            if (bDibCreated && IncludeWiresOrAnnotation)
            {
                MIROZO.UI.MRhinoUiDib image = dib;
                if (image != null)
                {
                    MIROZO.UI.MRhinoUiDib image_alpha = null;
                    MIROZO.UI.MRhinoUiDib image_wires = null;

                    // The wire and alpha DIBs are requested at the same size as the rendered
                    // image, with their settings taken from the document.
                    if (GetWireframeCompositeDIBs(RenderParams.FlamingoNXtArDoc.RhinoDoc, RenderParams.RenderOn3dmView, new 
                    System.Drawing.Size(image.Width(), image.Height()), out image_alpha, out image_wires, true))
                    {
                        CompositeDibs(ref image_alpha, ref image_wires, ref image);

                        // The debug option writes the intermediate DIBs to the desktop; any error
                        // while saving them is ignored.
                        if (FlamingoNXtRenderDisplay.CreateDebugCompositeBitmaps)
                        {
                            try
                            {
                                if (image_alpha != null)
                                {
                                    image_alpha.SaveBmp(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop) + "\\dibAlpha.png");
                                }
                                if (image_wires != null)
                                {
                                    image_wires.SaveBmp(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop) + "\\dibWires.png");
                                }
                                if (dib != null)
                                {
                                    dib.SaveBmp(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop) + "\\dib.png");
                                }
                            }
                            catch { }
                        }
                    }

                    // A garbage collection and finalizer wait are forced only when temporary DIBs
                    // were created and disposed.
                    bool bCleanUpImagesChosen = (image_alpha != null || image_wires != null);
                    if (image_alpha != null)
                    {
                        image_alpha.Dispose();
                        image_alpha = null;
                    }
                    if (image_wires != null)
                    {
                        image_wires.Dispose();
                        image_wires = null;
                    }
                    if (bCleanUpImagesChosen)
                    {
                        System.GC.Collect();
                        System.GC.WaitForPendingFinalizers();
                    }
                }
            }
            if (!bDibCreated)
            {
                if (dib != null)
                {
                    dib.Dispose();

                }
                dib = null;
            }

            return bDibCreated;
        }
        /// <summary>
        /// Passes straight through to RhUtil.RhinoRenderGetWireframeCompositeDIBs.
        /// </summary>
        private bool GetWireframeCompositeDIBs(MIROZO.Rhino.MRhinoDoc doc, IOn3dmView view, System.Drawing.Size size, out MIROZO.UI.MRhinoUiDib alpha_dib,
            out MIROZO.UI.MRhinoUiDib wires_dib, bool bGetRenderSettingsFromDoc)
        {
            return RhUtil.RhinoRenderGetWireframeCompositeDIBs(doc, view, size, out alpha_dib, out wires_dib, bGetRenderSettingsFromDoc);
        }
        /// <summary>
        /// Looks up RhinoRenderDrawWiresInDibEx on RhUtil by reflection and invokes it when it
        /// exists. If the method is absent or throws, bManualComposite stays true and DoComposite
        /// runs instead.
        /// </summary>
        private void CompositeDibs(ref MIROZO.UI.MRhinoUiDib alpha_dib, 
            ref MIROZO.UI.MRhinoUiDib wires_dib, ref MIROZO.UI.MRhinoUiDib output_dib)
        {
            bool bManualComposite = true;
            {
                try
                {
                    System.Type type = typeof(RhUtil);
                    if (null != type)
                    {
                        System.Reflection.MethodInfo mi = type.GetMethod("RhinoRenderDrawWiresInDibEx");
                        if (null != mi)
                        {
                            // Invoke receives the references in an array, so any replacement of an
                            // argument inside the call is not written back to the ref parameters.
                            object[] parms = { alpha_dib, wires_dib, output_dib };
                            mi.Invoke(null, parms);
                            bManualComposite = false;
                        }
                    }
                }
                catch (Exception e)
                {
                    Util.PrintExceptionMessage(e);
                }
            }
            if (bManualComposite)
            {
                DoComposite(ref output_dib, ref alpha_dib, ref wires_dib, 0.55f);
            }
        }

        /// <summary>
        /// Blends per pixel and per channel, using the alpha DIB channel as the weight and leaving
        /// pixels whose average alpha is 0 unchanged. For example, ax=0.5 with tr=0.2 and wr=1.0
        /// gives 0.2*0.5+1.0*0.5=0.6. The alpha value written is 1.0 when the output is deeper than
        /// 24 bits and -1.0 otherwise.
        /// </summary>
        protected void DoComposite(ref MIROZO.UI.MRhinoUiDib output_dib, ref MIROZO.UI.MRhinoUiDib alpha_dib, ref MIROZO.UI.MRhinoUiDib wires_dib, float fBlend)
        {
            float target_alpha_r = (output_dib.ColorDepth() > 24 ? 1.0f : -1.0f);
            for (int y = 0; y < output_dib.Height(); y++)
            {
                for (int x = 0; x < output_dib.Width(); x++)
                {
                    float ax = 0, ay = 0, az = 0, average_alpha = 0;
                    alpha_dib.GetPixel(x, y, ref ax, ref ay, ref az);
                    average_alpha = (ax + ay + az) / 3;
                    if (average_alpha != 0)
                    {
                        float tr = 0,tg = 0,tb = 0,wr = 0,wg = 0,wb = 0;
                        output_dib.GetPixel(x, y, ref tr, ref tg, ref tb);
                        wires_dib.GetPixel(x, y, ref wr, ref wg, ref wb);

                        wr = tr * (1 - ax) + wr * ax;
                        wg = tg * (1 - ay) + wg * ay;
                        wb = tb * (1 - az) + wb * az;
                        output_dib.SetPixel(x, y, wr, wg, wb, target_alpha_r);
                    }
                }
            }
        }

         /// <summary>
         /// Makes a plain DIB from the render view without compositing wires; when creation fails,
         /// the DIB is disposed and dib comes back null.
         /// </summary>
         public bool MakeRhinoDibWorkingButSimple(out MRhinoDib dib, bool b32BitDib)
        {
            dib = null;
            bool bDibCreated = false;
            if (RenderParams != null && RenderParams.FlamingoNXtArView != null)
            {
                dib = new MRhinoDib();
                if (dib != null)
                {
                    bDibCreated = RenderParams.FlamingoNXtArView.MakeRhinoDib(ref dib, b32BitDib);
                    if (!bDibCreated)
                    {
                        dib.Dispose();
                        dib = null;
                    }
                }
            }
            return bDibCreated;
        }



        /// <summary>
        /// Invoked from FlamingoNXtArView_RaytraceNotify; while it is non-null, RenderView creates
        /// no status form and skips the form-closed stop check.
        /// </summary>
        private CFlamingoNXtArView.RatraceNotifyEvent m_RaytraceNotify; // declare a delegate instance
        /// <summary>
        /// Lock-free add/remove: Combine or Remove is retried with CompareExchange until no other
        /// thread changed m_RaytraceNotify in between, so concurrent subscribers are not lost.
        /// </summary>
        public event CFlamingoNXtArView.RatraceNotifyEvent RaytraceNotify 
        {
            add
            {
                CFlamingoNXtArView.RatraceNotifyEvent handler = m_RaytraceNotify;
                CFlamingoNXtArView.RatraceNotifyEvent assumed;

                do
                {
                    assumed = handler;
                    CFlamingoNXtArView.RatraceNotifyEvent updated = (CFlamingoNXtArView.RatraceNotifyEvent)System.Delegate.Combine(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref m_RaytraceNotify, updated, assumed);
                } while (handler != assumed);
            }
            remove
            {
                CFlamingoNXtArView.RatraceNotifyEvent handler = m_RaytraceNotify;
                CFlamingoNXtArView.RatraceNotifyEvent assumed;

                do
                {
                    assumed = handler;
                    // Removing a handler that is not present leaves the delegate unchanged, and
                    // removing the last one leaves null.
                    CFlamingoNXtArView.RatraceNotifyEvent updated = (CFlamingoNXtArView.RatraceNotifyEvent)System.Delegate.Remove(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref m_RaytraceNotify, updated, assumed);
                } while (handler != assumed);
            }
        }

        /// <summary>
        /// True after a stop request during the last render, until the next StartRendering clears
        /// it.
        /// </summary>
        public bool RaytraceStopped { get { return m_bRaytracingStopped; } }

        /// <summary>
        /// Null until CreateFlamingoRenderMeshesLightsAndMaterials succeeds, and null again after
        /// Dispose.
        /// </summary>
        public CFlamingoNXtRhinoSdkRenderParams RenderParams { get { return m_RenderParams; } }


    }
}
