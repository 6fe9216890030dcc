using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using MIROZO.OpenNURBS;
using MIROZO.Rhino;
using ArNxtToolkit;
using FlamingoNXtNet.UI;

namespace FlamingoNXtNet
{
	/// <summary>
	/// Description of CFlamingoNXtRhinoSdkRender.
	/// </summary>
	public class CFlamingoNXtRhinoSdkRender : MRhinoSdkRender
	{
		protected CFlamingoNXtRhinoSdkRenderParams m_RenderParams;
		
		protected bool m_bProcessBlockTable = true;
		
		private bool m_bCalledFromRender;

		protected bool m_bNeedToProcessGeometryTable;
		
		private static bool m_bRenderStarted = false;
		
		private static bool m_bRenderStopped = false;

		internal FlamingoNXtRenderWindowDisplayConduit m_RenderWindowDisplayConduit;
		
		protected CFlamingoNXtRenderFrame m_FlamingoNXtRenderFrame;

		protected List<Guid> m_IRefList = new List<Guid>(10);
		
		protected FlamingoNXtInstObjRecList m_TopLevelInstObjects = new FlamingoNXtInstObjRecList();
		
		private static CFlamingoNXtArView m_ViewRendering;
		
		protected bool m_bBailAfterProcessing;
		
		private bool m_bProcessingSuccessfull;
		
		private int m_iMeshesAdded;
		
		private FlamingoNXtGenerateRhinoRenderMeshes m_GenerateRhinoRenderMeshes;

		/// <summary>
        /// Starts a rendering of the active view without a render window view.
		/// </summary>
        /// <param name="plugin">The reference to the plugin object, namely FlamingoNXtNetPlugIn</param>
        /// <param name="context">The containing context for this rendering</param>
        /// <param name="render_preview">Boolean indicating whether to render the current frame using the preview rendering options.</param>
        /// <returns>Success or failure
        /// enum IRhinoCommand.result</returns>
        public static IRhinoCommand.result FlamingoNXtRender(FlamingoNXtNetPlugIn plugin, IRhinoCommandContext context, bool render_preview)
        {
			return FlamingoNXtRender(plugin, context, render_preview, null, Rectangle.Empty, false);
		}

		/// <summary>
        /// Starts a rendering, optionally into the given render window view. If render_window_view is null a 
		/// CFlamingonXtRhinoSdkRenderCommand is used, otherwise a CFlamingonXtRhinoSdkRenderCommand or 
		/// CFlamingonXtRhinoSdkRenderWindowCommand depending on bInWindow.
		/// </summary>
        /// <param name="plugin">The reference to the plugin object, namely FlamingoNXtNetPlugIn</param>
        /// <param name="context">The containing context for this rendering</param>
        /// <param name="render_preview">Boolean indicating whether to render the current frame using the preview rendering options.</param>
        /// <param name="render_window_view">The view to use for the render window, NULL if this is called from render</param>
        /// <param name="rect">The dimensions of rendered window, if RenderWindow is called via the command interface</param>
        /// <param name="bInWindow">Indicates rendering to the window rather than to a framebuffer window</param>
        /// <returns>Success or failure
        /// enum IRhinoCommand.result</returns>
        public static IRhinoCommand.result FlamingoNXtRender(FlamingoNXtNetPlugIn plugin, IRhinoCommandContext context, bool render_preview, MRhinoView render_window_view, Rectangle rect, bool bInWindow)
		{
			CFlamingoNXtRhinoSdkRenderParams temp = null;
			return FlamingoNXtRender(plugin, context, render_preview, render_window_view, rect, bInWindow, ref temp);
		}
        
        /// <summary>
        /// The result of this method determines whether rendering is automated or
        /// runs inside another command.
        /// </summary>
        /// <param name="context">The containing context for this rendering</param>
        /// <param name="rhinoDoc">The containing Rhino doc</param>
        /// <returns>A valid boolean  
        /// class System.Boolean</returns>
        private static bool IsRhinoScriptCommandRunning(IRhinoCommandContext context, MRhinoDoc rhinoDoc) {
			bool bAutomated = false;

			// InCommand counts running commands, including the one that called this render; a
			// count above 1 means this render is nested inside another command, such as a script,
			// so it is treated as automated.
			int iActiveCommandCount = RhUtil.RhinoApp().InCommand(false);

			CFlamingoNXtArDoc doc = Util.ActiveDoc(ref rhinoDoc);
			if (null != doc)
				bAutomated = doc.AutomateRender.Enabled;

			// Automation enabled on the active document wins even when this render is the only
			// running command.
			return bAutomated || (iActiveCommandCount > 1);
		}
        
