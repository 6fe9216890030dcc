/*
 * Runs two command line prompts in turn. The first asks whether Flamingo nXt should become the
 * current render plug-in. The second shows, hides or toggles the Flamingo nXt dock bar. The second
 * prompt runs whatever the first returned, and its result becomes the command result.
 */
using System;
using MIROZO.Rhino;
using Rhino.UI;

namespace FlamingoNXtNet
{
  public class CCommandFlamingoNXtControlPanel : MRhinoCommand
  {
    public override Guid CommandUUID()
    {
      return new Guid("{82099339-CFA5-43d4-B137-8EF510CDF91F}");
    }

    public override string EnglishCommandName()
    {
      return "FlamingoNXtControlPanel";
    }

    public override string LocalCommandName()
    {
      return Rhino.UI.Localize.RMACOMMANDNAME("FlamingoNXtControlPanel");
    }

    public override IRhinoCommand.result RunCommand(IRhinoCommandContext context)
    {
      IRhinoCommand.result rc = IRhinoCommand.result.cancel;

      MRhinoGetOption go = new MRhinoGetOption();
      go.SetCommandPrompt(Localize.MIROZOLocalizeString("Make Flamingo nXt the current render plug-in?", 7));
      int yesOption = go.AddCommandOption(Localize.MIROZOLocalizeCON("Yes", 11));
      int noOption = go.AddCommandOption(Localize.MIROZOLocalizeCON("No", 12));

      go.GetOption();
      rc = go.CommandResult();
      if (rc == IRhinoCommand.result.success)
      {
        // Answering No, or cancelling, leaves the current render plug-in unchanged.
        if (null != go.Option() && go.Option().m_option_index == yesOption)
          Util.MakeFlamingoCurrentRenderPlugIn();
      }

      go = new MRhinoGetOption();
      if (null != go)
      {
        // The dock bar's current visibility is read first so that it can act as the default answer
        // and as the base for Toggle.
        Guid id = FlamingoNXtDockBar.ID();
        bool bShow = MIROZO.UI.MRhinoDockBarManager.IsDockBarVisible(id);
        go.SetCommandPrompt(Localize.MIROZOLocalizeString("Flamingo nXt Control Panel", 8));

        if (bShow)
          go.SetDefaultString(Localize.MIROZOLocalizeString("Show", 9));
        else
          go.SetDefaultString(Localize.MIROZOLocalizeString("Hide", 10));

        // Pressing Enter is accepted, and bShow then keeps the current visibility.
        go.AcceptNothing(true);

        int showOption = go.AddCommandOption(Localize.MIROZOLocalizeCON("Show", 13));
        int hideOption = go.AddCommandOption(Localize.MIROZOLocalizeCON("Hide", 14));
        int toggleOption = go.AddCommandOption(Localize.MIROZOLocalizeCON("Toggle", 15));

        go.GetOption();
        rc = go.CommandResult();
        if (IRhinoCommand.result.success == rc)
        {
          if (IRhinoGet.result.option == go.GetResult())
          {
            IRhinoCommandOption option = go.Option();

            // For example, if the bar is hidden, Toggle sets bShow to true.
            if (null != go.Option() && option.m_option_index == showOption)
              bShow = true;
            else if (null != option && option.m_option_index == hideOption)
              bShow = false;
            else if (null != option && option.m_option_index == toggleOption)
              bShow = !bShow;

            // The dock bar is only shown or hidden while Flamingo nXt is the current render
            // plug-in; otherwise the choice is read but not applied.
            if (Util.FlamingoNXt().IsCurrentRenderPlugIn())
              MIROZO.UI.MRhinoDockBarManager.ShowDockBar(id, bShow, false);
          }
        }
      }

      return rc;
    }
  }
}
