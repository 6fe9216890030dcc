using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using MIROZO.Rhino;
using Localization = FlamingoNXtNet.UI.Localization;

namespace FlamingoNXtNet
{
  /// <summary>
  /// Flamingo nXt Render Farm interface helper object
  /// </summary>
  public class FlamingoRenderFarm:IDisposable
  {
    #region member variables
    /// <summary>
    /// The Render Farm object
    /// </summary>
    private ArNxtToolkit.MArFarm m_Farm = new ArNxtToolkit.MArFarm();
    /// <summary>
    /// True if the Render Farm environment is initialized
    /// </summary>
    private bool m_bIsInitialized;
    /// <summary>
    /// Enum modes for starting a render farm job
    /// </summary>
    public enum StartModeFlag
    {
      /// <summary>
      /// These explicit values start at 1, so a default-initialized (zero) StartModeFlag matches no
      /// mode, and the send methods would then neither start the job nor show a start message.
      /// </summary>
      StartNow=1,
      StartManually=2,
      StartTimer=3,
    }
    /// <summary>
    /// New instances start jobs immediately unless a caller changes StartMode before sending.
    /// </summary>
    private StartModeFlag m_StartMode = StartModeFlag.StartNow;
    /// <summary>
    /// Start time for the Start by Timer mode - initialize to current date and time
    /// </summary>
    private DateTime m_StartTime = DateTime.Now;
    /// <summary>
    /// The default of 10 passes gives exactly one pass-group task in SliceAndSendJob.
    /// </summary>
    private int m_Passes = 10;
    /// <summary>
    /// The default slice height is in pixels; the setter keeps any new value within
    /// [MinimumSliceHeight, MaximumSliceHeight].
    /// </summary>
    private int m_SliceHeight = 32;
    private bool m_bSaveAsPng;
    private bool m_bSaveAlpha;
    private bool m_bDisplayRenderFrame;
    /// <summary>
    /// Cleared at the start of each SliceAndSendJob, so it only holds the outputs of the most
    /// recent job.
    /// </summary>
    private List<string> m_SliceFiles = new List<string>();
    #endregion

    #region IDisposable
    /// <summary>
    /// Releases the render farm
    /// </summary>
    public void Dispose()
    {
      // A second Dispose call finds m_Farm already null and does nothing, so disposing more than
      // once is harmless.
      if (m_Farm != null)
        m_Farm.Dispose();
      m_Farm = null;
    }
    #endregion

    #region Properties
    /// <summary>
    /// The Render Farm object
    /// </summary>
    public ArNxtToolkit.MArFarm Farm
    {
      get { return m_Farm; }
    }
    /// <summary>
    /// Returns true if the Render Farm environment is initialized
    /// </summary>
    private bool IsInitialized
    {
      get { return m_bIsInitialized; }
    }
    /// <summary>
    /// The start mode for the job (i.e. manual, now or at the time in the StartTime property)
    /// </summary>
    public StartModeFlag StartMode
    {
      get { return m_StartMode; }
      set { m_StartMode = value; }
    }
    /// <summary>
    /// The requested start time for the job (valid when StartMode==StartModeFlag.StartTimer)
    /// </summary>
    public DateTime StartTime
    {
      get { return m_StartTime; }
      set { m_StartTime = value; }
    }
    /// <summary>
    /// True to save the output as PNG instead of native format
    /// </summary>
    public bool OutputToPng
    {
      get { return m_bSaveAsPng; }
      set { m_bSaveAsPng = value; }
    }
    /// <summary>
    /// If true, and OutputToPng is true, the output will include alpha channel data
    /// </summary>
    public bool PngIncludesAlpha
    {
      get { return m_bSaveAlpha; }
      set { m_bSaveAlpha = value; }
    }
    /// <summary>
    /// True to display the computed render region
    /// </summary>
    public bool DisplayRenderFrame
    {
      get { return m_bDisplayRenderFrame; }
      set { m_bDisplayRenderFrame = value; }
    }
    /// <summary>
    /// Vector containing list of completed slice filenames
    /// </summary>
    public List<string> SliceFiles
    {
      get { return m_SliceFiles; }
    }
    /// <summary>
    /// The user specified number of passes for a job
    /// </summary>
    public int Passes
    {
      get
      {
        // The clamp is applied on read as well as on write, so the result is always within
        // [MinimumPasses, MaximumPasses], for example 0 becomes 1 and 250000 becomes 100000.
        return Math.Max(MinimumPasses, Math.Min(MaximumPasses, m_Passes));
      }
      set
      {
        // Out-of-range values are clamped instead of rejected, so the caller never gets an error
        // for a bad pass count.
        m_Passes = Math.Max(MinimumPasses, Math.Min(MaximumPasses, value));
      }
    }
    /// <summary>
    /// Minimum number of passes allowed
    /// </summary>
    public static int MinimumPasses
    {
      get { return 1; }
    }
    /// <summary>
    /// Maximum number of passes allowed
    /// </summary>
    public static int MaximumPasses
    {
      get { return 100000; }
    }
    /// <summary>
    /// The user specified slice size (height in pixels) for a job
    /// </summary>
    public int SliceHeight
    {
      get
      {
        return Math.Max(MinimumPasses, Math.Min(MaximumPasses, m_SliceHeight));
      }
      set
      {
        // A requested height of 2 is stored as 5, and 200000 is stored as 100000.
        m_SliceHeight = Math.Max(MinimumSliceHeight, Math.Min(MaximumSliceHeight, value));
      }
    }
    /// <summary>
    /// Minimum slice height allowed
    /// </summary>
    public static int MinimumSliceHeight
    {
      get { return 5; }
    }
    /// <summary>
    /// Maximum slice height allowed
    /// </summary>
    public static int MaximumSliceHeight
    {
      get { return 100000; }
    }
    #endregion

