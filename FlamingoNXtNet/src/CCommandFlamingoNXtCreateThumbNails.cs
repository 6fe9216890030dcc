/*
 * Renders a preview thumbnail for each *.ArMaterial file in a folder and writes the thumbnail back
 * into that file. RunCommand asks for the folder, the render time and whether existing thumbnails
 * should be redone. It then walks the files, checking for Escape or command cancel before each
 * one. CreateThumbnail reuses one preview control across files, renders for a fixed time, and
 * exports the material only when a thumbnail results. The static settings keep the last answers
 * for the next run in the same session.
 */
using System;
using MIROZO.Rhino;
using MIROZO.OpenNURBS;
using Rhino.UI;
using System.Windows.Forms;
using System.Drawing;

namespace FlamingoNXtNet
{
  public class CCommandFlamingoNXtCreateThumbNails : MRhinoCommand
  {
    // Private data
    static private string m_sFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
    static private int m_iRenderTimeInSeconds = 5;
    static private bool m_bForceUpdate = false;

    /// <summary>
    /// The preview control is created on first use by CreateThumbnail and released in RunCommand's
    /// cleanup.
    /// </summary>
    private FlamingoNXtMaterialPreviewControl m_PreviewControl = null;

    public override Guid CommandUUID()
    {
      return new Guid("{1C8C5BF8-5F5C-4df6-AE31-4C7664B54F96}");
    }
    public override string EnglishCommandName()
    {
      return "FlamingoNXtCreateThumbNails";
    }
    public override string LocalCommandName()
    {
      return Rhino.UI.Localize.RMACOMMANDNAME("FlamingoNXtCreateThumbNails");
    }

    /// <summary>
    /// Perform the work of executing the command
    /// </summary>
    /// <param name="context">Parameters that are passed into the command along with some useful references</param>
    /// <returns>success or failure of the command execution</returns>
    public override IRhinoCommand.result RunCommand(IRhinoCommandContext context)
    {
      IRhinoCommand.result result = IRhinoCommand.result.success;
      FlamingoNXtEscapeKeyDownHook hook = null;
      bool bEscapePressed = false;
      try
      {
        FolderBrowserDialog folder_dialog = new FolderBrowserDialog();
        folder_dialog.Description = Localize.MIROZOLocalizeString( "Select material file folder to process",16);
        folder_dialog.ShowNewFolderButton = false;
        folder_dialog.SelectedPath = m_sFolder;
        switch (folder_dialog.ShowDialog(RhUtil.RhinoApp().MainWnd()))
        {
          case DialogResult.Cancel:
            return IRhinoCommand.result.cancel;
          case DialogResult.OK:
            m_sFolder = folder_dialog.SelectedPath;

            // The entered value is stored in the static field, so it becomes the default next
            // time.
            result = RhUtil.RhinoGetInteger(Localize.MIROZOLocalizeString("Seconds to render the preview", 17), true, ref m_iRenderTimeInSeconds, 3.0);
            if (result != IRhinoCommand.result.success)
              return (result);

            MRhinoGetOption go = new MRhinoGetOption();
            go.SetCommandPrompt(Localize.MIROZOLocalizeString("Force preview to update?", 18));
                go.AcceptNothing( true );
                int iYesOption = go.AddCommandOption(Localize.MIROZOLocalizeCON("Yes", 26));
                go.AddCommandOption(Localize.MIROZOLocalizeCON("No", 27));
                // The default answer shows the previous choice, and pressing Enter keeps
                // m_bForceUpdate as it was.
                if (m_bForceUpdate)
                  go.SetDefaultString(Localize.MIROZOLocalizeString("Yes", 19));
                else
                  go.SetDefaultString(Localize.MIROZOLocalizeString("No", 20));

            go.GetOption();
            if (go.CommandResult() != IRhinoCommand.result.success)
              return go.CommandResult();
            if (go.GetResult() == IRhinoGet.result.option && null != go.Option())
            {
              m_bForceUpdate = go.Option().m_option_index == iYesOption;
            }

            // The Escape hook is enabled before the loop so that a key press during the long
            // render waits can stop processing.
            hook = new FlamingoNXtEscapeKeyDownHook();
            if( null != hook ) 
              hook.Enable();

            // Process the cache files and path
            string[] files = System.IO.Directory.GetFiles(folder_dialog.SelectedPath, "*.ArMaterial");
            // The estimate adds a fixed 2 seconds per file to the render time and is passed in
            // milliseconds. For example, 10 files at 5 seconds gives 10 × 7 × 1000 = 70000.
            int iPerItemOverheadSeconds = 2;
            RhUtil.RhinoApp().SetCommandPrompt( String.Format(Localize.MIROZOLocalizeString("{0} Material files to process at {1} seconds each (includes per item overhead), total estimated time {2}", 21), files.Length, iPerItemOverheadSeconds + m_iRenderTimeInSeconds, CFlamingoNXtStringUtils.FomatElapsedTime((uint)(1000 * (iPerItemOverheadSeconds + m_iRenderTimeInSeconds) * files.Length ))));
            for (int i = 0; i < files.Length; i++)
            {
              string sFile = files[i];
              // Waiting with zero lets Rhino process pending messages, so the Escape key and
              // cancel state are current before they are checked.
              RhUtil.RhinoApp().Wait(0);

              bEscapePressed = hook.EscapeKeyPressed || RhUtil.RhinoApp().CommandCanceled();
              if (bEscapePressed)
                break;

              Guid id = System.Guid.Empty;
              CFlamingoNXtArMaterials.CArMaterial mat = new CFlamingoNXtArMaterials.CArMaterial();
              // A file that cannot be imported is reported and skipped, and the loop goes on with
              // the next file.
              if (false == mat.Import(sFile, false, null, out id))
                RhUtil.RhinoApp().Print(String.Format(Localize.MIROZOLocalizeString("{0}) Unable to load material file:\"{1}\"\n", 22), i, System.IO.Path.GetFileName(sFile)));
              else
              {
                // Check to see if we've already created a preview ball
                if (MaterialHasThumbnail(ref mat) && false == m_bForceUpdate)
                  RhUtil.RhinoApp().Print(String.Format(Localize.MIROZOLocalizeString("{0}) Preview bitmap existed for file:\"{1}\"\n", 23), i, System.IO.Path.GetFileName(sFile)));
                else
                {
                  RhUtil.RhinoApp().Print(String.Format(Localize.MIROZOLocalizeString("{0}) Generating preview image for:\"{1}\"\n", 24), i, System.IO.Path.GetFileName(sFile)));
                  if (CreateThumbnail(ref mat, sFile) == false)
                    RhUtil.RhinoApp().Print(Localize.MIROZOLocalizeString("\t**error** Generating preview thumbnail\n", 25));
                }
              }
            }
            // Breaking out of the switch lets the cleanup below run, including after an Escape.
            break;
          case DialogResult.Abort:
          default:
            return IRhinoCommand.result.failure;
        }
      }
      catch (System.Exception e)
      {
        // Exceptions are printed rather than rethrown, so the cleanup and garbage collection still
        // run. The command then reports success unless Escape was pressed.
        Util.PrintExceptionMessage(e);
      }

      // Cleanup
      try
      {
        // The preview render is stopped before the control is released, so no render is left
        // running.
        if (null != m_PreviewControl)
        {
          m_PreviewControl.Stop();
          m_PreviewControl.Dispose();
          m_PreviewControl = null;
        }
        if (null != hook)
        {
          hook.Dispose();
          hook = null;
        }
      }
      catch (System.Exception e)
      {
        Util.PrintExceptionMessage(e);
      }

      // Force garbage collection
      Util.GarbageCollect(true);

      // A run stopped by Escape or by command cancel reports cancel; otherwise it reports success,
      // even when single files failed.
      if( bEscapePressed == false )
        return IRhinoCommand.result.success;
      return IRhinoCommand.result.cancel;
    }

