/*
 * Shows the farm job dialog. If it is confirmed with OK, the command creates a render-farm object,
 * copies the start mode and start time onto it, and slices and sends the current document as a job
 * under the entered name. The form is disposed on both the cancel path and the normal path, and
 * the farm object is disposed after use.
 */
using System;
using System.Windows.Forms;
using MIROZO.Rhino;
using MIROZO.OpenNURBS;

namespace FlamingoNXtNet
{
  public class CCommandFlamingoNXtRenderFarm : MIROZO.Rhino.MRhinoCommand
  {
    
    public CCommandFlamingoNXtRenderFarm()
    {
    }

    public override System.Guid CommandUUID()
    {
      return new System.Guid("{B5C2CAB8-07F6-4bae-BB4C-9936D42E690F}");
    }

    public override string EnglishCommandName()
    {
      return "FlamingoNXtRenderFarm";
    }

    public override string LocalCommandName()
    {
      return "FlamingoNXtRenderFarm";
    }

    public override IRhinoCommand.result RunCommand(IRhinoCommandContext context)
    {
      FarmJobForm form = new FarmJobForm();
      if(null == form)
        return IRhinoCommand.result.failure;

      if(DialogResult.OK != form.ShowDialog(RhUtil.RhinoApp().MainWnd()))
      {
        form.Dispose();
        return IRhinoCommand.result.cancel;
      }

      IRhinoCommand.result res;
      res = IRhinoCommand.result.failure;

      FlamingoRenderFarm kFarm = new FlamingoRenderFarm();
      // If Initialize fails, res stays failure and no job is sent.
      if (null != kFarm && kFarm.Initialize(context.IsInteractive(), true))
      {
          // StartMode is read from a static member of the form class, while the start time and job
          // name come from this dialog instance.
          kFarm.StartMode = FarmJobForm.StartMode;
          kFarm.StartTime = form.StartDateTime; 
          res = kFarm.SliceAndSendJob(context.m_doc, context.IsInteractive(), form.JobName);
      }
      form.Dispose();
      form = null;
      
      if (null != kFarm) 
            kFarm.Dispose();
      kFarm = null;
      
      return res;
    }
  }
}