    #region public functions
    /// <summary>
    /// Initializes the farm environment - sets up the local folder etc.
    /// </summary>
    /// <param name="bInteractive">specifies whether prompting is allowed etc.</param>
    /// <param name="bConfigureIfNecessary">specifies whether prompting for configuration is allowed etc.</param>
    public bool Initialize(bool bInteractive, bool bConfigureIfNecessary)
    {
      // assume the worst...
      m_bIsInitialized = false;
      try
      {
        // Set the farm folder to the registry value - if any
        Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(RegistryKey);
        // This stays empty when the key is missing; it becomes null when the value is absent or is
        // not a string, because of the "as" cast below. Both cases take the "missing" branch.
        string sFarmFolder = string.Empty;
        if (key != null)
        {
          sFarmFolder = key.GetValue(RegValueName) as string;
          key.Close();
        }
        // check that the value exists, then validate
        if (string.IsNullOrEmpty(sFarmFolder) || !Directory.Exists(sFarmFolder))
        {
          // either the registry key is missing or the folder doesn't exist - inform the user...
          string sMsg = string.Empty;
          // An existing key with no usable value is reported the same way as a missing key; only a
          // stored path whose folder is gone gets the "does not exist" message.
          if ((key == null) || (string.IsNullOrEmpty(sFarmFolder)))
            sMsg = Localization.LocalizeString("The Render Farm registry key is missing", 864);
          else
            sMsg = Localization.LocalizeString("The Render Farm folder does not exist", 865);
          // let the user know what happened...
          if (bInteractive)
            MIROZO.Rhino.RhUtil.RhinoApp().Print(sMsg + "\n");
          // bail out if configuration not allowed...
          if (!bConfigureIfNecessary)
            return false;
          // prompt to configure...(if interactive)
          if (bInteractive)
          {
            // This Yes/No question is only shown when interactive. Otherwise the code goes
            // straight to ConfigureFarmFolder, which still shows the folder browser.
            DialogResult result = MessageBox.Show(MIROZO.Rhino.RhUtil.RhinoApp().MainWnd(),
              Localization.LocalizeString("The Render Farm output folder is not specified\nor does not exist.\n\nWould you like to specify it now?", 866),
              Localization.LocalizeString("Render Farm Not Configured", 1126), MessageBoxButtons.YesNo, MessageBoxIcon.Question,
              MessageBoxDefaultButton.Button1);
            if (result != DialogResult.Yes)
              return false;
          }
          // configure the folder...
          sFarmFolder = ConfigureFarmFolder(string.Empty, bInteractive, null);
          // bail out if no folder was selected
          if (string.IsNullOrEmpty(sFarmFolder))
            return false;
        }
        // set the Farm folder
        Farm.FarmFolder = sFarmFolder;
        // we are initialized...
        m_bIsInitialized = true;
      }
      catch { }
      // Any exception leaves the flag false, so callers only see success after FarmFolder has been
      // assigned.
      return m_bIsInitialized;
    }
    #endregion

