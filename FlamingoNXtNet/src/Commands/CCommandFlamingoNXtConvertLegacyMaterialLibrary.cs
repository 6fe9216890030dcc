/*
 * Registers a command that opens the legacy material library conversion dialog modally over the
 * Rhino main window.
 */
using System;

using MIROZO.Rhino;
using FlamingoNXtNet;

namespace FlamingoNXtNet.Commands
{
	#region ConvertLegacyMaterialLibraryCommand
	public class CCommandFlamingoNXtConvertLegacyMaterialLibrary : FlamingoCommand
	{
		/// <summary>
		/// The base arguments mark the command transparent, so it can run inside another command,
		/// and not repeatable by the user.
		/// </summary>
		public CCommandFlamingoNXtConvertLegacyMaterialLibrary() : base(true /*Transparent*/, true /*IfNotRepeatableByUser*/)
		{
		}
		public override Guid CommandUUID()
		{
			return new Guid("{241A5BE5-E3A6-4a1a-9E59-0D66E3589DB0}");
		}

		public override string EnglishCommandName()
		{
			return FlamingoNXtNet.UI.LOC.COMMANDNAME("FlamingoNXtConvertLegacyMaterialLibrary");
		}
		
		public override IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context)
		{
			ConvertLegacyMaterialLibraryForm dlgConvertLegacyLib = new ConvertLegacyMaterialLibraryForm();
			if(dlgConvertLegacyLib == null)
				return IRhinoCommand.result.failure;

			// The dialog's result is ignored; the command reports success once the dialog has been
			// shown.
			dlgConvertLegacyLib.ShowDialog(RhUtil.RhinoApp().MainWnd());
			return IRhinoCommand.result.success;
		} //End FlamingoRunCommand
	} //End class CCommandFlamingoNXtConvertLegacyMaterialLibrary	
	#endregion

} //End namespace FlamingoNXtNet.Commands
