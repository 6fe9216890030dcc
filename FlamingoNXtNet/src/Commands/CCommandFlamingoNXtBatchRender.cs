/*
 * Runs a batch render of the active document's batch-render jobs. An interactive run shows a modal
 * form. A scripted run asks whether to render in this Rhino session or send the jobs to a render
 * farm. FlamingoRunCommand picks the path, and RunScript reads the option. For the farm it hands
 * off to RunScriptFarm, which asks for a job name, sets up a FlamingoRenderFarm and submits the
 * batch list.
 */
using System;
using System.Linq;
using System.Text;

using System.Windows.Forms;
using MIROZO.OpenNURBS;
using MIROZO.Rhino;

namespace FlamingoNXtNet.Commands
{
	#region FlamingoBatchRenderCommand
	public class CCommandFlamingoNXtBatchRender : FlamingoCommand
	{
		public override Guid CommandUUID()
		{
			return new Guid("{04DE0237-5200-4c30-A75D-58C49ED7B005}");
		}

		public override string EnglishCommandName()
		{
			return FlamingoNXtNet.UI.LOC.COMMANDNAME("FlamingoNXtBatchRender");
		}

		public override IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context)
		{
			IRhinoCommand.result res = IRhinoCommand.result.success;

			// Interactive runs only show the form: OK leaves the result at success, any other
			// dialog result gives cancel, and the using block disposes the form either way.
			if(context.IsInteractive())
			{
				using (FlamingoNXtBatchRenderForm batch_render_form = new FlamingoNXtBatchRenderForm())
				{
					if(batch_render_form.ShowDialog(RhUtil.RhinoApp().MainWnd()) != DialogResult.OK)
						return IRhinoCommand.result.cancel;
				}
			}
			else
			{
				res = this.RunScript(context);
			}
			return res;
		} //RunCommand

		private IRhinoCommand.result RunScript(IRhinoCommandContext context)
		{
			IRhinoCommand.result res = IRhinoCommand.result.success;
			MRhinoGetOption gOption = new MRhinoGetOption();
			if (null != gOption)
			{
				gOption.SetCommandPrompt(FlamingoNXtNet.UI.Localization.LocalizeString("Render using", 891) );
				int iLocalRhino = gOption.AddCommandOption(FlamingoNXtNet.UI.Localization.LocalizeCommandOptionName("LocalRhino", 894) );

				int iRenderFarmOption = gOption.AddCommandOption(FlamingoNXtNet.UI.Localization.LocalizeCommandOptionName("RenderFarm", 895));
				
				gOption.GetOption();

				res = gOption.CommandResult();
				// Nothing is rendered unless the prompt succeeds with an option chosen; a success
				// with no option picked falls through and returns success without doing any work.
				if (res == IRhinoCommand.result.success && gOption.GetResult() == IRhinoGet.result.option && null != gOption.Option())
				{
					if (gOption.Option().m_option_index == iLocalRhino)
					{
						// Local rendering needs an active document; without one the result is
						// failure, otherwise it is whatever BatchRender.Render returns.
						res = (Util.ActiveDoc() == null)? IRhinoCommand.result.failure : Util.ActiveDoc().BatchRender.Render(false, null);
					}
					else if(gOption.Option().m_option_index == iRenderFarmOption)
					{
						res = this.RunScriptFarm(context);
					}
				}
			}
			return res;
		}

		private IRhinoCommand.result RunScriptFarm(IRhinoCommandContext context)
		{
			IRhinoCommand.result rc = IRhinoCommand.result.success;
			CFlamingoNXtArDoc doc = Util.ActiveDoc();
			if(doc == null)
				return IRhinoCommand.result.failure;

			MRhinoGetString gs_group_name = new MRhinoGetString();
			gs_group_name.SetCommandPrompt(FlamingoNXtNet.UI.Localization.LocalizeString("Job name", 892));
			string default_job_name = FlamingoNXtNet.UI.Localization.LocalizeString("Flamingo nXt Batch Render", 893); 
			string shell_job_name = default_job_name;
			gs_group_name.SetDefaultString(shell_job_name);
			// AcceptNothing lets Enter keep the default job name; only a typed string replaces it,
			// and an empty one is turned back into the default below.
			gs_group_name.AcceptNothing(true);
			gs_group_name.GetString();

			rc = gs_group_name.CommandResult();
			if(gs_group_name.GetResult() == IRhinoGet.result.@string)
			{
				shell_job_name = gs_group_name.String();
			}

			if(rc == IRhinoCommand.result.success)
			{
				if(String.IsNullOrEmpty(shell_job_name))
					shell_job_name = default_job_name;

			FlamingoRenderFarm farm = new FlamingoRenderFarm();
			rc = (farm == null)? IRhinoCommand.result.failure : IRhinoCommand.result.success;
			if(rc == IRhinoCommand.result.success)
			{
				// When Initialize fails the result is nothing rather than failure. Otherwise the
				// jobs are sent to start at once, as a new list built from the document's batch
				// render entries, together with the command's document.
				if (farm.Initialize(false, false))
				{
					farm.StartMode = FlamingoRenderFarm.StartModeFlag.StartNow;
					rc = farm.SendBatchJob(doc.BatchRender.ToList(), context.m_doc, false, shell_job_name, null);
				}
				else
				{
					rc = IRhinoCommand.result.nothing;
				}
					// The farm is disposed on both branches once the send has returned.
					farm.Dispose();
				farm = null;
			}
			}
			return rc;

		} //End RunFarm
	} //End class CCommandFlamingoNXtBatchRender
	#endregion
} //End namespace FlamingoNXtNet.Commands