    /// <summary>
    /// The thumbnail's width is used as the test for whether a thumbnail exists; a width of 0 means
    /// none.
    /// </summary>
    protected bool MaterialHasThumbnail( ref CFlamingoNXtArMaterials.CArMaterial mat )
    {
      int width = 0;

      mat.Thumbnail(ref width);

      return width > 0;
    }

    protected bool CreateThumbnail(ref CFlamingoNXtArMaterials.CArMaterial mat, string sFileName)
    {
      if( null == m_PreviewControl )
        m_PreviewControl = new FlamingoNXtMaterialPreviewControl();

      if( null == m_PreviewControl )
        return false;
      // Every thumbnail is rendered at 200 by 200 pixels.
      m_PreviewControl.Size = new Size(200, 200);

      if (!m_PreviewControl.Init(ref mat))
        return false;

      // Start the render process of the preview ball
      m_PreviewControl.Start();

      // The render time is never below 3 seconds, so an entered 1 still waits 3000 ms.
      RhUtil.RhinoApp().Wait((uint) System.Math.Max(3, m_iRenderTimeInSeconds) * 1000);

      // "Stop" the render process
      m_PreviewControl.Stop();

      // Get the bitmap
      Bitmap bmp = m_PreviewControl.GetPreviewBitmap();
      if (null != bmp)
      {
        // The bitmap is handed to the material before being disposed here, and
        // MaterialHasThumbnail then decides success.
        mat.ThumbnailImage = bmp;
        bmp.Dispose();
        bmp = null;
      }

      bool bSucess = MaterialHasThumbnail(ref mat);
      // The material file is overwritten only when a thumbnail resulted, so failed renders leave
      // the file unchanged.
      if (bSucess)
        mat.Export(sFileName);

      // Want to remove as much of the memory as is possible at this point
      System.GC.Collect();
      // Waiting for finalizers after collection releases the memory of each render before the next
      // file starts.
      System.GC.WaitForPendingFinalizers();

      return (bSucess);
    }
  }
}
