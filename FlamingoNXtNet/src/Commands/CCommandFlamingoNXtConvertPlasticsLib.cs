/*
 * Defines a test command, under one fixed unlocalized name, that opens the plastics library
 * conversion dialog modally over the Rhino main window and reports success whatever the user does
 * in it.
 */
using System;

using ArNxtToolkit;
using CFlamingoNXtArMaterials;
using MIROZO.Rhino;
using MIROZO.OpenNURBS;

namespace FlamingoNXtNet.Commands
{
	#region ConvertPlasticCommand
	public class CCommandFlamingoNXtConvertPlasticsLib : FlamingoTestCommand
	{
		public override Guid CommandUUID()
		{
			return new Guid("{6363E1A7-193B-43b5-A7C2-2005DF6A41BA}");
		}

		public override string EnglishCommandName()
		{
			return "FlamingoNXtConvertPlasticsLib";
		}

		/// <summary>
		/// The local name is the same string as the English name, so this command is not
		/// translated.
		/// </summary>
		public override string LocalCommandName()
		{
			return "FlamingoNXtConvertPlasticsLib";
		}

		public override IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context)
		{
			ConvertPlasticsForm dlgConvertPlastics = new ConvertPlasticsForm();
			dlgConvertPlastics.ShowDialog(RhUtil.RhinoApp().MainWnd());
			return IRhinoCommand.result.success;
		} //End RunCommand
	} //End class CCommandFlamingoNXtConvertPlasticsLib
	#endregion

} //End namespace FlamingoNXtNet.Commands
