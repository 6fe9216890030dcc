/*
 * Asks on the command line whether lights attached to objects tagged as lights should be drawn. It
 * offers Yes, No and Toggle, with the current value as the default, and writes the answer into the
 * shared application setting. It regenerates the document only when that setting actually changed.
 */
using System;

using MIROZO.OpenNURBS;
using MIROZO.Rhino;
using FlamingoNXtSDK;

namespace FlamingoNXtNet.Commands
{
  public class CCommandFlamingoNXtDrawLightsForObjectsTaggedAsLights : FlamingoCommand
  {
    public override Guid CommandUUID()
    {
      return new Guid("{137FA837-FE1C-45aa-AD33-1F3014206B6F}");
    }
    public override string EnglishCommandName() { return FlamingoNXtNet.UI.LOC.COMMANDNAME("FlamingoNXtDrawLightsForObjectsTaggedAsLights"); }

    public override result FlamingoRunCommand(IRhinoCommandContext context)
    {
      
      MRhinoGetOption go = new MRhinoGetOption();
      go.SetCommandPrompt(UI.Localization.LocalizeString("Draw Flamingo lights attached to objects tagged as lights?",52));
      go.AddCommandOption(UI.Localization.LocalizeCommandOptionName("Yes",55));
      // Only the No and Toggle indices are kept, because any other picked option, including Yes,
      // switches the setting on.
      int no_index = go.AddCommandOption(UI.Localization.LocalizeCommandOptionName("No",56));
      int toggle_index = go.AddCommandOption(UI.Localization.LocalizeCommandOptionName("Toggle",57));

      if (CFlamingoNXtNetApp.App.AppSettings.DrawLightsOnTaggedLightObject)
        go.SetDefaultString(UI.Localization.LocalizeString("Yes", 53));
      else
        go.SetDefaultString(UI.Localization.LocalizeString("No",54));

      // Pressing Enter takes the default string rather than returning nothing, so the nothing
      // result below is not the usual path.
      go.AcceptNothing(false);
      go.GetOption();

      if (go.CommandResult() != result.success)
        return go.CommandResult();

      if (go.GetResult() == IRhinoGet.result.nothing)
        return result.nothing;

      // The value is captured before any change, so picking the option that matches the current
      // value leaves the view alone.
      bool previous_setting = CFlamingoNXtNetApp.App.AppSettings.DrawLightsOnTaggedLightObject;
      if (go.GetResult() == IRhinoGet.result.option)
      {
        IRhinoCommandOption o = go.Option();
        if (o != null && o.m_option_index == toggle_index)
        {
          CFlamingoNXtNetApp.App.AppSettings.DrawLightsOnTaggedLightObject = !CFlamingoNXtNetApp.App.AppSettings.DrawLightsOnTaggedLightObject;
        }
        else if (o != null)
        {
          CFlamingoNXtNetApp.App.AppSettings.DrawLightsOnTaggedLightObject = (o.m_option_index == no_index) ? false : true;
        }
      }

      if (previous_setting != CFlamingoNXtNetApp.App.AppSettings.DrawLightsOnTaggedLightObject)
        context.m_doc.Regen();

      return result.success;

    }
  }
}
