/*
 * Registers a Rhino command that opens ConvertLegacyMaterialLibraryForm as a modal dialog over the
 * Rhino main window. It returns success once that dialog closes.
 */
using System;

using ArNxtToolkit;
using MIROZO.Rhino;

namespace FlamingoNXtNet
{
	public class CCommandFlamingoNXtConvertLegacyMaterialLibrary : MRhinoCommand
	{
        public CCommandFlamingoNXtConvertLegacyMaterialLibrary() : base(true, true)
        {
        }

        public override Guid CommandUUID()
		{
            // This fixed GUID is returned on every call, so the command keeps the same identity
            // across sessions.
            return new Guid("{241A5BE5-E3A6-4a1a-9E59-0D66E3589DB0}");
        }

		/// <summary>
		/// Command name in English.
		/// </summary>
		public override string EnglishCommandName()
		{
			return "FlamingoNXtConvertLegacyMaterialLibrary";
		}

		/// <summary>
		/// Localized command name.
		/// </summary>
		public override string LocalCommandName()
		{
			// This is the same text as EnglishCommandName, so the command has no translated name.
			return "FlamingoNXtConvertLegacyMaterialLibrary";
		}

		/// <summary>
		/// Run the command.
		/// </summary>
        public override IRhinoCommand.result RunCommand(IRhinoCommandContext context)
		{
			ConvertLegacyMaterialLibraryForm form = new ConvertLegacyMaterialLibraryForm();
			if(form == null)
				return IRhinoCommand.result.failure;

            // ShowDialog blocks until the form closes. Its result is ignored, so the command
            // reports success however the dialog was closed.
            form.ShowDialog(RhUtil.RhinoApp().MainWnd());

			return IRhinoCommand.result.success;
		}
	}
}
