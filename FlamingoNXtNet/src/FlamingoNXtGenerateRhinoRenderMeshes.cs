/*
 * Runs on a BackgroundWorker thread while a modal progress form blocks the caller. The worker
 * collects the document's visible objects that have usable bounding boxes, makes sure each has
 * render meshes, and adds the document's lights to the CFlamingoNXtArDoc scene. Generate turns
 * autosave off, arms an Escape-key hook, starts the worker and shows the form. When OnDoWork
 * finishes, it closes the form through Invoke, and that lets ShowDialog return. A cancel can come
 * from the hook, from closing the form early, or from CancelAsync, and these are polled through
 * EscapeKeyPressed and CancellationPending. Generate returns the number of kept objects, -100 when
 * cancelled by Escape or an early close, or -200 when an exception is caught before the worker
 * finishes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using MIROZO.OpenNURBS;
using MIROZO.Rhino;
using System.Windows.Forms;
using FlamingoNXtNet.UI;

namespace FlamingoNXtNet
{
    public class FlamingoNXtGenerateRhinoRenderMeshes : BackgroundWorker
    {
        #region Member Variables
        /// <summary>
        /// Progress dialog that Generate shows modally. It is set to null when it closes, so
        /// DisplayMessage and OnDoWork can tell that it is gone.
        /// </summary>
        private FlamingoNXtMeshingProgressForm      m_CancelForm = null;
        /// <summary>
        /// OnDoWork sets this once all its work is done, just before it closes the form.
        /// CancelForm_Closed and the exception path in Generate read it to tell a finished run from
        /// an interrupted one.
        /// </summary>
        private bool                                m_bThreadProcDone = false;
        protected delegate void                     CloseProcessingFormDelegate();
        /// <summary>
        /// Objects kept for rendering. The list is cleared at the start of each Generate, and its
        /// count is Generate's normal result.
        /// </summary>
        private List<MRhinoObject>                  m_RenderMeshObjects = new List<MRhinoObject>();
        private MRhinoDoc                           m_doc = null;
        private CFlamingoNXtArDoc                   m_ar_doc = null;
        private IOnMeshParameters                   m_RenderMeshSettings = null;
        private FlamingoNXtEscapeKeyDownHook        m_EscapeKeyDownHook = null;
        /// <summary>
        /// Sticky cancel flag, set by the hook or by an early form close. Once set, it stays set
        /// until the next Generate resets it.
        /// </summary>
        private bool                                m_bEscapeKeyPressed = false;

        /// <summary>
        /// Raised on the worker thread for each object that ends up with at least one render mesh,
        /// with that object's mesh count.
        /// </summary>
        public delegate void ObjectMeshedEvent(FlamingoNXtGenerateRhinoRenderMeshes sender, MRhinoObject obj, int iMeshCount);
        /// <summary>
        /// Raised on the worker thread after lights are added, unless Escape was pressed.
        /// </summary>
        public delegate void WorkerThreadCompletedEvent(FlamingoNXtGenerateRhinoRenderMeshes sender);

        #endregion

        #region Construction / Destruction
        public FlamingoNXtGenerateRhinoRenderMeshes()
        {
            // BackgroundWorker only allows CancelAsync when this is true, and Generate's exception
            // path calls CancelAsync.
            WorkerSupportsCancellation = true;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // The hook outlives each Generate call and is reused, so it is released only here.
            if (disposing && m_EscapeKeyDownHook != null)
            {
                m_EscapeKeyDownHook.Dispose();
                m_EscapeKeyDownHook = null;
            }
        }

        #endregion

        #region Operations
        public int Generate(MRhinoDoc doc, CFlamingoNXtArDoc ar_doc)
        {
            bool autosave = false;
            bool bFailed = false;
            MRhinoAppFileSettings saveFileSettings = null;
            MRhinoAppFileSettings fileSettings = null;
            autosave = RhUtil.RhinoApp().AppSettings().FileSettings().m_autosave;
            // Autosave is switched off while meshing runs. It is switched back on after the
            // try/catch, so it is restored even when an exception is caught.
            if (autosave)
            {
                saveFileSettings = new MRhinoAppFileSettings(RhUtil.RhinoApp().AppSettings().FileSettings());
                saveFileSettings.m_autosave = false;
                RhUtil.RhinoApp().AppSettings().SetFileSettings(saveFileSettings);
                saveFileSettings.Dispose();
                saveFileSettings = null;
            }
            try
            {
                m_bEscapeKeyPressed = false;
                m_bThreadProcDone = false;

                // The hook is created once and reused by later calls. Its flag is reset so that an
                // Escape from an earlier run does not cancel this one.
                if (null == m_EscapeKeyDownHook)
                {
                    m_EscapeKeyDownHook = new FlamingoNXtEscapeKeyDownHook();
                }
                if (null != m_EscapeKeyDownHook)
                {
                    m_EscapeKeyDownHook.EscapeKeyPressed = false;
                    m_EscapeKeyDownHook.Enable();
                }

                m_RenderMeshObjects.Clear();

                m_doc = doc;
                m_ar_doc = ar_doc;

                // Without both documents no worker starts and no form is shown, and the result is
                // the count of the freshly cleared list, 0.
                if (null != m_doc && null != m_ar_doc)
                {
                    m_CancelForm = new FlamingoNXtMeshingProgressForm();
                    // Closed is subscribed before the worker starts, so a user who closes the form
                    // early is recorded as cancelling.
                    m_CancelForm.Closed += new EventHandler(CancelForm_Closed);
                    RunWorkerAsync();
                    // ShowDialog blocks this thread until the form closes, either by the user or
                    // by OnDoWork through Invoke, while the worker runs in the background.
                    m_CancelForm.ShowDialog(RhUtil.RhinoApp().MainWnd());
                }
                if (null != m_EscapeKeyDownHook)
                {
                    m_EscapeKeyDownHook.Disable();
                }
            }
            catch (Exception ex)
            {
                Util.DisplayExceptionMessageBox(ex, null, Localization.LocalizeString("Flamingo generate render meshes general exception", 637));
                // A worker that has not finished is cancelled; -200 is returned below, once the
                // hook is disabled and autosave restored.
                if (false == m_bThreadProcDone)
                {
                    CancelAsync();
                    bFailed = true;
                }
                if (null != m_EscapeKeyDownHook)
                {
                    m_EscapeKeyDownHook.Disable();
                }
            }

            if (autosave)
            {
                fileSettings = new MRhinoAppFileSettings(RhUtil.RhinoApp().AppSettings().FileSettings());
                fileSettings.m_autosave = true;
                RhUtil.RhinoApp().AppSettings().SetFileSettings(fileSettings);
                fileSettings.Dispose();
                fileSettings = null;
            }

            // An exception takes precedence over Escape. For example, 37 kept objects and no
            // Escape return 37.
            if (bFailed) return -200;
            if (false == EscapeKeyPressed) return m_RenderMeshObjects.Count;
            else return -100;
        }
        /// <summary>
        /// Runs on the UI thread when the dialog closes. If the worker has not finished, the close
        /// counts as a cancel, and OnDoWork picks it up through EscapeKeyPressed.
        /// </summary>
        private void CancelForm_Closed(object sender, EventArgs e)
        {
            m_CancelForm = null;
            if (false == m_bThreadProcDone)
            {
                m_bEscapeKeyPressed = true;
            }
        }

        /// <summary>
        /// Returns true only when the bounding box is valid and every min and max coordinate is at
        /// or above -1.0e300. Otherwise it returns false.
        /// </summary>
        protected bool IsGoodObject(MRhinoObject obj)
        {
            OnBoundingBox bbox = obj.BoundingBox();
            if (true == bbox.IsValid())
            {
                On3dPoint min = bbox.Min();
                On3dPoint max = bbox.Max();
                // Ray tracing is not interested in annotation objects which will have 
                // invalid bounding boxes with really large coordinate values.
                if (min.x >= -1.0e300 && min.y >= -1.0e300 && min.z >= -1.0e300 &&
                    max.x >= -1.0e300 && max.y >= -1.0e300 && max.z >= -1.0e300)
                {
                    return true;
                }
            }
            return false;

        }
        /// <summary>
        /// Worker-thread body in three stages. It gathers candidate objects, meshes them while
        /// reporting progress, then adds lights, checking for cancellation between items in each
        /// stage.
        /// </summary>
        protected override void OnDoWork(DoWorkEventArgs e)
        {
            if (m_doc != null)
            {
                if (m_ar_doc != null)
                {
                    // Copies LightGuidNumLightingChannels into NumLightingChannels before any
                    // lights are added further down.
                    m_ar_doc.NumLightingChannels = m_ar_doc.LightGuidNumLightingChannels;
                }
                DisplayMessage(Localization.LocalizeString("Building mesh object list", 638), -1);

                m_RenderMeshSettings = m_doc.Properties().RenderMeshSettings();

                // The iteration covers normal and locked objects, in both the active and the
                // reference categories.
                MRhinoObjectIterator it = new MRhinoObjectIterator(m_doc, IRhinoObjectIterator.object_state.normal_or_locked_objects, IRhinoObjectIterator.object_category.active_and_reference_objects);
                if (null != it)
                {
                    List<MRhinoObject> renderObjects = new List<MRhinoObject>(100);

                    // Gather list of rhino objects to render first
                    foreach (MRhinoObject obj in it)
                    {
                        // Escape stops the gathering with a partial list, and the meshing stage
                        // below is then skipped altogether.
                        if (EscapeKeyPressed)
                        {
                            break;
                        }

                        if (obj.IsVisible() && IsGoodObject(obj))
                        {
                            renderObjects.Add(obj);
                        }
                    }

                    if (false == EscapeKeyPressed && false == CancellationPending)
                    {
                        string generatingRenderMeshes = Localization.LocalizeString("Generating render meshes", 639);
                        DisplayMessage(generatingRenderMeshes, 0);

                        // Progress is reported about every 5%. For example, 200 objects give an
                        // increment of 10, so updates come at ii 0, 10, 20 with 0%, 5%, 10%. Fewer
                        // than 20 objects give an increment of 0, and then there are no
                        // intermediate updates.
                        int increment = renderObjects.Count / 20;
                        for (int ii = 0; false == EscapeKeyPressed && false == CancellationPending && ii < renderObjects.Count; ++ii)
                        {
                            if (increment > 0 && 0 == ii % increment)
                            {
                                DisplayMessage(generatingRenderMeshes, (int)((float)ii / renderObjects.Count * 100.0));
                            }
                            MRhinoObject obj = renderObjects[ii];
                            // A meshable object reuses its existing render meshes and creates them
                            // only when it has none. If it still has none afterwards, it is
                            // disposed and left out.
                            if (obj.IsMeshable(IOn.mesh_type.render_mesh))
                            {
                                int nMeshCount = obj.MeshCount(IOn.mesh_type.render_mesh, m_RenderMeshSettings);
                                if (nMeshCount < 1)
                                {
                                    nMeshCount = obj.CreateMeshes(IOn.mesh_type.render_mesh, m_RenderMeshSettings);
                                }
                                if (nMeshCount > 0)
                                {
                                    m_RenderMeshObjects.Add(obj);
                                    if (null != ObjectMeshed)
                                    {
                                        ObjectMeshed(this, obj, nMeshCount);
                                    }
                                }
                                else
                                {
                                    obj.Dispose(); obj = null;
                                }
                            }
                            else if (Util.ObjectIsRenderable(obj))
                            {
                                m_RenderMeshObjects.Add(obj);
                            }
                            else
                            {
                                obj.Dispose(); obj = null;
                            }
                        }
                        renderObjects = null;

                        // Only Escape is checked here, so a stop that comes only from CancelAsync
                        // still reports 100%.
                        if (false == EscapeKeyPressed)
                        {
                            DisplayMessage(generatingRenderMeshes, 100);
                        }
                        else
                        {
                            DisplayMessage(Localization.LocalizeString("Canceling...", 640), -1);
                        }
                    }
                    it.Dispose(); it = null;
                }

                // Lights are added even when the meshing stage was skipped by a cancel during
                // gathering, as long as neither cancel condition holds by this loop. Deleted
                // lights are skipped, and hidden lights are added only when the document's render
                // settings allow them.
                bool bUseHiddenLights = m_doc.Properties().RenderSettings().m_bUseHiddenLights;
                int nLightCount = m_doc.m_light_table.LightCount();
                for (int i = 0; false == EscapeKeyPressed && false == CancellationPending && i < nLightCount; ++i)
                {
                    IRhinoLight light = m_doc.m_light_table[i];
                    if (null != light)
                    {
                        if (false == light.IsDeleted())
                        {
                            if (light.IsVisible() || bUseHiddenLights)
                            {
                                m_ar_doc.AddLightToScene(light);
                            }
                        }
                    }
                    light = null;
                }
                // Clears the progress text from the command prompt.
                RhUtil.RhinoApp().SetCommandPrompt(null);
                if (false == EscapeKeyPressed && null != WorkerThreadCompleted)
                {
                    WorkerThreadCompleted(this);
                }
                // The run is marked done and the Closed handler removed before closing, so this
                // close is not counted as a user cancel.
                m_bThreadProcDone = true;
                if (null != m_CancelForm)
                {
                    m_CancelForm.Closed -= new EventHandler(CancelForm_Closed);
                    CloseProcessingFormDelegate closeForm = new CloseProcessingFormDelegate(CloseProcessingForm);
                    // The form belongs to the UI thread, so it is closed through Invoke, and that
                    // close lets ShowDialog in Generate return.
                    m_CancelForm.Invoke(closeForm);
                }
            }
        }
        /// <summary>
        /// m_CancelForm is cleared before Close, so DisplayMessage stops updating the form once
        /// closing starts.
        /// </summary>
        protected void CloseProcessingForm()
        {
            if (null != m_CancelForm)
            {
                FlamingoNXtMeshingProgressForm closeMeForm = m_CancelForm;
                m_CancelForm = null;
                closeMeForm.Close();
            }
        }
        /// <summary>
        /// An iPos below 1, as with -1 or 0, shows the bare message. Otherwise a percent is
        /// appended, so ("Generating render meshes", 45) shows "Generating render meshes 45%". The
        /// same text and position go to the progress form when it is open.
        /// </summary>
        public void DisplayMessage(string sMsg, int iPos)
        {
            string sMsgWithPercent = String.Format("{0} {1}%", sMsg, iPos);
            RhUtil.RhinoApp().SetCommandPrompt(iPos < 1 ? sMsg : sMsgWithPercent);

            if (null != m_CancelForm)
            {
                m_CancelForm.SetProgress(iPos < 1 ? sMsg : sMsgWithPercent, iPos);
            }
        }
        #endregion

        #region Events
        public event ObjectMeshedEvent ObjectMeshed;

        public event WorkerThreadCompletedEvent WorkerThreadCompleted;
        #endregion

        #region Properties
        /// <summary>
        /// OnDoWork overwrites this with the document's render mesh settings, so a value set
        /// beforehand is replaced when the worker runs.
        /// </summary>
        public IOnMeshParameters RenderMeshSettings
        {
            get { return m_RenderMeshSettings; }
            set { m_RenderMeshSettings = value; }
        }
        public List<MRhinoObject> RenderMeshObjects
        {
            get { return m_RenderMeshObjects; }
        }
        /// <summary>
        /// Latches the hook's state into m_bEscapeKeyPressed, so once this returns true it keeps
        /// returning true until Generate resets it.
        /// </summary>
        public bool EscapeKeyPressed
        {
            get
            {
                if (null != m_EscapeKeyDownHook && m_EscapeKeyDownHook.EscapeKeyPressed)
                {
                    m_bEscapeKeyPressed = true;
                }
                return m_bEscapeKeyPressed;
            }
        }
        #endregion
    }
}
