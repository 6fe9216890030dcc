/*
 * Shows the farm job dialog over the Rhino main window and, if the user confirms, sends the
 * document as a render-farm job. The start mode and passes come from the dialog type, and the
 * start time and job name from the dialog instance. The result is cancel when the dialog is
 * dismissed, failure when initialisation fails or anything throws, and otherwise whatever
 * SliceAndSendJob returns.
 */
using System;
using FlamingoNXtNet;
using MIROZO.Rhino;
using System.Windows.Forms;

namespace FlamingoNXtNet.Commands
{
  public class CCommandFlamingoNXtRenderFarm : FlamingoCommand
  {
    public override System.Guid CommandUUID()
    {
      //{B5C2CAB8-07F6-4bae-BB4C-9936D42E690F}
      return new System.Guid
        (0xb5c2cab8, 0x7f6, 0x4bae, 0xbb, 0x4c, 0x99, 0x36, 0xd4, 0x2e, 0x69, 0xf);
    }

    public override string EnglishCommandName()
    {
      return FlamingoNXtNet.UI.LOC.COMMANDNAME("FlamingoNXtRenderFarm");
    }

    public override IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context)
    {
      // Stays failure when Initialize returns false or when any step throws before a result is
      // assigned.
      IRhinoCommand.result rc = IRhinoCommand.result.failure;

      try
      {
        using (FarmJobForm frm_Job = new FarmJobForm())
        {
          if (frm_Job.ShowDialog(RhUtil.RhinoApp().MainWnd()) == DialogResult.OK)          
          {
            var farm = new FlamingoRenderFarm();
            try
            {
              if (farm.Initialize(context.IsInteractive(), true))
              {
                farm.StartMode = FarmJobForm.StartMode;
                farm.StartTime = frm_Job.StartDateTime;
                farm.Passes = FarmJobForm.Passes;

                rc = farm.SliceAndSendJob
                  (context.m_doc, context.IsInteractive(), frm_Job.JobName);
              }
            }
            finally
            {
              // The farm is disposed even when slicing or sending throws; the outer catch then
              // prints the error.
              if (null != farm)
              {
                farm.Dispose();
              }
            }
          }
          else
          {
            rc = IRhinoCommand.result.cancel;
          }
        }
      }
      catch (Exception e)
      {
        // Errors from the dialog, initialisation or sending are printed instead of passed on, and
        // the command reports failure.
        Util.PrintExceptionMessage(e);
      }

      return rc;
    }
  }
}