        /// <summary>
		/// The result of this method determines whether a RecordAnimation command is running.
		/// </summary>
        /// <returns>A valid boolean  
        /// class System.Boolean</returns>
        public static bool IsRecordAnimationRunning() {
			// The running commands are scanned from the outermost down, so RecordAnimation is
			// found even when it launched this render through a nested command.
			int iActiveCommandCount = RhUtil.RhinoApp().InCommand(false);
			
			for (int i = 0; i < iActiveCommandCount; i++) {
				IRhinoCommand cmd = RhUtil.RhinoApp().RunningCommand(i);
				if (null != cmd) {
					// The comparison ignores case, so "recordanimation" and "RecordAnimation" both
					// match.
					if (0 == String.Compare(cmd.EnglishCommandName(), "RecordAnimation", true)) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
        /// Starts a rendering, optionally into the given render window view. If render_window_view is null a 
		/// CFlamingonXtRhinoSdkRenderCommand is used, otherwise a CFlamingonXtRhinoSdkRenderCommand or 
		/// CFlamingonXtRhinoSdkRenderWindowCommand depending on bInWindow. Farm renders in scripted or automated
		/// contexts are handed to the automated renderer.
		/// </summary>
        /// <param name="plugin">The reference to the plugin object, namely FlamingoNXtNetPlugIn</param>
        /// <param name="context">The containing context for this rendering</param>
        /// <param name="render_preview">Boolean indicating whether to render the current frame using the preview rendering options.</param>
        /// <param name="render_window_view">The view to use for the render window, NULL if this is called from render</param>
        /// <param name="rect">The dimensions of rendered window, if RenderWindow is called via the command interface</param>
        /// <param name="bInWindow">Indicates rendering to the window rather than to a framebuffer window</param>
        /// <param name="render_params">A valid CFlamingoNXtRhinoSdkRenderParams object to be filled in and returned by this method</param>
        /// <returns>Success or failure
        /// enum IRhinoCommand.result</returns>
        public static IRhinoCommand.result FlamingoNXtRender(FlamingoNXtNetPlugIn plugin, IRhinoCommandContext context, bool render_preview, MRhinoView render_window_view, Rectangle rect, bool bInWindow, ref CFlamingoNXtRhinoSdkRenderParams render_params)
        {
			// The render file is written first; its own scene build (archiving) writes none.
			if (FlamingoNXtNet.Commands.CCommandFlamingoNxtCreateRenderFileOnDesktop.m_bCreateFileOnDesktop && !Util.Toolkit().Archiving)
				new FlamingoRenderFarm().WriteDebugFileToDesktop(context.m_doc);

        	//Automation script running, in RecordAnimation, a Rhino script is running or not interactive? Then check for farm rendering...
        	if (IsRecordAnimationRunning() || IsRhinoScriptCommandRunning(context, context.m_doc) || !context.IsInteractive())
        	{
	        	// When the automated renderer itself is already running, or a batch or farm job builds
	        	// its scene (archiving), it is not re-entered; the render falls through to the normal
	        	// path instead.
	        	if (!FlamingoNXtAutomateRenderInAutomation.On && !Util.Toolkit().Archiving)
	        	{
					MRhinoDoc rhinoDoc = context.m_doc;
					CFlamingoNXtArDoc doc = Util.ActiveDoc(ref rhinoDoc);
					
					//Farm rendering is handed to the automated renderer...
					if (null != doc)
					{
						// Only Farm mode is handed off here; any other automation mode continues
						// with the local render below.
						FlamingoNXtAutomateRender.RenderMode mode = doc.AutomateRender.Mode;
						
						if (FlamingoNXtAutomateRender.RenderMode.Farm == mode)
						{
							// The automated renderer's result is returned as is, and none of the
							// render state below is touched.
							return doc.AutomateRender.Render(context);						
						}
					}

	        	}
        	}

			//Track back-end for UI considerations on button states for Show Framebuffer, etc.
			CFlamingoNXtArView.IsInteractive = context.IsInteractive();
			
			// Batch mode, RecordAnimation and a nested script command each count as automated,
			// checked in that order so the later checks run only when needed.
			bool bInAutomatedScript = CFlamingoNXtNetApp.App.InBatchMode;
			
			//Record animation or put in script mode needs to set the constraint on...
			bool bRecordAnimation = IsRecordAnimationRunning();
			if (!bInAutomatedScript)
				bInAutomatedScript = bRecordAnimation;
			
			if (!bInAutomatedScript)
			{
				bInAutomatedScript = IsRhinoScriptCommandRunning(context, context.m_doc);
			}
			
			if (bInAutomatedScript)
			{
				//If automated, do fast rendering mode always...
				if (0 == CFlamingoNXtArView.RenderConstraint ||
				    (1 > CFlamingoNXtArView.RenderConstraintPasses && 0 == CFlamingoNXtArView.RenderConstraintTime))	
				{
					// The pass constraint is used with a pass count of 4 when no pass count was set,
					// so an automated render stops on its own instead of waiting in the modal
					// loop.
					CFlamingoNXtArView.RenderConstraint = CFlamingoNXtArView.kPassConstraint;
					if (1 > CFlamingoNXtArView.RenderConstraintPasses)
						CFlamingoNXtArView.RenderConstraintPasses = 4;
				}
				// This runs after the earlier assignment, so automated renders report as
				// non-interactive even inside an interactive context.
				CFlamingoNXtArView.IsInteractive = false;				
			}

			// Note at this point whether we are in command-line mode
			bool bScriptMode = !context.IsInteractive();

			try
			{
				// This is cleared before a new render object is built, so a leftover true from an
				// earlier render cannot keep the new modal loop running.
				CFlamingoNXtRhinoSdkRenderParams.ContinueModal = false;
				CFlamingoNXtRhinoSdkRender sdkrender = null;
				IRhinoCommand.result result = IRhinoCommand.result.success;
				
				// Without a render window view we instantiate a generic CFlamingonXtRhinoSdkRenderCommand object
				if (null == render_window_view)
				{
					// This is the only path that uses the constructor without a view and
					// rectangle.
					sdkrender = new CFlamingonXtRhinoSdkRenderCommand(context.m_doc, plugin, render_preview, bScriptMode);
				}
				else
				{
					// When called from the RenderWindow command, we perform the same initial steps as before, with a few modifications
					if (bInWindow)
					{
						// When rendering in a window, the render command class receives the view
						// and rectangle; the window command class is kept for the
						// framebuffer-window path.
						sdkrender = new CFlamingonXtRhinoSdkRenderCommand(context.m_doc, plugin, render_preview, bScriptMode, render_window_view, rect);
					}
					else //To avoid confusion, we split the paths here...
					{
						sdkrender = new CFlamingonXtRhinoSdkRenderWindowCommand(context.m_doc, plugin, render_preview, render_window_view, rect, bInWindow, bScriptMode);
					}
				}

				if (null != sdkrender)
				{
					// The image size comes from the params built in the constructor, not from the
					// caller's rect.
					result = sdkrender.RenderResult(context, sdkrender.Render(context, sdkrender.RenderParams.RenderImageSize, "Flamingo nXt"));
					
					// When archiving, the params are handed to the caller and detached from the
					// render object. Render already keeps them alive in this case, so they are not
					// nulled during cleanup.
					if (Util.Toolkit().Archiving)
					{
						render_params = sdkrender.RenderParams;
						sdkrender.m_RenderParams = null;
					}
					
					sdkrender = null;
				}
				return result;
			}
			catch (Exception e)
			{
				// This is reset on failure as well, so a thrown exception cannot leave the static
				// flag keeping a later modal loop alive.
				CFlamingoNXtRhinoSdkRenderParams.ContinueModal = false;

				Util.DisplayExceptionMessageBox(e, null, Localization.LocalizeString("Error encountered while rendering", 632), Localization.LocalizeString("Flamingo nXt Render Exception", 633));
				return IRhinoCommand.result.failure;
			}
		}

		/// <summary>
		/// Class constructor, instantiating the CFlamingoNXtRhinoSdkRenderParams object to gather the command environment and 
		/// user selected rendering parameters.
		/// </summary>
        /// <param name="doc">The RhinoDoc associated with this rendering</param>
        /// <param name="plugin">The rendering plug-in object reference.</param>
        /// <param name="bRenderQuick">Indicates whether to render using the application preview settings or not</param>
        /// <param name="render_window_view">The view to use for the render window, NULL if this is called from render</param>
        /// <param name="rect">The dimensions of rendered window, if RenderWindow is called via the command interface</param>
        /// <param name="bRenderInWindow">Indicates rendering to the window rather than to a framebuffer window</param>
        /// <param name="inScriptMode">Set true if script mode for command processing else is false</param>
        public CFlamingoNXtRhinoSdkRender(MRhinoDoc doc, MRhinoRenderPlugIn plugin, bool bRenderQuick, MRhinoView render_window_view, Rectangle rect, 
                bool bRenderInWindow, bool inScriptMode)
			: base(doc, plugin)
		{
			// Every constructor path builds the params here; Render, NeedToProcessLightTable and
			// NewRenderFrame read RenderParams without a null check, so this must not be skipped.
			m_RenderParams = new CFlamingoNXtRhinoSdkRenderParams(doc, plugin, inScriptMode, bRenderQuick, render_window_view, rect, bRenderInWindow);
		}

		/// <return>The currently active CFlamingoNXtRhinoSdkRenderParams object.</return>
        public CFlamingoNXtRhinoSdkRenderParams RenderParams
        {
			get { return m_RenderParams; }
		}

		/// <summary>
        /// The main rendering call for the plug-in, this routine performs pre-render steps then sets up the SDK call.
        /// Many of the variables and state in the CFlamingoNXtRhinoSdkRender object are released at the end of this method.
        /// </summary>
        /// <param name="context">The containing context for this rendering</param>
        /// <param name="sizeImage">The size of the image into which the plug-in sould render.</param>
        /// <param name="windowTitle">The window title</param>
        /// <returns>RenderReturnCodes
        /// enum IRhinoSdkRender.RenderReturnCodes</returns>
        public override IRhinoSdkRender.RenderReturnCodes Render(IRhinoCommandContext context, Size sizeImage, string windowTitle)
		{
			// FPU sloppy mode brackets the whole native render. Every return after this point must
			// pass through the matching AfterSloppyCall.
			OnUtil.ON_FPU_BeforeSloppyCall();
			
			// Both early returns here restore the FPU mode themselves, because the AfterSloppyCall
			// further down is not reached.
			if (null == RenderParams || null == RenderParams.RenderRhinoView)
			{
				OnUtil.ON_FPU_AfterSloppyCall();
				return IRhinoSdkRender.RenderReturnCodes.render_no_active_view;
			}
			
			//Bail on do pre-render if no data necessary...
			if (!DoPreRender()) {
				OnUtil.ON_FPU_AfterSloppyCall();
				return IRhinoSdkRender.RenderReturnCodes.render_cancel;
			}
			
			Util.GarbageCollect();
			
			CFlamingoNXtRhinoSdkRenderParams.ContinueModal = false;
			// RenderWindow refuses to run unless this flag is set, so the base window render can
			// only be reached through this method.
			m_bCalledFromRender = true;

			IRhinoSdkRender.RenderReturnCodes rc;
			
			// The framebuffer-window path (RenderWindow set, RenderInWindow not set) goes through
			// RenderWindow; every other combination uses the base render.
			if (RenderParams.RenderWindow && !RenderParams.RenderInWindow)
			{
				rc = RenderWindow(context, RenderParams.RenderRhinoView, RenderParams.RenderWindowRect, RenderParams.RenderInWindow);
			}
			else
			{
				rc = base.Render(context, sizeImage, windowTitle);
			}

			m_bCalledFromRender = false;
			CFlamingoNXtRhinoSdkRenderParams.ContinueModal = false;

			// This restores the FPU mode set at the start, before any cleanup code runs.
			OnUtil.ON_FPU_AfterSloppyCall();

			//reset values if rendering in a window...
			if (null != m_RenderParams && m_RenderParams.RenderWindow && !m_RenderParams.RenderInWindow) 
				m_RenderParams.ZeroOut();
			
			//When archiving renderings, the render params need to stick around...
			if (!Util.Toolkit().Archiving)
			{
				// Dropping the params makes this object unusable for a second Render call unless
				// archiving kept them.
				m_RenderParams = null;	
			}
			
			// The frame is released before garbage collection so the collect can reclaim it.
			m_FlamingoNXtRenderFrame = null;
			
			Util.GarbageCollect();
			
			// The mesh generator is kept alive until here because its worker-thread callbacks fill
			// the scene during the render.
			if (null != m_GenerateRhinoRenderMeshes)
			{
				m_GenerateRhinoRenderMeshes.Dispose();
				m_GenerateRhinoRenderMeshes = null;
			}
			
			if (null != m_IRefList)
			{
				m_IRefList.Clear();
				// The reference lists are nulled, not just cleared, so a second Render on the same
				// object would fail in ProcessBlockTable and in the worker callback.
				m_IRefList = null;
			}
			
			if (null != m_RenderWindowDisplayConduit)
			{
				m_RenderWindowDisplayConduit.Dispose();
				m_RenderWindowDisplayConduit = null;
			}
			
			if (null != m_TopLevelInstObjects)
			{
				m_TopLevelInstObjects.Clear();
				m_TopLevelInstObjects = null;
			}
			
			return rc;
		}

		/// <summary>
        /// Renders into a window of the given view. Only proceeds when called from Render.
        /// </summary>
        /// <param name="context">The containing context for this rendering</param>
        /// <param name="view">The current active view</param>
        /// <param name="rect">The dimension of rendered window, if RenderWindow is called via the command interface</param>
        /// <param name="bRenderInWindow">Indicates rendering to the window rather than to a framebuffer window</param>
        /// <returns>RenderReturnCodes
        /// enum IRhinoSdkRender.RenderReturnCodes</returns>
        public override IRhinoSdkRender.RenderReturnCodes RenderWindow(IRhinoCommandContext context, MRhinoView view, Rectangle rect, bool bRenderInWindow)
        {
			// Calls from the SDK outside Render are refused, because the params, meshes and FPU
			// state are only set up inside Render.
			if (!m_bCalledFromRender)
			{
				return IRhinoSdkRender.RenderReturnCodes.render_error_starting_render;
			}

			OnUtil.ON_FPU_BeforeSloppyCall();
			IRhinoSdkRender.RenderReturnCodes rc = base.RenderWindow(context, view, rect, bRenderInWindow);
			OnUtil.ON_FPU_AfterSloppyCall();

			return rc;
        }

		/// <summary>
		/// Exits the modal loop via the base implementation.
		/// </summary>
		/// <returns>A valid boolean  
        /// class System.Boolean</returns>
        public override bool RenderExitModalLoop()
		{
			return base.RenderExitModalLoop();
		}

		/// <summary>
		/// A recursive function we use for nested instances...
		/// </summary>
        /// <param name="doc">A valid MRhinoDoc</param>
        /// <param name="rec">A valid FlamingoNXtInstObjRec object</param>
        /// <param name="bScale">Indicates whether scaling applies</param>
        /// <param name="xscale">An OnXform valid object storing scaling information</param>
        protected void AddInstanceDef(MRhinoDoc doc, ref FlamingoNXtInstObjRec rec, bool bScale, OnXform xscale)
        {
			// Records that already have a reference group are skipped; this is also what stops the
			// recursion on definitions that were already built.
			if (0 > rec.m_iRefGroup)
			{
				int idefindex = doc.m_instance_definition_table.FindInstanceDefinition(rec.m_guid);
				if (0 <= idefindex)
				{	
					//Create an instance definition group if none exists
					if (0 > rec.m_iRefGroup)
					{
						// The group is created before the definition's objects are added, so
						// nested calls and the sub-objects below can refer to rec.m_iRefGroup.
						rec.m_iRefGroup = FlamingoNXtArDoc.NewGroup();
					}
					
					MRhinoInstanceDefinition idef = doc.m_instance_definition_table[idefindex] as MRhinoInstanceDefinition;
					if (null != idef)
					{
						IRhinoObject[] objects = null;
						// GetObjects returns the visible count. The loop below still checks
						// IsVisible on each object, because the array can hold hidden ones.
						int iVisibleCount = idef.GetObjects(out objects);
						
						bool bMeshable = false;
						if (null != objects)
						{
							for (int j = 0; !bMeshable && j < objects.Length; j++)
							{
								if (null != objects[j] && objects[j].IsVisible() && objects[j].IsMeshable(IOn.mesh_type.render_mesh))
									bMeshable = true;
							}
						}
						
						if (0 < iVisibleCount && null != objects)
						{
							// A definition with no visible meshable object still gets a group, but
							// nothing is added to that group.
							if (bMeshable)
							{
								MArInstance ari = new MArInstance();
								if (null != ari)
								{
									//For each sub-object, add it to the instance definition group
									for (int n = 0; n < objects.Length; n++)
									{
										IRhinoObject io = objects[n];
										// Entries in objects are not null-checked here, unlike the
										// meshable scan above.
										if (io.IsVisible())
										{
											IRhinoInstanceObject iio = MRhinoInstanceObject.ConstCast(io);
											if (null != iio)
											{
												//Nested instancing...
												if (null != iio.InstanceDefinition())
												{
													// idefindex is reused here for the reference list
													// index; its earlier value as a definition table
													// index is not needed any more.
													idefindex = FlamingoNXtArDoc.InstanceObjRefList.Find(iio.InstanceDefinition().m_uuid);
													if (0 <= idefindex)
													{
														FlamingoNXtInstObjRec instrec = FlamingoNXtArDoc.InstanceObjRefList[idefindex];
														
														// A nested definition is built before it is
														// referenced, so its group id is valid for the Init
														// call below.
														if (0 > instrec.m_iRefGroup)
														{
															//Recursive! (for nested instancing)
															AddInstanceDef(doc, ref instrec, bScale, xscale);
														}
														
														//Assign the translation information, as it's usually not preserved...
														OnXform xref = InstanceRefInsertionPointXform(ref iio, bScale, ref xscale);
														
														// Init receives both the matrix and its inverse; a
														// positive result means the instance was created,
														// and only then is its material loaded.
														if (ari.Init(FlamingoNXtArDoc, rec.m_iRefGroup, instrec.m_iRefGroup,
														             Util.ArNxt4x4fMatrixFromOnXform(xref),
														             Util.ArNxt4x4fMatrixFromOnXform(xref.Inverse())) > 0)
														{
															FlamingoNXtArDoc.LoadMeshMaterial(iio, iio, iio, null, null, ari, iio.ObjectMaterial(), rec.m_iRefGroup);
														}
													}
												}
											}
											else
											{
												if (io.IsMeshable(IOn.mesh_type.render_mesh))
												{
													IOnMesh[] meshes = null;
													Util.GetObjectRenderMeshes(io, out meshes);
													if (null != meshes)
													{
														// Meshes of plain sub-objects are added with the
														// identity transform, which places them in the
														// definition's own space within the group.
														OnXform mxform = new OnXform(MIROZO.OpenNURBS.ValueTypes.Xform.Identity);
														IRhinoMaterial mat = io.ObjectMaterial();
														FlamingoNXtArDoc.AddRhinoObjectMesh(io, io, io, meshes, mxform, mat, rec.m_iRefGroup);
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/* Check that the id is not already in the InRefList. */
        /// <param name="guid">Check that the input Guid is not already in the collection m_IRefList.</param>
        /// <returns>Indicates the guid is known in the collection
        /// class System.Boolean</returns>
        protected bool InAddIRefList(Guid guid)
		{
			// This is a linear search, so the cost of AddObjectToScene grows with the number of
			// instance references taken over by the block table.
			foreach (Guid id in m_IRefList)
			{
				if (id == guid)
					return true;
			}
			return false;
		}

		/// <summary>
		/// This method traverses the instance definition table and creates arnxt meshes for each component instance, storing for 
		///	future use the references to all instances (and the instance definition itself).
		/// </summary>
        protected void ProcessBlockTable() {
			// The block table is processed once per render object; the flag is cleared only after
			// both the reference list and the document are found.
			if (m_bProcessBlockTable && null != FlamingoNXtArDoc) {
				MRhinoDoc rhinoDoc = FlamingoNXtArDoc.RhinoDoc;
				
				if (null != FlamingoNXtArDoc.InstanceObjRefList && null != rhinoDoc) {
					m_bProcessBlockTable = false;
					
					if (null != m_TopLevelInstObjects)
					{
						foreach (FlamingoNXtInstObjRec irec in m_TopLevelInstObjects)
						{
							// Only definitions placed at least MinInstanceReferenceCount times are
							// shared as block definitions; fewer references are expanded as plain
							// meshes in AddObjectToScene.
							if (irec.m_RhinoInstanceRefs.Count >= CFlamingoNXtNetApp.App.AppSettings.MinInstanceReferenceCount)
							{
								//Process instance definition at the top level, same m_guid in FlamingoNXtArDoc
								int idx = FlamingoNXtArDoc.InstanceObjRefList.AddBlockDef(FlamingoNXtArDoc, irec.m_guid);
								// An out-of-range index from AddBlockDef means that definition is
								// skipped, and its references stay out of m_IRefList.
								if (idx >= 0 && idx < FlamingoNXtArDoc.InstanceObjRefList.Count) {
									FlamingoNXtArDoc.InstanceObjRefList[idx].m_RhinoInstanceRefs = irec.m_RhinoInstanceRefs;
									// References taken here are later skipped by AddObjectToScene
									// through InAddIRefList, so they are not added twice.
									m_IRefList.AddRange(irec.m_RhinoInstanceRefs);
								}
							}
						}
					
						OnXform xscale = new OnXform();
						if (null != xscale) {
							// xscale stays unchanged when there is no model transform; bScale
							// tells the helpers whether to conjugate with it.
							bool bScale = FlamingoNXtArDoc.GetFlamingoModelTransform(ref xscale);
	
							ArNxtToolkit.MArInstance ari = new ArNxtToolkit.MArInstance();
						
							if (null != ari) {
								int irecindex;
								FlamingoNXtInstObjRec rec;
								//Assign instance definitions to FlamingoNXtArDoc...
								for (irecindex = 0; irecindex < FlamingoNXtArDoc.InstanceObjRefList.Count; irecindex++)
								{
									rec = FlamingoNXtArDoc.InstanceObjRefList[irecindex];
									AddInstanceDef(rhinoDoc, ref rec, bScale, xscale);
								}
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Stops a running raytrace, resets the render state and, when geometry, materials or lights changed,
		/// clears the geometry and creates the render meshes.
		/// </summary>
        /// <returns>The result of the test
        /// class System.Boolean</returns>
        protected bool DoPreRender()
		{
			// A raytrace still running from an earlier render is stopped before the shared static
			// state is reset.
			if (RenderStarted && ViewRendering != null && ViewRendering.IsRaytracing)
			{
				ViewRendering.StopRaytracing();
			}
			
			//Track the current render state
			RenderStarted = false;
			RenderStopped = false;
		
			bool isPassed = true;
			
			m_bProcessingSuccessfull = false;
			
			m_iMeshesAdded = 0;
			
			//Remove all the geometry from the ArDoc if needed
			if (null != FlamingoNXtArDoc)
			{
				bool bLightsModified = FlamingoNXtArDoc.ModifiedFlags.LightModified;
				
				//Do update:
				if (!FlamingoNXtArDoc.AddRhinoObjectMeshCalled || FlamingoNXtArDoc.ModifiedFlags.MaterialOrRenderMeshModified || bLightsModified)
				{
					FlamingoNXtArDoc.RemoveAllGeometry();
					m_bNeedToProcessGeometryTable = true;
				}
			} else {
				// With no ArDoc, geometry processing is requested anyway; CreateRenderMeshes then
				// passes a null ArDoc to the generator.
				m_bNeedToProcessGeometryTable = true;
			}

			if (m_bNeedToProcessGeometryTable)
			{
				isPassed = CreateRenderMeshes();
			}

			return isPassed;
		}

		/// <summary>
        /// An object mesh handler, collecting top level instance references
        /// </summary>
        /// <param name="sender">The sender of this event</param>
        /// <param name="obj">A reference to a valid MRhinoObject from the document</param>
        /// <param name="iMeshCount">The number of meshes</param>
        protected void CreateRenderMeshes_ObjectMeshed(FlamingoNXtGenerateRhinoRenderMeshes sender, MRhinoObject obj, int iMeshCount)
        {
			// Only top-level instance references are collected here, grouped by definition id, so
			// the block table can count how many times each definition is used.
			if (IOn.object_type.instance_reference == obj.ObjectType()) //instance object
			{
				MRhinoInstanceObject iobj = MRhinoInstanceObject.Cast(obj);
				if (null != iobj)
				{
					if (null != iobj.InstanceDefinition())
					{
						Guid defid = iobj.InstanceDefinition().m_uuid;
						int index = m_TopLevelInstObjects.Find(defid);
						// Find returns a negative index when the definition has not been seen yet;
						// a new record is then started with this first reference.
						if (-1 >= index)
						{
							FlamingoNXtInstObjRec irec = new FlamingoNXtInstObjRec(defid);
							if (null != irec)
							{
								irec.m_RhinoInstanceRefs.Add(iobj.Attributes().m_uuid);
								m_TopLevelInstObjects.Add(irec);
							}
						}
						else
						{
							m_TopLevelInstObjects[index].m_RhinoInstanceRefs.Add(iobj.Attributes().m_uuid);
						}
					}
				}
				iobj = null;
			}
        }

		/// <summary>
		/// Starts the generation of the render meshes for the document, unless it was already started.
		/// </summary>
		/// <returns>Success</returns>
		private bool CreateRenderMeshes()
		{
			//Lazy create this party
			bool isPassed = (null != m_GenerateRhinoRenderMeshes) ? true : false;
			// A generator already created for this render object counts as success, so repeated
			// pre-renders do not start a second generation.
			if (isPassed)
				return isPassed;

			//We have to keep this alive until we've triangulated and aggregated all render meshes
			m_GenerateRhinoRenderMeshes = new FlamingoNXtGenerateRhinoRenderMeshes();
			
			if (null != m_GenerateRhinoRenderMeshes)
			{
				//Call the routine to process each object, build render meshes where necessary, etc.
				m_GenerateRhinoRenderMeshes.ObjectMeshed += CreateRenderMeshes_ObjectMeshed;
				// The handlers are attached before Generate, so no event is missed if the worker
				// finishes quickly.
				m_GenerateRhinoRenderMeshes.WorkerThreadCompleted += CreateRenderMeshes_WorkerThreadCompleted;

				// A negative result from Generate means failure; zero or more counts as started.
				isPassed = m_GenerateRhinoRenderMeshes.Generate(base.Document(), FlamingoNXtArDoc) >= 0;
				
				//Preserve modification state until next iteration, if this could not generate render mesh info...
				if (!isPassed && null != FlamingoNXtArDoc)
					FlamingoNXtArDoc.ModifiedFlags.SetRenderMeshFlags(true);
			}
		
			return isPassed;
		}

		/// <returns>No processing of geometry occurs internally</returns>
		public override bool NeedToProcessGeometryTable()
		{
			// Returning false keeps the SDK from walking the geometry table; meshes come from the
			// generator's worker callback.
			return false;
		}

		/// <summary>
		/// Sets the Rhino view to render; the light table is not processed by the SDK.
		/// </summary>
		/// <returns>Success</returns>
		public override bool NeedToProcessLightTable()
		{
			if (null != RenderParams.RenderRhinoView)
			{
				// The view is set as a side effect here, because the SDK calls this before lights
				// are gathered.
				SetRhinoView(RenderParams.RenderRhinoView);
			}
			
			return false;
		}

		/// <summary>
        /// Allows rendering a scene that has no meshes.
		/// </summary>
		/// <returns>Success</returns>
		public override bool RenderSceneWithNoMeshes()
		{
			return true;
		}

		/// <summary>
		/// Objects without plant user data are ignored.
		/// </summary>
        /// <param name="obj">A valid reference to a IRhinoObjRef object instance</param>
        /// <returns>Indicates whether the rhinoobject should be ignored...
        /// class System.Boolean</returns>
        public override bool IgnoreRhinoObject(IRhinoObjRef obj)
		{
			// Objects with no plant user data are ignored by the SDK; plants are added through
			// AddObjectToScene.
			return null == FlamingoNXtOnUserData<CFlamingoNXtPlantOnUserData>.GetAttributeUserData(obj.Object());
		}

		/// <param name="iobj">The instance object.</param>
		/// <param name="bScale">Indicates whether scaling applies</param>
		/// <param name="xscale">The model scaling transform.</param>
		/// <returns>The instance transform, conjugated with the scaling transform if it applies</returns>
        protected OnXform InstanceRefInsertionPointXform(ref IRhinoInstanceObject iobj, bool bScale, ref OnXform xscale)
        {
			// An invalid scale transform falls back to the plain instance transform, even when
			// bScale is true.
			if (bScale && xscale.IsValid())
			{
				// The transform is conjugated as scale × instance × scale⁻¹, so a placement made
				// in model units is expressed in the scaled space.
				return new OnXform(xscale * iobj.InstanceXform() * xscale.Inverse());
			}
			else
			{
				return new OnXform(iobj.InstanceXform());
			}
		}

		/// <param name="guid">The UUID of the instance reference to add to the application toolkit.</param>
		/// <returns>Success of the calling process
        /// class System.Boolean</returns>
        protected bool AddInstanceRef(Guid guid)
        {
			bool isPassed = false;
			
            MRhinoDoc doc = base.Document();

			// A missing or non-instance object gives null, and false is returned.
			IRhinoInstanceObject iobj = MRhinoInstanceObject.ConstCast(doc.LookupDocumentObject(guid, true));
			if (null != iobj)
			{
				if (null != iobj)
				{
					int imodindex = FlamingoNXtArDoc.InstanceObjRefList.Find(iobj.InstanceDefinition().m_uuid);
					if (0 <= imodindex)
					{
						FlamingoNXtInstObjRec rec = FlamingoNXtArDoc.InstanceObjRefList[imodindex];
						ArNxtToolkit.MArInstance ari = new ArNxtToolkit.MArInstance();
						
						if (null != ari)
						{
							OnXform xscale = new OnXform();
							bool bScale = FlamingoNXtArDoc.GetFlamingoModelTransform(ref xscale);
							OnXform xref = InstanceRefInsertionPointXform(ref iobj, (bScale), ref xscale);
							// Group 0 places the reference at the top level of the scene, pointing
							// at the definition's shared group.
							isPassed = (ari.Init(FlamingoNXtArDoc, 0, rec.m_iRefGroup, Util.ArNxt4x4fMatrixFromOnXform(xref), Util.ArNxt4x4fMatrixFromOnXform(xref.Inverse())) > 0);
							// The native transforms and the instance are disposed right away,
							// because this runs once per reference inside a loop.
							xscale.Dispose();
							xscale = null;
							xref.Dispose();
							xref = null;
							
							if (isPassed)
							{
								FlamingoNXtArDoc.LoadMeshMaterial(iobj, iobj, iobj, null, null, ari, iobj.ObjectMaterial(), 0);
							}
							
							ari.Dispose();
							ari = null;
						}
						rec = null;
					}
				}
			}
			iobj = null;
			
			return isPassed;
		}

		/// <param name="sender">The sender of this message.</param>
		protected void CreateRenderMeshes_WorkerThreadCompleted(FlamingoNXtGenerateRhinoRenderMeshes sender)
		{
			try
			{
				//Create instance definitions for any instance in the model...
				string llabel = Localization.LocalizeString("Creating Flamingo nXt block instances", 635);
				// The block table must be processed before the reference loop, because it fills
				// m_IRefList.
				ProcessBlockTable();
				
				sender.DisplayMessage(llabel, -1);
				
				//Add the instance references, reporting progress in steps of 5 percent
				int mod = m_IRefList.Count / 20;
				
				// Escape stops the loop early. References already added stay in the ArDoc, and the
				// mesh pass below is skipped.
				for (int irefindex = 0; (!sender.EscapeKeyPressed && irefindex < m_IRefList.Count); irefindex++)
				{
					if (0 < mod && 0 == (irefindex % mod))
						sender.DisplayMessage(llabel, (int) (((float) irefindex/m_IRefList.Count)*100.0f));
					
					AddInstanceRef(m_IRefList[irefindex]);
				}
				
				if (!sender.EscapeKeyPressed)
				{
					//Do the render meshes now...
					llabel = Localization.LocalizeString("Creating Flamingo nXt meshes", 636);
					sender.DisplayMessage(llabel, 0);
				
					mod = sender.RenderMeshObjects.Count / 20;
					
					// Top-level objects are added with the identity transform; nested instances
					// multiply their own transforms onto it.
					OnXform sxform = new OnXform(MIROZO.OpenNURBS.ValueTypes.Xform.Identity);
					
					for (int ioindex = 0; (!sender.EscapeKeyPressed && ioindex < sender.RenderMeshObjects.Count); ioindex++)
					{
						if (0 < mod && 0 == (ioindex % mod))
							sender.DisplayMessage(llabel, (int) (((float) ioindex / sender.RenderMeshObjects.Count)*100.0f));

						MRhinoObject obj = sender.RenderMeshObjects[ioindex];
						if (null != obj)
						{
							AddObjectToScene(obj, obj, obj, sxform);
							obj = null;
						}
					}
					
					sxform.Dispose();
					sxform = null;
				}
			}
			catch (Exception e)
			{
				Util.DisplayExceptionMessageBox(e, null, Localization.LocalizeString("Exception encountered during mesh creation", 1129));	
			}

			//Clear the message set at the beginning of the mesh connversion...
			RhUtil.RhinoApp().SetCommandPrompt(null);
		}

		/// <summary>
        /// This routine adds an object of the model to the ArDoc: plants directly, instance references by recursing into
        /// their definition objects, and other objects by their render meshes.
        /// </summary>
        /// <param name="obj">A valid IRhinoObject object instance</param>
        /// <param name="topobj">The containing top level object for this object in the model</param>
        /// <param name="parentobj">The parent object of this mesh</param>
        /// <param name="xform">An OnXform relative to the original transformation to batch to this object in the model.</param>
        protected void AddObjectToScene(IRhinoObject obj, IRhinoObject topobj, IRhinoObject parentobj, IOnXform xform)
        {
			//All plants except ground cover are added here
			CFlamingoNXtPlantOnUserData plantdata = FlamingoNXtOnUserData<CFlamingoNXtPlantOnUserData>.GetAttributeUserData(obj); 
			// Ground-cover plants fall through and are handled like ordinary objects.
			if (null != plantdata && !plantdata.IsGroundCover)
			{
				plantdata.AddPlantToDocument(FlamingoNXtArDoc); 
				return;
			}
			
			if (IOn.object_type.instance_reference == obj.ObjectType()) //instance object
			{
				IRhinoInstanceObject iobj = MRhinoInstanceObject.ConstCast(obj);
				if (null != iobj)
				{
					//Instance references already added in ProcessBlockTable are skipped
					if (!InAddIRefList(iobj.Attributes().m_uuid))
					{
						IRhinoInstanceDefinition def = iobj.InstanceDefinition();
						if (null != def)
						{
							IRhinoObject[] objects = null;
							def.GetObjects(out objects);
							if (null != objects)
							{
								OnXform xinstance = null;
								// A null or invalid incoming transform is replaced by the
								// identity, so the chain of nested transforms always starts from a
								// valid matrix.
								if (null == xform || !xform.IsValid())
								{
									xinstance = new OnXform(MIROZO.OpenNURBS.ValueTypes.Xform.Identity);
								}
								else
								{
									xinstance = new OnXform(xform);
								}
								
								// The transform is applied as parent × instance, so deeper nesting
								// composes outward in.
								xinstance *= iobj.InstanceXform();

								// A reference that supplies its own material becomes the new
								// parent; one set to take its material from its parent keeps the
								// outer one.
								if (IOn.object_material_source.material_from_parent != obj.Attributes().MaterialSource())
								{									
									//Change the parentobj only if the material source is acceptable...
									parentobj = obj;
								}

								foreach (IRhinoObject c in objects)
								{
									if (c.IsVisible())
									{
										AddObjectToScene(c, topobj, parentobj, xinstance);
									}
								}
							}
						}
					}
					iobj = null;
					return;
				}
			}
			else if (0 < obj.MeshCount(IOn.mesh_type.render_mesh))
			{
				IOnMesh[] meshes = null;
				Util.GetObjectRenderMeshes(obj, out meshes);
				if (null != meshes && 0 < meshes.Length)
				{
					IRhinoMaterial mat = null;

					// A parent's material is used only when the object asks for it; if that gives
					// null, the object's own material is used.
					if (IOn.object_material_source.material_from_parent == obj.Attributes().MaterialSource() && null != parentobj)
					{
						mat = parentobj.ObjectMaterial();
					}
					
					if (null == mat)
						mat = obj.ObjectMaterial();
					
					// The counter only grows when the ArDoc accepts the mesh.
					if (null != FlamingoNXtArDoc && FlamingoNXtArDoc.AddRhinoObjectMesh(obj, topobj, parentobj, meshes, xform, mat, 0)) {
						m_iMeshesAdded++;
					}

					mat = null;
				}
			}
		}

		/// <summary>
        /// Render meshes are not sent through this method; they are added in AddObjectToScene.
        /// </summary>
        /// <param name="objref">A valid IRhinoObjRef object instance</param>
        /// <param name="material">The currently active material from currently opened document</param>
        /// <param name="mesh">A valid IOnMesh object</param>
        /// <returns>Always false
        /// class System.Boolean</returns>
        public override bool AddRenderMeshToScene(IRhinoObjRef objref, IRhinoMaterial material, IOnMesh mesh)
        {
			// Returning false for every mesh keeps the SDK from adding meshes a second time.
			return false;
        }

		/// <param name="light">The IRhinoLight object.</param>
		/// <returns>Success of the calling process
        /// class System.Boolean</returns>
        public override bool AddLightToScene(IRhinoLight light) {
			if (null != FlamingoNXtArDoc)
				return FlamingoNXtArDoc.AddLightToScene(light);
				
			// With no ArDoc, the light is handed to the base class instead.
			return base.AddLightToScene(light);
		}

		/// <summary>
		/// Stops the rendering...
		/// </summary>
		public override void StopRendering() {
			// Only one target is stopped: the frame takes priority over the window conduit.
			// RenderStopped is set in both cases, so the modal loop ends.
			if (null != m_FlamingoNXtRenderFrame)
			{
				RenderStopped = true;
				m_FlamingoNXtRenderFrame.StopRendering();
			}
			else if (null != m_RenderWindowDisplayConduit)
			{
				m_RenderWindowDisplayConduit.StopRendering(false);
	  			RenderStopped = true;
			}
			
			base.StopRendering();
		}

		/// <param name="view">The current rhino view</param>
        /// <param name="rect">A valid rectangle object</param>
        /// <returns>A valid boolean  
        /// class System.Boolean</returns>
        public override bool StartRenderingInWindow(MRhinoView view, Rectangle rect)
		{
			bool rc = false;
			
			if (null != RenderParams && RenderParams.RenderWindow)
			{
				// Set up the window for rendering
				m_RenderWindowDisplayConduit = new FlamingoNXtRenderWindowDisplayConduit(this);

				if (null != m_RenderWindowDisplayConduit)
					rc = m_RenderWindowDisplayConduit.StartRenderingInWindow(view, rect);
			}
			
			return rc;
		}

		/// <summary>
		/// Marks processing as successful and calls the base implementation.
		/// </summary>
		/// <returns>Success</returns>
		public override bool RenderPreCreateWindow()
		{
			m_bProcessingSuccessfull = true;
			return base.RenderPreCreateWindow();
		}

		/// <param name="doc">A valid reference to a MRhinoDoc object in memory</param>
		/// <returns>Returns the new render frame object, or null if none is to be displayed</returns>
        public override MRhinoSdkRenderFrame NewRenderFrame(MRhinoDoc doc)
        {
			m_bProcessingSuccessfull = true;
			
			// In bail mode, processing is still marked successful, but no frame is shown.
			if (BailAfterProcessing)
			{
				return null;
			}
			
			// The framebuffer-window path returns null, because its output is drawn by the window
			// conduit instead.
			if (!RenderParams.RenderInWindow && RenderParams.RenderWindow)
			{
				//Have to create the render frame elsewhere...
				return null;
			}

			//When archiving, display the render frame only if render farm slicing asks for it
			if (Util.Toolkit().Archiving && !FlamingoRenderFarmSlicing.DisplayRenderFrame)
			{
				return null;
			}
			
			// The frame gets the params by reference, so it shares this object's params field.
			m_FlamingoNXtRenderFrame = new CFlamingoNXtRenderFrame(ref m_RenderParams); 
			
			return m_FlamingoNXtRenderFrame;
		}

		/// <summary>
        /// Enters the modal loop. You must return true from this call or render will fail!
        /// </summary>
        /// <returns>accordingly. If False, then the rendering is canceled and the window is closed
        /// class System.Boolean</returns>
        public override bool RenderEnterModalLoop()
        {
			return true;
		}

		/// <summary>
		/// Tells the SDK whether to continue the modal render loop; closes the status form when it ends.
		/// </summary>
		/// <returns>An indicator as to whether the render will continue
		/// class System.Boolean</returns>
		public override bool RenderContinueModal() {
            // When archiving, the modal loop is never continued, so control returns right after
            // the render starts.
            if (Util.Toolkit().Archiving)
            {
	            return false;
            }
			
			bool isPassed = ContinueModalRenderTest();
			if (!isPassed && null != m_RenderWindowDisplayConduit)
			{
				m_RenderWindowDisplayConduit.CloseStatusForm();
			}
			
			return isPassed;
		}
		
        /// <summary>
        /// This tests whether the render was stopped, whether the render constraint of a render window was reached,
        /// and otherwise returns the ContinueModal state.
        /// </summary>
        /// <returns>A valid boolean  
        /// class System.Boolean</returns>
        private bool ContinueModalRenderTest()
        {
			// A stop requested by the user ends the loop before any view check is made.
			if (RenderStopped)
				return false;
				
			// With no Rhino view, the loop ends.
			if (null != RhinoView())
            {
				// Only the framebuffer-window path ends on its own when the constraint is reached;
				// other paths rely on the ContinueModal flag.
				if (null != RenderParams && RenderParams.RenderWindow && !RenderParams.RenderInWindow && 
				    null != RenderParams.FlamingoNXtArView && RenderParams.FlamingoNXtArView.RenderConstraintReached) {
					return false;
				}
				
				return CFlamingoNXtRhinoSdkRenderParams.ContinueModal;
			}
			
			return false;
		}

		/// <summary>
		/// Converts return codes from the RenderWindow() or Render() functions to a command result.
		/// </summary>
        /// <param name="context">A IRhinoCommandContext reference</param>
        /// <param name="rc">A IRhinoSdkRender.RenderReturnCodes enumerations element...</param>
        /// <returns>Result of the expected value
        /// enum IRhinoCommand.result</returns>
        private IRhinoCommand.result RenderResult(IRhinoCommandContext context, IRhinoSdkRender.RenderReturnCodes rc)
		{
			if (rc == IRhinoSdkRender.RenderReturnCodes.render_ok)
			{
				return IRhinoCommand.result.success;
			}

			return IRhinoCommand.result.failure;
		}

		/// <return>Indicates that rendering has started</return>
        public static bool RenderStarted
        {
			get
			{ return m_bRenderStarted; }
			set
			{ m_bRenderStarted = value; }
		}

		/// <return>The view currently rendering</return>
        public static CFlamingoNXtArView ViewRendering
        {
			get
			{ return m_ViewRendering; }
			set
			{ m_ViewRendering = value; }
		}

		/// <return>Indicates that rendering has stopped</return>
        public static bool RenderStopped
        {
			get
			{ return m_bRenderStopped; }
			set { m_bRenderStopped = value; }
		}

		/// <return>The FlamingoNXtArDoc object defined in the CFlamingoNXtRhinoSdkRenderParams object.</return>
		private CFlamingoNXtArDoc FlamingoNXtArDoc
		{
			get { return RenderParams.FlamingoNXtArDoc; }
		}

		/// <return>Do we need to exit the modal to proceed with a rendering?
		public bool BailAfterProcessing
        {
			get { return m_bBailAfterProcessing; }
		}

		/// <return>This is flag that is set in displaying frames
        public bool ProcessingSuccessfull {
			get { return m_bProcessingSuccessfull; }
			set { m_bProcessingSuccessfull = value; }
		}

		/// <return>How many meshes were added to this scene?
		public int MeshesAdded
        {
			get { return m_iMeshesAdded; }
			set { m_iMeshesAdded = value; }
		}

		/// <returns>If the current command was canceled</returns>
        public bool EscapeKeyWasPressed
        {
			get
			{
				if (RhUtil.RhinoApp().CommandCanceled())
				{
					return true;
				}

				return false;
			}
		}
		
	}
}
