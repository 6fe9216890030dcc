/*
 * Shows, hides or toggles the Flamingo nXt dock bar from a command-line option, then retries until
 * the bar's visibility matches the request. Three private helpers reach dock bar manager and dock
 * bar methods through reflection by name and do nothing when a method is not found. The run method
 * calls them in a loop.
 */
using System;
using MIROZO.Rhino;
using ArNxtToolkit;
using FlamingoNXtSDK;
using MIROZO.OpenNURBS;
using System.Windows.Forms;
using System.Reflection;
using MIROZO.UI;


namespace FlamingoNXtNet.Commands
{
  public class CCommandFlamingoNXtControlPanel : FlamingoCommand
  {
    public
    override System.Guid CommandUUID()
    {
      return new Guid("{82099339-CFA5-43d4-B137-8EF510CDF91F}");
    }

    public override string EnglishCommandName()
    { 
      return FlamingoNXtNet.UI.LOC.COMMANDNAME("FlamingoNXtControlPanel");
    }

    /// <summary>
    /// Looks the method up by name and invokes it with a null target, so it must be static; a
    /// missing method is silently ignored.
    /// </summary>
    private void RecalcLayout()
    {
      Type t = typeof(MRhinoDockBarManager);
      MethodInfo mi = t.GetMethod("RecalcLayout");
      if (null!=mi)
      {
        mi.Invoke(null, null);
      }
    }

    /// <summary>
    /// Returns false when there is no dock bar object or the lookup finds nothing; otherwise it
    /// passes the Flamingo dock bar ID to the manager's method.
    /// </summary>
    private bool IsDockBarVisible()
    {
      bool bVsible = false;
      if (null!=CFlamingoNXtNetApp.DockBar)
      {
        Type t = typeof(MRhinoDockBarManager);
        MethodInfo mi = t.GetMethod("IsDockBarVisible");
        if (null != mi)
        {
          bVsible = (bool)mi.Invoke(null, new object[1] { FlamingoNXtDockBar.ID() });
        }
      }
      return bVsible;
    }

    /// <summary>
    /// Invokes ForceOnScreen on the app's dock bar instance, but only while the bar is visible.
    /// </summary>
    private void ForceDockBarOnScreen()
    {
      if (IsDockBarVisible())
      {
        Type t = typeof(MRhinoUiDockBar);
        MethodInfo mi = t.GetMethod("ForceOnScreen");
        if (null != mi)
        {
          mi.Invoke(CFlamingoNXtNetApp.DockBar,null);
        }
      }
    }

    public
    override
    IRhinoCommand.result 
    FlamingoRunCommand( IRhinoCommandContext context)
    {
      IRhinoCommand.result rc = IRhinoCommand.result.cancel;
      try
      {
        MRhinoGetOption getShowOrHide = new MRhinoGetOption();
        if (null != getShowOrHide)
        {
          System.Guid guid = FlamingoNXtDockBar.ID();

          bool bShow = MIROZO.UI.MRhinoDockBarManager.IsDockBarVisible(guid);
          getShowOrHide.SetCommandPrompt(FlamingoNXtNet.UI.Localization.LocalizeString("Flamingo nXt Control Panel",8));
          if (bShow)
            getShowOrHide.SetDefaultString(FlamingoNXtNet.UI.Localization.LocalizeString("Show", 9));
          else
            getShowOrHide.SetDefaultString(FlamingoNXtNet.UI.Localization.LocalizeString("Hide", 10));
          // Pressing Enter accepts nothing and leaves bShow at the current visibility, so the loop
          // below just reapplies that state and normally ends after one pass.
          getShowOrHide.AcceptNothing(true);
          int opShow = getShowOrHide.AddCommandOption(FlamingoNXtNet.UI.Localization.LocalizeCommandOptionName("Show", 13));
          int opHide = getShowOrHide.AddCommandOption(FlamingoNXtNet.UI.Localization.LocalizeCommandOptionName("Hide", 14));
          int opToggle = getShowOrHide.AddCommandOption(FlamingoNXtNet.UI.Localization.LocalizeCommandOptionName("Toggle", 15));
          getShowOrHide.GetOption();
          rc = getShowOrHide.CommandResult();
          if (rc == IRhinoCommand.result.success)
          {
            if (IRhinoGet.result.option == getShowOrHide.GetResult() )
            {
              IRhinoCommandOption op = getShowOrHide.Option();
              if (op != null && op.m_option_index == opShow)
              {
                bShow = true;
              }
              else if (op != null && op.m_option_index == opHide)
              {
                bShow = false;
              }
              else if (op != null && op.m_option_index == opToggle)
              {
                bShow = !bShow;
              }
            }
            int i = 0;
            // Each pass requests the state, pulls a visible bar onto the screen, recalculates the
            // layout and lets the UI process pending work with Wait(0). The loop stops once
            // visibility matches bShow, or after 50 passes.
            do
            {
              MIROZO.UI.MRhinoDockBarManager.ShowDockBar(guid, bShow, false);
              if (null != CFlamingoNXtNetApp.DockBar && IsDockBarVisible())
              {
                ForceDockBarOnScreen();
              }
              RecalcLayout();
              RhUtil.RhinoApp().Wait(0);
            } while ((++i) < 50 && bShow != IsDockBarVisible());

          }
        }
      }
      catch (Exception e)
      {
        // On an exception, rc still holds cancel or the prompt's result, and that value is
        // returned.
        Util.DisplayExceptionMessageBox(e);
      }
      return rc;
    }
  }
}
