/*
 * Runs the batch render list of the active Flamingo document, either on this computer or by
 * sending it to a render farm. When the command is run interactively it only opens the batch
 * render dialog as a modal window. When scripted, RunScript asks for the render target and
 * RunScriptFarm asks for a job name before submitting the list.
 */
using System;
using System.Text;
using MIROZO.Rhino;
using MIROZO.OpenNURBS;
using Rhino.UI;
using System.Windows.Forms;

namespace FlamingoNXtNet
{
  public class CCommandFlamingoNXtBatchRender : MRhinoCommand
  {
    public override Guid CommandUUID()
    {
      return new Guid("{04DE0237-5200-4c30-A75D-58C49ED7B005}");
    }
    public override string EnglishCommandName()
    {
      return "FlamingoNXtBatchRender";
    }
    public override string LocalCommandName()
    {
      return Rhino.UI.Localize.RMACOMMANDNAME("FlamingoNXtBatchRender");
    }

    /// <summary>
    /// Perform the work of executing the command
    /// </summary>
    /// <param name="context">Parameters that are passed into the command along with some useful references</param>
    /// <returns>success or failure of the command execution</returns>
    public override IRhinoCommand.result RunCommand(IRhinoCommandContext context)
    {

      // Launches the as a modal dialog
      IRhinoCommand.result rc = IRhinoCommand.result.success;
      // Interactive runs hand all work to the dialog, and scripted runs use command line prompts
      // so they can be driven from macros.
      if (context.IsInteractive())
      {
        using (FlamingoNXtBatchRenderForm dialog = new FlamingoNXtBatchRenderForm())
        {
          // Any dialog result other than OK, including closing the window, turns the command
          // result into cancel.
          if (dialog.ShowDialog(RhUtil.RhinoApp().MainWnd()) != DialogResult.OK)
          {
            rc = IRhinoCommand.result.cancel;
          }
        }
      }
      else
      {
        // Scripting
        rc = RunScript(context);
      }

      return rc;
    }

    private IRhinoCommand.result RunScript(IRhinoCommandContext context)
    {
      IRhinoCommand.result rc = IRhinoCommand.result.success;
      MRhinoGetOption go = new MRhinoGetOption();
      if (null != go)
      {
        go.SetCommandPrompt(Localize.MIROZOLocalizeString("Render using",891));
        int renderLocalOption = go.AddCommandOption(Localize.MIROZOLocalizeCON("LocalRhino", 894));
        int renderFarmOption = go.AddCommandOption(Localize.MIROZOLocalizeCON("RenderFarm", 895));
        go.GetOption();
        // A cancelled or failed prompt result is returned unchanged. If the prompt succeeds
        // without an option being picked, rc stays success and nothing is rendered.
        rc = go.CommandResult();
        if (rc == IRhinoCommand.result.success)
        {
          if (IRhinoGet.result.option == go.GetResult())
          {
            if (null != go.Option())
            {
              if (go.Option().m_option_index == renderLocalOption)
              {
                // With no active Flamingo document this fails; otherwise the render's own result
                // becomes the command result.
                rc = Util.ActiveDoc() == null ? IRhinoCommand.result.failure : Util.ActiveDoc().BatchRender.Render( false );
              }
              else if (go.Option().m_option_index == renderFarmOption)
              {
                rc = RunScriptFarm(context);
              }
            }
          }
        }
      }

      return rc;
    }
    private IRhinoCommand.result RunScriptFarm(IRhinoCommandContext context)
    {
      IRhinoCommand.result rc = IRhinoCommand.result.success;
      // Get job name
      CFlamingoNXtArDoc doc = Util.ActiveDoc();
      if (null == doc)
        return IRhinoCommand.result.failure;

      MRhinoGetString gString = new MRhinoGetString();
      gString.SetCommandPrompt(Localize.MIROZOLocalizeString("Job name", 892));
      string default_name = Localize.MIROZOLocalizeString("Flamingo nXt Batch Render", 893);
      // The localized default is kept separately so that it can be restored if the user's answer
      // is empty.
      string default_name_result = default_name;
      gString.SetDefaultString(default_name_result);
      // Accepting nothing lets Enter keep the default name, because GetResult is then not a string
      // and default_name_result is left unchanged.
      gString.AcceptNothing(true);

      gString.GetString();
      rc = gString.CommandResult();
      if (IRhinoGet.result.@string == gString.GetResult())
        default_name_result = gString.String();

      if( rc == IRhinoCommand.result.success )
      {
        // An empty job name falls back to the default, so the farm always receives a non-empty
        // name.
        if (String.IsNullOrEmpty(default_name_result))
          default_name_result = default_name;

        FlamingoRenderFarm render_farm = new FlamingoRenderFarm();
        rc = render_farm == null ? IRhinoCommand.result.failure : IRhinoCommand.result.success;
        if (rc == IRhinoCommand.result.success)
        {
          // Initialize  with UI = false; and bShowCancel == false
          if (render_farm.Initialize(false, false))
          {
            render_farm.StartMode = FlamingoRenderFarm.StartModeFlag.StartNow;
            // The whole batch render list of the active document is sent as one job that starts at
            // once.
            rc = render_farm.SendBatchJob(doc.BatchRender.ToList(), context.m_doc, false, default_name_result, null);
          }
          else
            rc = IRhinoCommand.result.nothing;
          render_farm.Dispose();
          render_farm = null;
        }
      }
      return rc;
    }
  }
}