    #region private functions
    /// <summary>
    /// The specific registry key for the Render Farm settings
    /// </summary>
    private string RegistryKey
    {
      get
      {
        // The registry path is built from a fixed type string. The same path is used for reading
        // in Initialize and for writing in SetFarmFolder, so both must stay in step.
        string sType = "AccuRender nXt";
        return "Software\\TelteRa\\" + sType;
      }
    }
    /// <summary>
    /// The specific registry value name for the Render Farm folder
    /// </summary>
    private string RegValueName
    {
      get { return "Farm"; }
    }
    /// <summary>
    /// Uses dialog to configure the Render Farm output folder.
    /// </summary>
    /// <param name="sFarmFolder">optional current setting</param>
    /// <param name="bInteractive">specifies whether prompting is allowed etc.</param>
    /// <param name="parent">used for configuration Windows instances</param>
    /// <returns>returns the configured folder if successful.</returns>
    internal string ConfigureFarmFolder(string sFarmFolder, bool bInteractive, IWin32Window parent)
    {
      // default the parent if null
      if (parent == null)
        parent = MIROZO.Rhino.RhUtil.RhinoApp().MainWnd();
      // let's pick a folder...
      string sSelectedFolder = string.Empty;
      try
      {
        // The folder is only stored when the user picks one with OK and SetFarmFolder succeeds;
        // otherwise an empty string is returned, which Initialize treats as a cancel.
        using (FolderBrowserDialog browser = new FolderBrowserDialog())
        {
          // brace...
          if (browser != null)
          {
            // we allow creation of new folders...
            browser.ShowNewFolderButton = true;
            // default the folder to the user's Documents folder if we can't obtain a current folder...
            if ((!string.IsNullOrEmpty(sFarmFolder)) && Directory.Exists(sFarmFolder))
              browser.SelectedPath = sFarmFolder;
            else
              browser.SelectedPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            // set description...
            browser.Description = Localization.LocalizeString("Select Render Farm output folder", 867);
            // show the dialog...
            if (browser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
              sSelectedFolder = browser.SelectedPath;
          }
          // set the new folder if successful (null|empty if failed or cancelled)
          if ((!string.IsNullOrEmpty(sSelectedFolder)) && (!SetFarmFolder(sSelectedFolder, bInteractive, parent)))
            sSelectedFolder = string.Empty;
        }
      }
      catch { }
      // get outta here...
      return sSelectedFolder;
    }
    /// <summary>
    /// Carefully sets the output folder (inc. registry etc.) - if the folder exists.
    /// </summary>
    /// <param name="sFarmFolder">the folder to store</param>
    /// <param name="bInteractive">specifies whether prompting is allowed etc.</param>
    /// <param name="parent">used for configuration Windows instances</param>
    internal bool SetFarmFolder(string sFarmFolder, bool bInteractive, IWin32Window parent)
    {
      // Returns true only after the registry value has been written and flushed. An empty folder
      // argument, or a key that cannot be opened or created, returns false.
      bool bIsSet = false;
      // default the parent if null
      if (parent == null)
        parent = MIROZO.Rhino.RhUtil.RhinoApp().MainWnd();
      try
      {
        // check for a specified folder...
        if (!string.IsNullOrEmpty(sFarmFolder))
        {
          // open the registry
          Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(RegistryKey, true);
          // if that doesn't work, try to make it...
          if (key == null)
            key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(RegistryKey);
          // check fo success...
          if (key == null)
          {
            // let the user know we couldn't open the registry key for writing...
            MIROZO.Rhino.RhUtil.RhinoApp().Print(string.Format(Localization.LocalizeString("Unable to open Render Farm registry key HKEY_CURRENT_USER\\{0} for writing\n", 868), RegistryKey));
            // notify the user (they might want to know)
            if (bInteractive)
              MessageBox.Show(parent,
                string.Format(Localization.LocalizeString("Unable to open Render Farm registry key\n\tHKEY_CURRENT_USER\\{0}\nfor writing", 869), RegistryKey),
                Localization.LocalizeString("Render Farm Configuration Error", 870),
                MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
          }
          else
          {
            // set the value and flush it to disk etc.
            try
            {
              // If the key is opened writable, or created when it did not exist yet, this write
              // can persist even if the folder is later removed; Initialize checks again on the
              // next run.
              key.SetValue(RegValueName, sFarmFolder);
              // Flush pushes the value to the registry store right away instead of waiting for the
              // key to be closed.
              key.Flush();
              bIsSet = true;
            }
            catch (Exception exc)
            {
              Util.PrintExceptionMessage(exc);
              if (bInteractive)
                Util.DisplayExceptionMessageBox(exc);
            }
            // be nice and close the key...
            key.Close();
          }
        }
      }
      catch { }
      // Exceptions raised outside the inner try are swallowed, and the method reports false.
      return bIsSet;
    }
    /// <summary>
    /// Writes the current Flamingo nXt scene to the user's desktop for debugging
    /// </summary>
    public bool WriteDebugFileToDesktop(MRhinoDoc rhDoc)
    {
      // assume worst...
      bool bResult = false;
      try
      {
        // get our desktop folder
        string sDebugFolderName = "Flamingo nXt Debug Models";
        // The debug folder sits under the desktop and is created on demand; CreateDirectory also
        // builds any missing parent folders.
        string sDebugFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop) + Path.DirectorySeparatorChar + sDebugFolderName;
        if (!Directory.Exists(sDebugFolder))
          Directory.CreateDirectory(sDebugFolder);
        // With no document passed in, the active document is used; there may be none during plugin
        // startup.
        if (rhDoc == null)
          rhDoc = RhUtil.RhinoApp().ActiveDoc();
        MRhinoCommandContext rhinoObsoleteCommandContext = rhDoc == null ? null : new MRhinoCommandContext(rhDoc);
        // check for failure (this could happen during plugin startup if RenderEngine stuff is called)
        if (rhinoObsoleteCommandContext == null)
        {
          string sMsg = Localization.LocalizeString("Render Farm could not determine the active Rhino document", 886);
          MIROZO.Rhino.RhUtil.RhinoApp().Print(sMsg + "\n");

          MessageBox.Show(MIROZO.Rhino.RhUtil.RhinoApp().MainWnd(), sMsg,
            Localization.LocalizeString("Write Debug File Error", 887),
            MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
        else
        {
          // get a nice name...
          string sModelName = string.Empty;
          // An unsaved document has no path, so its title is used as the base name.
          String sFilePath = rhinoObsoleteCommandContext.m_doc.GetPathName();
          if (string.IsNullOrEmpty(sFilePath))
            sModelName = rhinoObsoleteCommandContext.m_doc.GetTitle();
          else
            sModelName = Path.GetFileNameWithoutExtension(sFilePath);
          // add a date/time string...
          DateTime dt = DateTime.Now;
          // Hour, minute and second are padded to two digits and milliseconds to three, so names
          // sort in time order within one day. Year, month and day are not padded.
          sModelName = string.Format("{0}-{1}-{2}-{3}_{4:d2}-{5:d2}-{6:d2}-{7:d3}.nXtModel",
            sModelName, dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, dt.Millisecond);
          // set the result to the best possible state
          bResult = true;
          CFlamingoNXtRhinoSdkRenderParams pRenderParams = BuildRenderParamsAndView(rhDoc, true);
          if (pRenderParams != null)
          {
            // write the scene...
            string sOutModelFile = sDebugFolder + Path.DirectorySeparatorChar + sModelName;
            // WriteModel returns a positive number on success; zero or less counts as failure.
            bResult = (pRenderParams.FlamingoNXtArDoc.WriteModel(sOutModelFile, pRenderParams.FlamingoNXtArView) > 0);
            if (bResult)
              MIROZO.Rhino.RhUtil.RhinoApp().Print(string.Format("Debug model \"{0}\" written to the \"{1}\" folder on your desktop\n",
                sModelName, sDebugFolderName));
            else
              MIROZO.Rhino.RhUtil.RhinoApp().Print(string.Format("Error writing debug model \"{0}\" to the \"{1}\" folder on your desktop\n",
                sModelName, sDebugFolderName));
            // ZeroOut releases the scene data held by the render params once the model has been
            // written.
            pRenderParams.ZeroOut();
            pRenderParams = null;
          }
        }
      }
      catch (System.Exception exc)
      {
        Util.PrintExceptionMessage(exc);
      }
      return bResult;
    }
    /// <summary>
    /// Builds Render parameters and a view on the fly - optionally showing the Create Preview progress dialog
    /// </summary>
    /// <param name="rhDoc">the current document</param>
    /// <param name="bInteractive">if true the preview progress dialog is displayed</param>
    /// <returns>null|a fully initialized CFlamingoNXtRhinoSdkRenderParams object</returns>
    protected CFlamingoNXtRhinoSdkRenderParams BuildRenderParamsAndView(MRhinoDoc rhDoc, bool bInteractive)
    {
      // Returns null when there is no document, when the render produced no params, or when the
      // view could not be created.
      CFlamingoNXtRhinoSdkRenderParams pRenderParams = null;
      if (rhDoc == null)
        rhDoc = RhUtil.RhinoApp().ActiveDoc();
      MRhinoCommandContext rhinoObsoleteCommandContext = rhDoc == null ? null : new MRhinoCommandContext(rhDoc);
      // check for failure (this could happen during plugin startup if RenderEngine stuff is called)
      if (rhinoObsoleteCommandContext == null)
      {
        string sMsg = Localization.LocalizeString("Render Farm could not determine the active Rhino document", 1103);
        MIROZO.Rhino.RhUtil.RhinoApp().Print(sMsg + "\n");
        if (bInteractive)
          MessageBox.Show(MIROZO.Rhino.RhUtil.RhinoApp().MainWnd(), sMsg,
            Localization.LocalizeString("Render Farm Job Error", 888),
            MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
      }
      else
      {
        // set the state of archiving...so we may access fonts etc. from the precompiled textures..
        Util.Toolkit().Archiving = true;
        CFlamingoNXtRhinoSdkRender.FlamingoNXtRender(CFlamingoNXtNetApp.PlugIn,
          rhinoObsoleteCommandContext, false, null, Rectangle.Empty, false, ref pRenderParams);
        Util.Toolkit().Archiving = false;
        // create the arView (move this to include the ground plane...)
        if (pRenderParams != null)
        {
          // create the arView on the fly...
          pRenderParams.FlamingoNXtArView = pRenderParams.FlamingoNXtArDoc.NewFlamingoNXtArView(null,
            pRenderParams.RenderOn3dmView, pRenderParams.RenderImageSize, false, pRenderParams.RenderRhinoView,
            pRenderParams.FlamingoNXtArDoc.PerspectiveProjection);
          // check for failure...
          if (pRenderParams.FlamingoNXtArView == null)
          {
            // On view failure the half-built params are released, so callers only ever get a
            // usable object or null.
            pRenderParams.ZeroOut();
            pRenderParams = null;
          }
        }
        // clean up
        rhinoObsoleteCommandContext.Dispose();
        rhinoObsoleteCommandContext = null;
      }
      return pRenderParams;
    }

    /// <summary>
    /// This is the main method which uses the ArMFarm object to submit a job to the current[default] farm.
    /// This method uses a single CFlamingoNXtRhinoSdkRenderParams object for all slices
    /// </summary>
    /// <param name="rhDoc">Document whose "current" rendered view is rendered</param>
    /// <param name="bInteractive">True to allow user interaction...</param>
    /// <param name="sJobName">The name for the job - must be valid as a folder name!</param>
    public IRhinoCommand.result SliceAndSendJob(MRhinoDoc rhDoc, bool bInteractive, string sJobName)
    {
      string sJobError = Localization.LocalizeString("Render Farm Job Error", 871);
      // Initialize must have succeeded first, because FarmFolder and job folder creation depend on
      // it.
      if (!IsInitialized)
      {
        string sMsg = Localization.LocalizeString("Render Farm not properly initialized", 872);
        MIROZO.Rhino.RhUtil.RhinoApp().Print(sMsg + "\n");
        if (bInteractive)
          MessageBox.Show(MIROZO.Rhino.RhUtil.RhinoApp().MainWnd(), sMsg, sJobError, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        return IRhinoCommand.result.failure;
      }
      // The job name becomes a folder name and also the base name of PNG outputs, so it must be
      // valid as a folder name.
      if (string.IsNullOrEmpty(sJobName))
      {
        string sMsg = Localization.LocalizeString("Render Farm job name not specified", 873);
        MIROZO.Rhino.RhUtil.RhinoApp().Print(sMsg + "\n");
        if (bInteractive)
          MessageBox.Show(MIROZO.Rhino.RhUtil.RhinoApp().MainWnd(), sMsg, sJobError, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        return IRhinoCommand.result.failure;
      }
      if (rhDoc == null)
        rhDoc = RhUtil.RhinoApp().ActiveDoc();
      MRhinoCommandContext rhinoObsoleteCommandContext = rhDoc == null ? null : new MRhinoCommandContext(rhDoc);
      // check for failure (this could happen during plugin startup if RenderEngine stuff is called)
      if (rhinoObsoleteCommandContext == null)
      {
        string sMsg = Localization.LocalizeString("Render Farm could not determine the active Rhino document", 874);
        MIROZO.Rhino.RhUtil.RhinoApp().Print(sMsg + "\n");
        if (bInteractive)
          MessageBox.Show(MIROZO.Rhino.RhUtil.RhinoApp().MainWnd(), sMsg, sJobError, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        return IRhinoCommand.result.failure;
      }
      // Output paths from any earlier job are dropped before the new job starts.
      m_SliceFiles.Clear();
      Cursor cOld = Cursor.Current;
      Cursor.Current = Cursors.WaitCursor;
      MIROZO.Rhino.RhUtil.RhinoApp().SetCommandPrompt(Localization.LocalizeString("Creating job folder", 875));
      // Wait(0) lets the application process pending messages, so the new prompt shows before the
      // long-running call.
      MIROZO.Rhino.RhUtil.RhinoApp().Wait(0);
      // CreateJobFolder returns a positive number on success; every later step only runs while
      // nRet stays positive.
      int nRet = Farm.CreateJobFolder(sJobName);
      if (nRet > 0)
      {
        // build and render form here...A _GOOD_ use for (the old) C# "using" clause!!!!
        MIROZO.Rhino.RhUtil.RhinoApp().SetCommandPrompt(Localization.LocalizeString("Creating render meshes and material", 876));
        MIROZO.Rhino.RhUtil.RhinoApp().Wait(0);
        CFlamingoNXtRhinoSdkRenderParams pRenderParams = null;
        // The slicing helper only exists for the duration of the render call and is disposed right
        // after it.
        using (FlamingoRenderFarmSlicing slicing = new FlamingoRenderFarmSlicing(DisplayRenderFrame))
        {
          CFlamingoNXtRhinoSdkRender.FlamingoNXtRender(CFlamingoNXtNetApp.PlugIn,
            rhinoObsoleteCommandContext, false, null, Rectangle.Empty, false, ref pRenderParams);
        }
        // The wait cursor is set again because the render call may have changed it.
        Cursor.Current = Cursors.WaitCursor;
        nRet = (pRenderParams != null) ? 1 : 0;
        // create the arView (move this to include the ground plane...)
        if (nRet > 0)
        {
          // create the arView on the fly...
          pRenderParams.FlamingoNXtArView = pRenderParams.FlamingoNXtArDoc.NewFlamingoNXtArView(null,
            pRenderParams.RenderOn3dmView, pRenderParams.RenderImageSize, false, pRenderParams.RenderRhinoView,
            pRenderParams.FlamingoNXtArDoc.PerspectiveProjection);
          // check for failure...
          nRet = pRenderParams.FlamingoNXtArView == null ? 0 : 1;
        }
        // write the job model...
        if (nRet > 0)
        {
          MIROZO.Rhino.RhUtil.RhinoApp().SetCommandPrompt(Localization.LocalizeString("Creating job model file", 877));
          MIROZO.Rhino.RhUtil.RhinoApp().Wait(0);
          string sModel = "0.nXtModel";
          // The ground plane is loaded before the model file is written, so it becomes part of the
          // job model.
          pRenderParams.FlamingoNXtArDoc.LoadGroundPlane();
          // Depth of field is copied to the view only when it is enabled and positive; otherwise
          // it is forced to 0 on the view.
          if (pRenderParams.FlamingoNXtArDoc.DepthOfFieldEnabled &&
            (pRenderParams.FlamingoNXtArDoc.DepthOfField > 0f))
          {
            pRenderParams.FlamingoNXtArView.DepthOfField = pRenderParams.FlamingoNXtArDoc.DepthOfField;
            pRenderParams.FlamingoNXtArView.FocalDistance = pRenderParams.FlamingoNXtArDoc.FocalDistance;
          }
          else
            pRenderParams.FlamingoNXtArView.DepthOfField = 0f;
          // Every task reads this same model file by name, so the name must match sModel in
          // TaskReadDataFile.
          nRet = Farm.WriteModelFile(sModel, pRenderParams.FlamingoNXtArDoc, pRenderParams.FlamingoNXtArView);
          // write each task...
          if (nRet > 0)
          {
            // SliceFiles entries are full paths of the form JobFolder\Output\file.
            string sOutputDir = Farm.JobFolder;
            // be sure the folder path ends with a DirectorySeparatorChar!
            if (!sOutputDir.EndsWith(Path.DirectorySeparatorChar + ""))
              sOutputDir += Path.DirectorySeparatorChar;
            // add the nitty gritty name and trailing seperator
            sOutputDir += "Output" + Path.DirectorySeparatorChar;
            // make the statusbar format string
            string sStatusStr = Localization.LocalizeString("Processing slice {0} of {1}", 878);
            // for Flamingo nxt (20 tasks/progressive render, 1 tasks/line render [30 max])
            if (pRenderParams.FlamingoNXtArDoc.Engine != 0)
            {
              // get number for passes [1, 100,000]
              int nPasses = Math.Max(MinimumPasses, Passes);
              // This is a ceiling of nPasses/10. For 25 passes: 25/10 = 2, and since 2*10 = 20 <
              // 25 it becomes 3 tasks. For 10 or fewer passes there is 1 task.
              int nMaxTaskCount = nPasses > 10 ? (nPasses / 10) : 1;
              if ((nMaxTaskCount * 10) < nPasses)
                nMaxTaskCount++;
              // The number of tasks we are doing - note that the each task is assumed to be 10 passes.
              int nTaskDiv = nPasses / nMaxTaskCount;
              // grinding out the tasks...
              int i;
              // The loop stops at the first failing step; i then counts the tasks that were
              // attempted.
              for (i = 0; (nRet > 0) && (i < nMaxTaskCount); ++i)
              {
                // Every task but the last gets nTaskDiv passes, and the last takes the remainder
                // so the total equals nPasses. For 25 passes: nTaskDiv = 8, giving 8 + 8 + 9.
                int nTaskPasses = nPasses;
                if ((nMaxTaskCount > 1) && (i < (nMaxTaskCount - 1)))
                  nTaskPasses = nTaskDiv;
                else if (nMaxTaskCount > 1)
                  nTaskPasses = nPasses - (i * nTaskDiv);
                MIROZO.Rhino.RhUtil.RhinoApp().SetCommandPrompt(string.Format(sStatusStr, i + 1, nMaxTaskCount));
                MIROZO.Rhino.RhUtil.RhinoApp().Wait(0);
                // Task indices are zero-based and match the number in the output file name.
                nRet = Farm.OpenTask(i);
                // begin task
                if (nRet > 0)
                {
                  // build task here...
                  nRet = Farm.TaskReadDataFile(sModel);
                  // render...
                  if (nRet >= 1)
                  {
                    string sTaskFile = string.Empty;
                    // render...
                    nRet = Farm.TaskRender(nTaskPasses);
                    // save the file...
                    if ((nRet > 0) && OutputToPng)
                    {
                      // A single-task job names its PNG after the job; multiple tasks add a
                      // 5-digit index, for example Job_00002.png.
                      sTaskFile = ((nMaxTaskCount > 1) ? sJobName + string.Format("_{0:d5}", i) : sJobName) + ".png";
                      nRet = Farm.TaskSavePng(sTaskFile, PngIncludesAlpha);
                    }
                    else if (nRet > 0)
                    {
                      // Native outputs are named by index only, for example 00002.nXtImage.
                      sTaskFile = string.Format("{0:d5}.nXtImage", i);
                      nRet = Farm.TaskSaveNative(sTaskFile);
                    }
                    // check...
                    if ((!string.IsNullOrEmpty(sTaskFile)) && (nRet > 0))
                      m_SliceFiles.Add(sOutputDir + sTaskFile);
                  }
                  // close task - increment output num...
                  if (Farm.CloseTask() < 1)
                    nRet = 0;
                }
              }
              // i is the number of tasks attempted, which is less than the total when the loop
              // stopped early.
              MIROZO.Rhino.RhUtil.RhinoApp().Print(string.Format(Localization.LocalizeString("Processed {0} of {1} tasks\n", 384),
                i, nMaxTaskCount));
            }
            else
            {
              // for Flamingo, get the number of tasks
              int nWidth = 0;
              int nHeight = 0;
              // Only the image height matters for slicing; the width is read and ignored.
              pRenderParams.FlamingoNXtArView.Resolution(ref nWidth, ref nHeight);
              // check for faux task...
              int nNumTasks = 1;
              // PNG output is never sliced, so it is rendered as one task covering the full
              // height.
              int nSliceHeight = OutputToPng ? nHeight : SliceHeight;
              // This is a ceiling of height/slice. For 600 rows and 32-row slices: 600/32 = 18,
              // and since 18*32 = 576 < 600 it becomes 19 tasks.
              int nMaxTaskCount = (OutputToPng ? 1 : Math.Max(1, nHeight / nSliceHeight));
              if ((nMaxTaskCount * nSliceHeight) < nHeight)
                nMaxTaskCount++;
              // grinding out the tasks...
              int i;
              // The loop ends when OpenTask reports no task, when any step fails, or after the
              // last slice.
              for (i = 0; (nNumTasks > 0) && (nRet > 0) && (i < nMaxTaskCount); ++i)
              {
                string sTaskFile = string.Empty;
                MIROZO.Rhino.RhUtil.RhinoApp().SetCommandPrompt(string.Format(sStatusStr, i + 1, nMaxTaskCount));
                MIROZO.Rhino.RhUtil.RhinoApp().Wait(0);
                nNumTasks = Farm.OpenTask(i);
                // begin task
                if (nNumTasks > 0)
                {
                  // write the slice
                  nRet = Farm.WriteSliceFile(nSliceHeight * i,
                    Math.Min(nSliceHeight, nHeight - (nSliceHeight * i)));
                  // read the slice
                  if (nRet > 0)
                    nRet = Farm.TaskGetSlices();
                  // open the model...
                  if (nRet > 0)
                    nRet = Farm.TaskReadDataFile(sModel);
                  // render it
                  if (nRet > 0)
                    nRet = Farm.TaskRender(Passes);
                  // save the file...
                  if ((nRet > 0) && OutputToPng)
                  {
                    sTaskFile = ((nMaxTaskCount > 1) ? sJobName + string.Format("_{0:d5}", i) : sJobName) + ".png";
                    nRet = Farm.TaskSavePng(sTaskFile, PngIncludesAlpha);
                  }
                  else if ((nRet > 0) && (!OutputToPng))
                  {
                    sTaskFile = string.Format("{0:d5}.nXtImage", i);
                    nRet = Farm.TaskSaveNative(sTaskFile);
                  }
                  // close it...be VERY sure you call this for every OpenTask
                  if (Farm.CloseTask() < 1)
                    nRet = 0;
                  // check...
                  if (!string.IsNullOrEmpty(sTaskFile))
                    m_SliceFiles.Add(sOutputDir + sTaskFile);
                }
              }
              // write out the num jobs...
              if (nRet > 0)
                nRet = Farm.WriteNumSlices(i);
              MIROZO.Rhino.RhUtil.RhinoApp().Print(string.Format(Localization.LocalizeString("Processed {0} of {1} slices\n", 879),
                i, nMaxTaskCount));
            }
            // start things....
            if (nRet > 0)
            {
              string sStartMsg = string.Empty;
              // In manual mode StartJob is not called; the user only gets a message.
              if (StartMode == StartModeFlag.StartManually)
                sStartMsg = Localization.LocalizeString("Use the Render Farmer application to start the job", 880);
              if (StartMode == StartModeFlag.StartTimer)
              {
                sStartMsg = Localization.LocalizeString("Job will start at the requested time, use Render Farmer application to monitor", 881);
                // A timed start passes the time down to the minute; seconds are not sent.
                nRet = Farm.StartJob(StartTime.Year, StartTime.Month, StartTime.Day, StartTime.Hour, StartTime.Minute);
              }
              else if (StartMode == StartModeFlag.StartNow)
              {
                sStartMsg = Localization.LocalizeString("Job started, use Render Farmer application to monitor job progress", 882);
                nRet = Farm.StartJob();
              }
              // let's let the user know the job was started...
              if ((nRet > 0) && (!string.IsNullOrEmpty(sStartMsg)))
              {
                MIROZO.Rhino.RhUtil.RhinoApp().Print(sStartMsg + "\n");
                if (bInteractive)
                  MessageBox.Show(
                    MIROZO.Rhino.RhUtil.RhinoApp().MainWnd(),
                    sStartMsg,
                    Localization.LocalizeString("Render Farm", 883),
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
              }
            }
          }
        }
        // clean-up
        if (pRenderParams != null)
          pRenderParams.ZeroOut();
        pRenderParams = null;
      }
      // The context is disposed on every path once it has been created, whether or not the job
      // folder was made.
      rhinoObsoleteCommandContext.Dispose();
      rhinoObsoleteCommandContext = null;
      // The cursor saved before the job is restored here.
      Cursor.Current = cOld;
      MIROZO.Rhino.RhUtil.RhinoApp().SetCommandPrompt(string.Empty);
      // Success requires every step, including StartJob when it was called, to have returned a
      // positive value.
      return nRet < 1 ? IRhinoCommand.result.failure : IRhinoCommand.result.success;
    }

    /// <summary>
    /// This is the main method which uses the ArMFarm object to submit a batch job to the current[default] farm.
    /// This method a CFlamingoNXtRhinoSdkRenderParams object for each file/view in the job
    /// </summary>
    /// <param name="batch_list">the list of items to render</param>
    /// <param name="rhDoc">Document whose "current" rendered view is rendered</param>
    /// <param name="bInteractive">True to allow user interaction...</param>
    /// <param name="sJobName">The name for the job - must be valid as a folder name!</param>
    /// <param name="pUpdate">optional progress callback</param>
    public IRhinoCommand.result SendBatchJob(List<FlamingoNXtBatchRenderItem> batch_list, MRhinoDoc rhDoc, bool bInteractive, string sJobName, SendBatchJobUpdateEvent pUpdate)
    {
      IRhinoCommand.result rResult = IRhinoCommand.result.success;
      try
      {
        // Batch mode is switched on for the whole call, and the finally block switches it off
        // again, even on early returns and exceptions.
        Util.FlamingoNXt().InBatchMode = true;
        string sJobError = Localization.LocalizeString("Render Farm Job Error", 936);
        if (!IsInitialized)
        {
          string sMsg = Localization.LocalizeString("Render Farm not properly initialized", 937);
          MIROZO.Rhino.RhUtil.RhinoApp().Print(sMsg + "\n");
          if (bInteractive)
            MessageBox.Show(MIROZO.Rhino.RhUtil.RhinoApp().MainWnd(), sMsg, sJobError, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
          return IRhinoCommand.result.failure;
        }
        if (batch_list == null || batch_list.Count < 1)
        {
          string sMsg = Localization.LocalizeString("Render batch list is empty", 938);
          MIROZO.Rhino.RhUtil.RhinoApp().Print(sMsg + "\n");
          if (bInteractive)
            MessageBox.Show(MIROZO.Rhino.RhUtil.RhinoApp().MainWnd(), sMsg, sJobError, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
          return IRhinoCommand.result.failure;
        }
        if (string.IsNullOrEmpty(sJobName))
        {
          string sMsg = Localization.LocalizeString("Render Farm job name not specified", 939);
          MIROZO.Rhino.RhUtil.RhinoApp().Print(sMsg + "\n");
          if (bInteractive)
            MessageBox.Show(MIROZO.Rhino.RhUtil.RhinoApp().MainWnd(), sMsg, sJobError, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
          return IRhinoCommand.result.failure;
        }
        if (rhDoc == null)
          rhDoc = RhUtil.RhinoApp().ActiveDoc();
        MRhinoCommandContext context = rhDoc == null ? null : new MRhinoCommandContext(rhDoc);
        // check for failure (this could happen during plugin startup if RenderEngine stuff is called)
        if (context == null)
        {
          string sMsg = Localization.LocalizeString("Render Farm could not determine the active Rhino document", 940);
          MIROZO.Rhino.RhUtil.RhinoApp().Print(sMsg + "\n");
          if (bInteractive)
            MessageBox.Show(MIROZO.Rhino.RhUtil.RhinoApp().MainWnd(), sMsg, sJobError, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
          return IRhinoCommand.result.failure;
        }
        Cursor cWasCursor = Cursor.Current;
        Cursor.Current = Cursors.WaitCursor;
        SetCommandPromptUpdateMessage(pUpdate, bInteractive, null, Localization.LocalizeString("Creating job folder", 941));
        // CreateJobFolder returns a positive number on success; the later steps only run while
        // nRet stays positive.
        int nRet = Farm.CreateJobFolder(sJobName);
        if (nRet > 0)
        {
          SetCommandPromptUpdateMessage(pUpdate, bInteractive, null, Localization.LocalizeString("Creating render meshes and materials", 942));
          Util.Toolkit().Archiving = true;
          CFlamingoNXtRhinoSdkRenderParams pRenderParams = null;
          CFlamingoNXtRhinoSdkRender.FlamingoNXtRender(CFlamingoNXtNetApp.PlugIn,
            context, false, null, Rectangle.Empty, false, ref pRenderParams);
          Util.Toolkit().Archiving = false;
          Cursor.Current = Cursors.WaitCursor;
          nRet = pRenderParams!=null ? 1 : 0;
          // write the job model...
          if (nRet > 0)
          {
            SetCommandPromptUpdateMessage(pUpdate, bInteractive, null, Localization.LocalizeString("Creating job model file", 943));
            string sModel = "0.nXtModel";
            // The shared model is written without a view; each batch item writes its own view
            // file, which its task reads after the model.
            nRet = Farm.WriteModelFile(sModel, pRenderParams.FlamingoNXtArDoc);
            // write each task...
            if (nRet > 0)
            {
              string sStatusStr = Localization.LocalizeString("Batch item {0} of {1}", 944);
              Size docImageSize = pRenderParams.RenderImageSize;
              // grinding out the tasks...
              int i;
              // Each batch item is one task, with the task index equal to its position in the
              // list. The loop stops at the first failing step; i then counts the tasks that were
              // attempted.
              for (i = 0; (nRet > 0) && (i < batch_list.Count); i++)
              {
                FlamingoNXtBatchRenderItem pBatch = batch_list[i];
                SetCommandPromptUpdateMessage(pUpdate, bInteractive, pBatch, string.Format(sStatusStr, i + 1, batch_list.Count));
                MIROZO.Rhino.RhUtil.RhinoApp().Wait(0);
                nRet = Farm.OpenTask(i);
                // begin task
                if (nRet > 0)
                {
                  // the Flamingo nxt views get goofy stuff if we don't set the doc's current view first
                  MIROZO.OpenNURBS.On3dmView viewToRender = pBatch.GetView(rhDoc);
                  if (viewToRender == null)
                    viewToRender = pRenderParams.RenderOn3dmView;
                  // The document's current view has to be set before the view object is created
                  // from it.
                  pRenderParams.FlamingoNXtArDoc.SetViewToRender(viewToRender);
                  // update the image view size...
                  pRenderParams.SetRenderImageSize(pBatch.UseDocumentRenderSize ? docImageSize : pBatch.RenderResolutionSettings);
                  pRenderParams.FlamingoNXtArView = pRenderParams.FlamingoNXtArDoc.NewFlamingoNXtArView(null,
                    viewToRender, pRenderParams.RenderImageSize, false, pRenderParams.RenderRhinoView,
                    pRenderParams.FlamingoNXtArDoc.PerspectiveProjection);
                  // check for failure...
                  nRet = pRenderParams.FlamingoNXtArView == null ? 0 : 1;
                  // build task here...
                  if (nRet > 0)
                    nRet = Farm.TaskReadDataFile(sModel);
                  // Each item's view file name is derived from its index, and the task then reads
                  // that same name.
                  string sView = string.Format("{0:n6}.nXtView", i);
                  if (nRet > 0)
                    nRet = Farm.WriteViewFile(sView, pRenderParams.FlamingoNXtArView);
                  if (nRet > 0)
                    nRet = Farm.TaskReadDataFile(sView);
                  // render...
                  if (nRet > 0)
                    nRet = Farm.TaskRender(pBatch.Passes);
                  // save the file...
                  if (nRet > 0)
                  {
                    // save the png file if requested...the Farmer client _doesn't_ currently support multiple pass images...(i.e.: name00001_00002.nXtImage)
                    string sPngFile = pBatch.FarmPngFile;
                    if (!string.IsNullOrEmpty(sPngFile))
                    {
                      string sExt = Path.GetExtension(sPngFile);
                      // The extension check ignores case, so "a.PNG" keeps its name while "a" or
                      // "a.jpg" gets ".png" appended.
                      if (string.IsNullOrEmpty(sExt) || (string.Compare(".png", sExt, true) != 0))
                        sPngFile += ".png";
                      // The result of the PNG save is not checked; only the native save below sets
                      // nRet.
                      Farm.TaskSavePng(sPngFile, pBatch.FarmPngFileAlpha);
                    }
                    // always save the native image...
                    nRet = Farm.TaskSaveNative(string.Format("{0:n6}.nXtImage", i));
                  }
                  // close it...be VERY sure you call this for every OpenTask
                  if (Farm.CloseTask() < 1)
                    nRet = 0;
                }
              }
              PrintUpdateMessage(pUpdate, bInteractive, null, string.Format(Localization.LocalizeString("Processed {0} of {1} tasks\n", 945), i, batch_list.Count));
              // start things....
              if (nRet > 0)
              {
                string sStartMsg = string.Empty;
                // In manual mode StartJob is not called; the user only gets a message.
                if (StartMode == StartModeFlag.StartManually)
                  sStartMsg = Localization.LocalizeString("Use the Render Farmer application to start the job", 946);
                if (StartMode == StartModeFlag.StartTimer)
                {
                  sStartMsg = Localization.LocalizeString("Job will start at the requested time, use Render Farmer application to monitor", 947);
                  nRet = Farm.StartJob(StartTime.Year, StartTime.Month, StartTime.Day, StartTime.Hour, StartTime.Minute);
                }
                else if (StartMode == StartModeFlag.StartNow)
                {
                  sStartMsg = Localization.LocalizeString("Job started, use Render Farmer application to monitor job progress", 948);
                  nRet = Farm.StartJob();
                }
                // let's let the user know the job was started...
                if ((nRet > 0) && (!string.IsNullOrEmpty(sStartMsg)))
                {
                  PrintUpdateMessage(pUpdate, bInteractive, null, sStartMsg);
                  if (bInteractive)
                    MessageBox.Show(MIROZO.Rhino.RhUtil.RhinoApp().MainWnd(), sStartMsg, Localization.LocalizeString("Render Farm", 949), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
              }
            }
            // Frees all associated scene data...
            pRenderParams.ZeroOut();
          }
          if (pRenderParams != null)
            pRenderParams.ZeroOut();
          pRenderParams = null;
        }
        // The command context is disposed on the normal path here; the early returns above happen
        // before it is created.
        context.Dispose();
        context = null;
        // The cursor saved before the job is restored here.
        Cursor.Current = cWasCursor;
        MIROZO.Rhino.RhUtil.RhinoApp().SetCommandPrompt(string.Empty);
        if (nRet < 1)
          rResult = IRhinoCommand.result.failure;
      }
      catch (Exception exc)
      {
        Util.PrintExceptionMessage(exc);
        if (bInteractive)
          Util.DisplayExceptionMessageBox(exc);
        rResult = IRhinoCommand.result.failure;
      }
      finally
      {
        // Runs on every exit path, including the early validation returns.
        Util.FlamingoNXt().InBatchMode = false;
      }
      return rResult;
    }

    /// <summary>
    /// Receives the batch item being processed, which may be null for job-level messages, together
    /// with the message text.
    /// </summary>
    public delegate void SendBatchJobUpdateEvent(FlamingoNXtBatchRenderItem batch_list, string sUpdate);
    /// <summary>
    /// Reports a progress message to the callback and/or the command prompt
    /// </summary>
    /// <param name="pUpdate">optional progress callback</param>
    /// <param name="bInteractive">True to allow user interaction...</param>
    /// <param name="batch_item">the batch item being processed, if any</param>
    /// <param name="sUpdate">the message</param>
    protected void SetCommandPromptUpdateMessage(SendBatchJobUpdateEvent pUpdate, bool bInteractive, FlamingoNXtBatchRenderItem batch_item, string sUpdate)
    {
      // Empty messages are dropped and never reach the callback.
      if (!string.IsNullOrEmpty(sUpdate))
      {
        if (pUpdate != null)
          pUpdate(batch_item, sUpdate);
        // The command prompt is updated when the call is not interactive or when there is no
        // callback; an interactive caller with a callback only gets the callback.
        if ((!bInteractive) || (pUpdate == null))
        {
          MIROZO.Rhino.RhUtil.RhinoApp().SetCommandPrompt(sUpdate);
          MIROZO.Rhino.RhUtil.RhinoApp().Wait(0);
        }
      }
    }

    /// <summary>
    /// Reports a progress message to the callback and/or the command history
    /// </summary>
    /// <param name="pUpdate">optional progress callback</param>
    /// <param name="bInteractive">True to allow user interaction...</param>
    /// <param name="batch_item">the batch item being processed, if any</param>
    /// <param name="sUpdate">the message</param>
    protected void PrintUpdateMessage(SendBatchJobUpdateEvent pUpdate, bool bInteractive, FlamingoNXtBatchRenderItem batch_item, string sUpdate)
    {
      if (!string.IsNullOrEmpty(sUpdate))
      {
        if (pUpdate != null)
          pUpdate(batch_item, sUpdate);
        // History output follows the same rule as the prompt: not interactive or no callback.
        if ((!bInteractive) || (pUpdate == null))
          MIROZO.Rhino.RhUtil.RhinoApp().Print(sUpdate + "\n");
      }
    }
    /// <summary>
    /// Gets the currently configured Render Farmer Current folder list
    /// </summary>
    /// <returns>An alphabetical list of folders null if the folder doesn't exist etc.</returns>
    public List<string> GetCurrentJobFolderList()
    {
      List<string> rFolders = null;
      try
      {
        // The list is created before the initialization check, so an uninitialized farm or a
        // missing folder yields an empty list.
        rFolders = new List<string>();
        if (IsInitialized)
        {
          // Get the Farm folder
          string sFolder = Farm.FarmFolder;
          if (Directory.Exists(sFolder))
          {
            // Let's first get a list of sub-folders...
            rFolders.AddRange(Directory.GetDirectories(sFolder));
            // sort it...
            rFolders.Sort();
          }
        }
      }
      catch { }
      return rFolders;
    }
    /// <summary>
    /// Gets a sorted list of the output files of all jobs in the farm folder
    /// </summary>
    public List<string> GetCurrentJobOutputFileList()
    {
      // Returns null when the farm is not initialized, and an empty list when no job has any
      // outputs yet.
      List<string> rFiles = null;
      try
      {
        if (IsInitialized)
        {
          rFiles = new List<string>();
          foreach (string s in GetCurrentJobFolderList())
          {
            // "Output" is the same subfolder name that SliceAndSendJob uses for its slice paths.
            if (Directory.Exists(s + Path.DirectorySeparatorChar + "Output"))
            {
              string[] arFiles = Directory.GetFiles(s + Path.DirectorySeparatorChar + "Output");
              if (arFiles != null && arFiles.Length > 0)
                rFiles.AddRange(arFiles);
            }
          }
        }
      }
      catch { }
      // The full paths are sorted, so files are grouped by job folder and then ordered by file
      // name.
      if (rFiles != null)
        rFiles.Sort();
      return rFiles;
    }
    #endregion
  }
}
