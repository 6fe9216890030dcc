/*
 * Starts the farm monitor and turns its integer result into a command result: below zero fails,
 * zero cancels, above zero succeeds.
 */
using System;
using MIROZO.Rhino;
using FlamingoNXtNet;

namespace FlamingoNXtNet.Commands
{
  public class CommandFlamingoNXtFarmMonitor : FlamingoCommand
  {
    public override Guid CommandUUID()
    {
      return new Guid("{A382F5BB-A246-4D2A-A0FC-14BC8B922581}");
    }

    public override string EnglishCommandName()
    {
      return UI.LOC.COMMANDNAME("FlamingoNXtFarmMonitor");
    }

    public override IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context)
    {
      // The argument is true when the command context is not interactive.
      int rc = FlamingoNXtNet.Util.RunFarmMonitor( !context.IsInteractive() );
      if ( rc < 0 )
        return IRhinoCommand.result.failure;

      if ( rc < 1 )
        return IRhinoCommand.result.cancel;

      return IRhinoCommand.result.success;
    }        
  };
}
