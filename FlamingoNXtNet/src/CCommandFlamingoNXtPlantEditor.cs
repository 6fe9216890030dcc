/*
 * Opens the plant editor and maps the count it returns to a command result: a negative count is
 * failure, zero is cancel, and any positive number of updates is success.
 */
using System;
using System.Windows.Forms;
using MIROZO.OpenNURBS;
using MIROZO.Rhino;
using L = Rhino.UI.Localize;

namespace FlamingoNXtNet
{
  public class CCommandFlamingoNXtPlantEditor : MIROZO.Rhino.MRhinoCommand
  {
    public override System.Guid CommandUUID()
    {
        return new System.Guid("{9BBD86B5-6087-4bb0-9C9D-41A89A45324D}");
    }

    public override string EnglishCommandName()
    {
      return "FlamingoNXtPlantEditor";
    }
    
    public override string LocalCommandName()
    {
      return L.RMACOMMANDNAME("FlamingoNXtPlantEditor");
    }

    public override IRhinoCommand.result RunCommand(IRhinoCommandContext context)
    {
      int nUpdated = FlamingoNXtPlants.PlantEditor(false, null);
      if (0 > nUpdated)
      {
        return IRhinoCommand.result.failure;
      }
      // Only zero reaches this check, because negative counts have already returned failure.
      if (0 >= nUpdated)
      {
        return IRhinoCommand.result.cancel;
      }
      return IRhinoCommand.result.success;
    }
  }
}
