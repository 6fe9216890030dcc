/*
 * Sets the application setting that controls whether Flamingo lights are drawn on objects tagged
 * as lights. It offers Yes, No and Toggle, with the current value shown as the default. The
 * document is regenerated only when the setting actually changes.
 */
using System;
using MIROZO.Rhino;
using MIROZO.OpenNURBS;
using Rhino.UI;
using System.Windows.Forms;

namespace FlamingoNXtNet
{
  public class CCommandFlamingoNXtDrawLightsForObjectsTaggedAsLights : MRhinoCommand
  {
    public override Guid CommandUUID()
    {
      return new Guid("{137FA837-FE1C-45aa-AD33-1F3014206B6F}");
    }
    public override string EnglishCommandName()
    {
      return "FlamingoNXtDrawLightsForObjectsTaggedAsLights";
    }
    public override string LocalCommandName()
    {
      return Rhino.UI.Localize.RMACOMMANDNAME("FlamingoNXtDrawLightsForObjectsTaggedAsLights");
    }

    /// <summary>
    /// Perform the work of executing the command
    /// </summary>
    /// <param name="context">Parameters that are passed into the command along with some useful references</param>
    /// <returns>success or failure of the command execution</returns>
    public override IRhinoCommand.result RunCommand(IRhinoCommandContext context)
    {
      MRhinoGetOption go = new MRhinoGetOption();
      go.SetCommandPrompt(Localize.MIROZOLocalizeString("Draw Flamingo lights attached to objects tagged as lights?", 52));
      int yesOption = go.AddCommandOption(Localize.MIROZOLocalizeCON("Yes", 55));
      int noOption = go.AddCommandOption(Localize.MIROZOLocalizeCON("No", 56));
      int toggleOption = go.AddCommandOption(Localize.MIROZOLocalizeCON("Toggle", 57));
      // The default string shows the current setting so that the user can see what is in effect.
      if (CFlamingoNXtNetApp.App.AppSettings.DrawLightsOnTaggedLightObject)
        go.SetDefaultString(Localize.MIROZOLocalizeString("Yes", 53));
      else
        go.SetDefaultString(Localize.MIROZOLocalizeString("No", 54));
      go.AcceptNothing(false);

      go.GetOption();
      // Cancel or failure from the prompt is returned without changing the setting.
      if (go.CommandResult() != IRhinoCommand.result.success)
        return go.CommandResult();
      if (go.GetResult() == IRhinoGet.result.nothing)
        return IRhinoCommand.result.nothing;

      bool bOldValue = CFlamingoNXtNetApp.App.AppSettings.DrawLightsOnTaggedLightObject;
      if (IRhinoGet.result.option == go.GetResult())
      {
        IRhinoCommandOption option = go.Option();
        // Toggle flips the current value, and any other option sets it to true unless it is No.
        if (null != option && option.m_option_index == toggleOption)
          CFlamingoNXtNetApp.App.AppSettings.DrawLightsOnTaggedLightObject = !CFlamingoNXtNetApp.App.AppSettings.DrawLightsOnTaggedLightObject;
        else if (null != option)
          CFlamingoNXtNetApp.App.AppSettings.DrawLightsOnTaggedLightObject = (option.m_option_index != noOption) ? true : false;
      }
      // The old value is compared so that the possibly costly redraw is skipped when the choice
      // matches the current setting.
      if (bOldValue != CFlamingoNXtNetApp.App.AppSettings.DrawLightsOnTaggedLightObject)
        context.m_doc.Regen();

      return IRhinoCommand.result.success;
    }
  }
}
