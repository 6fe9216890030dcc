/*
 * Provides FlamingoCommand, the base for the plug-in's licensed commands, and the automate-render
 * command built on it. RunCommand makes Flamingo the current render plug-in when required and
 * initializes the license. It then calls the subclass's FlamingoRunCommand between floating-point
 * guard calls. Help lookups and the local name are derived from the English command name.
 */
using System;
using System.Collections.Generic;

using MIROZO.Rhino;
using MIROZO.OpenNURBS;

namespace FlamingoNXtNet.Commands
{
	#region Base FlamingoCommand for working with a Flamingo license

	public abstract class FlamingoCommand : MRhinoCommand
	{
		#region Constructors

		public FlamingoCommand() : base(){}
		public FlamingoCommand(bool bTransparent) : base(bTransparent) {}
		public FlamingoCommand(bool bTransparent, bool bDoNotRepeat) : base(bTransparent, bDoNotRepeat){}

		#endregion

		#region public Properties
		
		public bool MustBeCurrentRenderPlugIn
		{
			get { return m_bMustBeCurrentRenderPlugIn; }
			set { m_bMustBeCurrentRenderPlugIn = value; }
		} //MustBeCurrentRenderPlugIn
		
		#endregion

		#region protected member variables
		
		protected bool m_bMustBeCurrentRenderPlugIn = true;

		#endregion

		#region public Methods

		public abstract IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context);

		public override IRhinoCommand.result RunCommand(IRhinoCommandContext context)
		{
			if(MustBeCurrentRenderPlugIn)
				if(!Util.FlamingoNXt().MakeFlamingoTheCurrentRenderPlugIn())
					return IRhinoCommand.result.cancel;

			if(!Util.FlamingoNXt().LicenseManager.Initialize())
				return IRhinoCommand.result.cancel;

			// The before and after calls bracket the whole subclass run. Exceptions are caught and
			// printed in between, so the after call is reached even when FlamingoRunCommand
			// throws, and the result then stays failure.
			OnUtil.ON_FPU_BeforeSloppyCall();

			IRhinoCommand.result res = IRhinoCommand.result.failure;
			try
			{
				res = FlamingoRunCommand(context);
			}
			catch(Exception ex)
			{
				Util.PrintExceptionMessage(ex);
			}

			OnUtil.ON_FPU_AfterSloppyCall();
			
			return res;
		} //RunCommand

		/// <summary>
		/// Returns false when no help ID can be formed from the English name or no URL is found for
		/// it.
		/// </summary>
		public override bool ContextHelpURL(ref string url)
		{
			string command_id = Rhino.UI.Help.HelpDictionary.Dictionary.FormatCommandNameHelpID(this.EnglishCommandName());
			if(String.IsNullOrEmpty(command_id))
				return false;

			url = Rhino.UI.Help.HelpDictionary.Dictionary.GetCommandUrl(command_id);
			return !String.IsNullOrEmpty(url);
		} //ContextHelpURL

		public override void DoHelp()
		{
			string command_id = Rhino.UI.Help.HelpDictionary.Dictionary.FormatCommandNameHelpID(this.EnglishCommandName());
			Rhino.UI.Help.HelpDictionary.Dictionary.DoHelpURL(null, command_id);
		} //DoHelp

		public override string LocalCommandName()
		{
			// The local name is looked up from the English name, so subclasses only need to supply
			// EnglishCommandName.
			return UI.Localization.LocalizeCommandName(EnglishCommandName(), this);
		} //LocalCommandName
		#endregion
	} //End abstract class FlamingoCommand
	#endregion

	public class CCommandFlamingoNXtAutomateRender : FlamingoCommand
	{
		public override Guid CommandUUID()
		{
			return new Guid("{E8B55078-A678-4858-816D-204AFA7787EB}");
		}

		public override string EnglishCommandName()
		{
			return FlamingoNXtNet.UI.LOC.COMMANDNAME("FlamingoNXtAutomateRender");
		}
		
		public override IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context)
		{
			IRhinoCommand.result res = IRhinoCommand.result.cancel;

			try
			{
				// Interactive runs show the active document's automate-render dialog and return
				// its result; any exception is printed and turns the result into failure.
				if(context.IsInteractive())
					res = Util.ActiveDoc().AutomateRender.ShowDialog(null);
				else
					res = this.RunScript(context);
			}
			catch(System.Exception e)
			{
				Util.PrintExceptionMessage(e);
				res = IRhinoCommand.result.failure;
			}

			return res;
		} //RunCommand
		private IRhinoCommand.result RunScript(IRhinoCommandContext context)
		{
			return IRhinoCommand.result.success;
		}

	} //End class CCommandFlamingoNXtAutomateRender

} //End namespace FlamingoNXtNet.Commands
