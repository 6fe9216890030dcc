/*
 * Defines the base for test commands, which check the render plug-in and license before running.
 * It also defines a test command that extracts form and user-control bitmaps from the executing
 * assembly, through a helper whose events report errors and progress on Rhino's command line.
 */
using System;
using MIROZO.Rhino;
using MIROZO.OpenNURBS;

namespace FlamingoNXtNet.Commands
{
	#region Test Commands derrived from CCommandFlamingo / MRhinoTestCommand
	#region FlamingoCommand

	public abstract class FlamingoTestCommand : MRhinoTestCommand
	{
		public FlamingoTestCommand() : base(){}
		public FlamingoTestCommand(bool bTransparent) : base(bTransparent) {}
		public FlamingoTestCommand(bool bTransparent, bool bDoNotRepeat) : base(bTransparent, bDoNotRepeat){}

		public bool MustBeCurrentRenderPlugIn
		{
			get { return m_bMustBeCurrentRenderPlugIn; }
			set { m_bMustBeCurrentRenderPlugIn = value; }
		}

		protected bool m_bMustBeCurrentRenderPlugIn = true;

		public abstract IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context);
		/// <summary>
		/// Unlike FlamingoCommand, this calls FlamingoRunCommand with no exception handling and no
		/// floating-point guard calls. Failing to make Flamingo the current renderer, when required
		/// (the default), or to initialize the license cancels the command.
		/// </summary>
		public override IRhinoCommand.result RunCommand(IRhinoCommandContext context)
		{
			if(MustBeCurrentRenderPlugIn)
				if(!Util.FlamingoNXt().MakeFlamingoTheCurrentRenderPlugIn())
					return IRhinoCommand.result.cancel;

			if(!Util.FlamingoNXt().LicenseManager.Initialize())
				return IRhinoCommand.result.cancel;

			return this.FlamingoRunCommand(context);
		} //OnRunCommand
	} //End abstract class FlamingoTestCommand
	#endregion

	#region FlamingoExtractFormsCommand
	public class CommandFlamingoNXtExtractForms : FlamingoTestCommand
	{
		public override Guid CommandUUID()
		{
			return new Guid("{28359EF2-DB45-46C7-9E45-7E296EB6D5C4}");
		}

		public override string EnglishCommandName()
		{
			return "FlamingoNXtExtractForms";
		}

		public override string LocalCommandName()
		{
			return "FlamingoNXtExtractForms";
		}

		private void PrintErrorMessage(string s, Exception e)
		{
			RhUtil.RhinoApp().Print(s + " :: Exception: " + e.Message + "\n");
		}
		private void PrintExceptionToOutputWindow(Exception e)
		{
		}

		private void PrintProgress(System.Type type)
		{
			RhUtil.RhinoApp().SetCommandPrompt("Generating bitmap for " + type.Name);
			RhUtil.RhinoApp().Wait(0);
		}

		public override MIROZO.Rhino.IRhinoCommand.result FlamingoRunCommand(MIROZO.Rhino.IRhinoCommandContext context)
		{
			IRhinoCommand.result res = IRhinoCommand.result.success;
			try
			{
				RhUtil.RhinoApp().SetCommandPrompt("Searching toolbars plug-in for dialog and user controls");
				RhUtil.RhinoApp().Wait(0);

				Hosting.ExtractFormAndUserControlBitmaps ext = new Hosting.ExtractFormAndUserControlBitmaps();
				// The handlers print class-creation errors to the command line and show each type
				// being processed in the prompt; general exceptions go to
				// PrintExceptionToOutputWindow.
				ext.ErrorCreatingClass += new Hosting.ExtractFormAndUserControlBitmaps.ErrorCreatingClassEvent(PrintErrorMessage);
				ext.GeneralException += new Hosting.ExtractFormAndUserControlBitmaps.GeneralExceptionEvent(PrintExceptionToOutputWindow);
				ext.Progress += new Hosting.ExtractFormAndUserControlBitmaps.ProgressEvent(PrintProgress);

				ext.ExtractResxBitmaps(System.Reflection.Assembly.GetExecutingAssembly());

			}
			catch(System.Exception ex)
			{
				// Any exception thrown by the extraction turns the result into failure.
				this.PrintExceptionToOutputWindow(ex);
				res = IRhinoCommand.result.failure;
			}
			return res;
		} //FlamingoRunCommand
	} //End class CommandFlamingoNXtExtractForms : FlamingoTestCommand
	#endregion
	#endregion

} //End namespace FlamingoNXtNet.Commands
