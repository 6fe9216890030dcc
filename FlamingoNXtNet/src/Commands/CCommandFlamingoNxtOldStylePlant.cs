/*
 * Places a legacy plant in four steps. A form picks the library, folder and item, the plant is
 * built from that choice, the user picks an insertion point, and a Rhino object is created there.
 * Each step runs only if the one before it succeeded, and its result becomes the command result.
 */
using System;
using MIROZO.Rhino;
using ArNxtToolkit;
using FlamingoNXtSDK;
using MIROZO.OpenNURBS;

namespace FlamingoNXtNet.Commands
{
  public class CCommandFlamingoNxtOldStylePlant : FlamingoCommand
  {
    public
    override Guid CommandUUID()
    {
      return new Guid("{DEC8D5E4-FE1E-44d7-AFAF-354D8A007EAA}");
    }

    public override string EnglishCommandName()
    { 
      return FlamingoNXtNet.UI.LOC.COMMANDNAME("FlamingoNxtOldStylePlant");
    }

    /// <summary>
    /// These are static, so the last library, folder and item chosen persist between runs. They are
    /// passed by ref both to preset the form and to receive its choice.
    /// </summary>
    private static string m_sDefaultLib = string.Empty;
    private static string m_sDefaultFolder = string.Empty;
    private static string m_sDefaultItem = string.Empty;


    public
    override IRhinoCommand.result FlamingoRunCommand( IRhinoCommandContext context)
    {
      // The form runs outside the try block; if it does not return success, its result is returned
      // unchanged.
      IRhinoCommand.result rc = FlamingoNXtNet.WinForms.LegacyPlantForm.GetPlant(null,
                                                                                 context.m_doc,
                                                                                 ref m_sDefaultLib,
                                                                                 ref m_sDefaultFolder,
                                                                                 ref m_sDefaultItem);
      try
      {
        if (rc == IRhinoCommand.result.success)
        {
          FlamingoNXtCreatePlant fnxp = new FlamingoNXtCreatePlant();
          if (null!=fnxp)
          {
            if (null==fnxp.CreateLegacyPlant(m_sDefaultLib,
                                           m_sDefaultFolder,
                                           m_sDefaultItem,
                                           false))
            {
              rc = IRhinoCommand.result.failure;
              RhUtil.RhinoApp().Print(FlamingoNXtNet.UI.Localization.LocalizeString("Error generating plant\n",1250));
            }
            else
            {
              CFlamingoNXtGetPlantPoint gpp = new CFlamingoNXtGetPlantPoint();
              if (null!=gpp)
              {
                  // The point prompt starts from the world origin. Canceling it sets rc to that
                  // prompt's result, and no object is created.
                  gpp.GetPlantPoint(fnxp, OnUtil.On_origin);
                  rc = gpp.CommandResult();
                  if (rc == IRhinoCommand.result.success)
                  {
                      if (null == fnxp.CreateRhinoPlantObject(gpp.Point()))
                      {
                          rc = IRhinoCommand.result.failure;
                      }
                      else
                      {
                          rc = IRhinoCommand.result.success;
                      }
                  }

              }
            }
          }
        }
      }
      catch (Exception e)
      {
        // Any exception during creation is printed and turns the result into failure.
        Util.PrintExceptionMessage(e);
        rc = IRhinoCommand.result.failure;
      }
      return rc;
     }
    }
}
