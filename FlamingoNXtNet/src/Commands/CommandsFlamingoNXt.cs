/*
 * Registers four commands that point the user at outside resources: the help system, a tutorials
 * page, a web page and an update check. Each class pairs a fixed GUID with a name from
 * LOC.COMMANDNAME, and each FlamingoRunCommand returns success without checking the outcome of the
 * call it makes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using FlamingoNXtNet.UI;

using MIROZO.OpenNURBS;
using MIROZO.Rhino;

using Rhino.UI.Help;

namespace FlamingoNXtNet.Commands
{
   public class CCommandFlamingoNXtHelp : FlamingoCommand
   {
      public override Guid CommandUUID()
      {
         return new Guid("{845EEC92-E7C9-44e0-807A-8FC99CA92F4C}");
      }

      public override string EnglishCommandName()
      {
         return LOC.COMMANDNAME("FlamingoNXtHelp");
      }

      private void NeverCall()
      {
         Rhino.UI.Help.HelpDictionary.Dictionary.DoHelp("IDH_UNDOCUMENTED_COMMAND");

         Rhino.UI.Help.HelpDictionary.Dictionary.DoHelpURL(null, "UNDOCUMENTED");

         Rhino.UI.Help.HelpDictionary.Dictionary.DoHelp("IDH_WELCOME");
      }

      public override IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context)
      {
         // An empty topic is passed to the help dictionary. No other step follows, and nothing is
         // checked before success is returned.
         Rhino.UI.Help.HelpDictionary.Dictionary.DoHelp(string.Empty);
         return IRhinoCommand.result.success;
      }
   }

   public class CCommandFlamingoNXtTutorials : FlamingoCommand
   {
      public override Guid CommandUUID()
      {
         return new Guid("{6C6044E1-BA24-4EB6-9911-EC4F7CF41FF7}");
      }

      public override string EnglishCommandName()
      {
         return LOC.COMMANDNAME("FlamingoNXtTutorials");
      }

      public override IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context)
      {
         // The address itself goes through LocalizeString with its own ID, 1137, so a localized
         // table can supply a different page. That one string then feeds both the printed message
         // and the launch.
         string sURL = Localization.LocalizeString("http://www.renderer.example/page/tutorials-and-documentation", 1137);

         RhUtil.RhinoApp().Print(String.Format(Localization.LocalizeString("Loading URL {0}\n", 1066), sURL));

         // Process.Start with a URL hands it to the shell to open. A launch failure surfaces as an
         // exception from this call, not as a failure result.
         System.Diagnostics.Process.Start(sURL);

         return IRhinoCommand.result.success;
      }
   }

   public class CCommandFlamingoNXtWebPage : FlamingoCommand
   {
      public override Guid CommandUUID()
      {
         return new Guid("{88179520-BB11-48bd-9DB5-8A5586369A57}");
      }

      public override string EnglishCommandName()
      {
         return LOC.COMMANDNAME("FlamingoNXtWebPage");
      }

      public override IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context)
      {
         // Unlike the tutorials command, only the message template is localized here (ID 614); the
         // address is fixed.
         string sURL = "http://www.renderer.example//";

         RhUtil.RhinoApp().Print(String.Format(Localization.LocalizeString("Loading URL {0}\n", 614), sURL));

         System.Diagnostics.Process.Start(sURL);

         return IRhinoCommand.result.success;
      }
   }
  
   public class CCommandFlamingoNXtCheckForUpdates : FlamingoCommand
   {
      public override System.Guid CommandUUID()
      {
         return new System.Guid("{46A029BC-5A3E-4b2b-BC8A-EA1205748D57}");
      }

      public override string EnglishCommandName()
      {
         return LOC.COMMANDNAME("FlamingoNXtCheckForUpdates");
      }

      public override MIROZO.Rhino.IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context)
      {
         // All update work lives in UpdateFlamingoVersion; its outcome is not inspected.
         FlamingoNXtUpdates.UpdateFlamingoVersion();
         return IRhinoCommand.result.success;
      }
   }
}
