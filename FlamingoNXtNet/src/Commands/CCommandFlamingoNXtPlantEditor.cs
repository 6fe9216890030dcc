/*
 * Opens the plant editor with no file and turns its integer result into a command result: negative
 * is failure, zero is cancel, any positive value is success.
 */
using System;
using MIROZO.Rhino;

namespace FlamingoNXtNet.Commands
{
  public class CCommandFlamingoNXtPlantEditor : FlamingoCommand
  {
    public override Guid CommandUUID()
    {
      return new Guid("{9BBD86B5-6087-4bb0-9C9D-41A89A45324D}");
    }

    public override string EnglishCommandName()
    {
      return UI.LOC.COMMANDNAME("FlamingoNXtPlantEditor");
    }

    public override IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context)
    {
      int rc = FlamingoNXtNet.FlamingoNXtPlants.PlantEditor(false, null);
      if ( rc < 0 )
        return IRhinoCommand.result.failure;

      // Only rc of zero or more reaches here, so rc < 1 means exactly zero.
      if ( rc < 1 )
        return IRhinoCommand.result.cancel;

      return IRhinoCommand.result.success;
    }
  };
}
