/*
 * Lets the user turn render time and pass-count limits on or off and set their values through
 * nested command-line option prompts. RunCommand loops on a top-level prompt and hands each choice
 * to ScriptTime or ScriptPasses, which each loop on their own prompt until Enter. Every change is
 * written at once into static settings on CFlamingoNXtArView, in either the render-window group or
 * the other group, depending on the flag given at construction. Both limits are bits in one flag
 * integer, so toggling one leaves the other bit unchanged.
 */
using System;
using System.Windows.Forms;

using MIROZO.Rhino;
using MIROZO.OpenNURBS;

namespace FlamingoNXtNet
{
    internal class FlamingoNXtConstraintsCommand
    {
        /// <summary>
        /// Chooses which of the two parallel groups of CFlamingoNXtArView settings every read and
        /// write uses. It is set only in the constructor.
        /// </summary>
        bool m_bRenderWindow;

        internal FlamingoNXtConstraintsCommand(bool bRenderWindow)
        {
            m_bRenderWindow = bRenderWindow;
        }

        /// <summary>
        /// Loops until Enter. A cancel or any other non-success, from this prompt or from either
        /// sub-prompt, ends the whole command with that result.
        /// </summary>
        public IRhinoCommand.result RunCommand(IRhinoCommandContext context)
        {
            MRhinoGetOption go = new MRhinoGetOption();
            go.AcceptNothing(true);
            go.SetCommandPrompt(Rhino.UI.Localize.MIROZOLocalizeString("Flamingo render constraints", 97));

            int passes = go.AddCommandOption(Rhino.UI.Localize.MIROZOLocalizeCON("Passes", 104));
            int time = go.AddCommandOption(Rhino.UI.Localize.MIROZOLocalizeCON("Time", 105));

            bool bQuitCmd = false;
            while (!bQuitCmd)
            {
                go.GetOption();
                if (go.CommandResult() != IRhinoCommand.result.success) return go.CommandResult();
                // Option indexes from AddCommandOption map the chosen option back to the
                // sub-prompt.
                if (IRhinoGet.result.option == go.GetResult() && null != go.Option())
                {
                    IRhinoCommand.result rc = IRhinoCommand.result.success;
                    if (go.Option().m_option_index == time) rc = ScriptTime(context);
                    else if (go.Option().m_option_index == passes) rc = ScriptPasses(context);
                    if (rc != IRhinoCommand.result.success) return rc;
                }
                else if (IRhinoGet.result.nothing == go.GetResult())
                    bQuitCmd = true;
            }
            return IRhinoCommand.result.success;
        }

        protected IRhinoCommand.result ScriptTime(IRhinoCommandContext context)
        {
            uint nTotalHrs     = 0;
            uint nTotalMinutes = 0;
            uint nTotalSeconds = 0;
            uint nMilliseconds = 0;

            // The parts returned by Util.FomatElapsedTime seed the three integer options and are
            // kept as the running parts of the total.
            uint nConstTime = m_bRenderWindow ? CFlamingoNXtArView.RenderWindowConstraintTime : CFlamingoNXtArView.RenderConstraintTime;
            Util.FomatElapsedTime(nConstTime, out nTotalHrs, out nTotalMinutes, out nTotalSeconds, out nMilliseconds);
            int nConstraint = m_bRenderWindow ? CFlamingoNXtArView.RenderWindowConstraint : CFlamingoNXtArView.RenderConstraint;
            // The shared flag word is read once. Each toggle edits this local copy and writes the
            // whole word back, so the pass bit is preserved.
            bool bUseTimeConstraint = 0 != (nConstraint & CFlamingoNXtArView.kTimeConstraint);

            MRhinoGetOption go = new MRhinoGetOption();
            go.AcceptNothing(true);
            go.SetCommandPrompt(Rhino.UI.Localize.MIROZOLocalizeString("Constrain by render time", 98));

            int enabled       = go.AddCommandOptionToggle(Rhino.UI.Localize.MIROZOLocalizeCON("Enabled", 106), Rhino.UI.Localize.MIROZOLocalizeCOV("No", 112), Rhino.UI.Localize.MIROZOLocalizeCOV("Yes", 113), bUseTimeConstraint);
            MRhinoGet.IntegerOption h_option = new MRhinoGet.IntegerOption((int)nTotalHrs);
            // The hours option is given limits 0 to 10000, and minutes and seconds 0 to 60.
            // Example: 0 h 60 min 0 s is stored as 3600000 ms.
            int hrs           = go.AddCommandOptionInteger(Rhino.UI.Localize.MIROZOLocalizeCON("Hours", 107), h_option, Rhino.UI.Localize.MIROZOLocalizeString("Hours", 99), 0.0f, 10000.0f);

            MRhinoGet.IntegerOption min_option = new MRhinoGet.IntegerOption((int)nTotalMinutes);
            int minutes       = go.AddCommandOptionInteger(Rhino.UI.Localize.MIROZOLocalizeCON("Minutes", 108), min_option, Rhino.UI.Localize.MIROZOLocalizeString("Minutes", 100), 0f, 60f);

            MRhinoGet.IntegerOption s_option = new MRhinoGet.IntegerOption((int)nTotalSeconds);
            int seconds       = go.AddCommandOptionInteger(Rhino.UI.Localize.MIROZOLocalizeCON("Seconds", 109), s_option, Rhino.UI.Localize.MIROZOLocalizeString("Seconds", 101), 0.0f, 60.0f);

            bool bQuitCmd = false;
            while (!bQuitCmd)
            {
                go.GetOption();
                if (go.CommandResult() != IRhinoCommand.result.success) return go.CommandResult();
                if (IRhinoGet.result.option == go.GetResult() && null != go.Option())
                {
                    if (go.Option().m_option_index == enabled)
                    {
                        // A toggle value above 0 means Yes. The bit is set with |= or cleared with
                        // &= ~, so other flags survive.
                        bUseTimeConstraint = 0 < go.Option().m_toggle_option_value;
                        if (bUseTimeConstraint) nConstraint |= CFlamingoNXtArView.kTimeConstraint;
                        else nConstraint &= ~CFlamingoNXtArView.kTimeConstraint;
                        if (m_bRenderWindow)
                            CFlamingoNXtArView.RenderWindowConstraint = nConstraint;
                        else
                            CFlamingoNXtArView.RenderConstraint = nConstraint;
                    }
                    else if (go.Option().m_option_index == hrs)
                    {
                        // The total is rebuilt from all three current parts every time one of them
                        // changes. For example, 1 h 2 min 3 s gives (3600 + 120 + 3) * 1000 =
                        // 3723000 ms. A total past the largest 32-bit count (about 1193 h, within
                        // the allowed 10000 hours) is kept at that largest limit, not wrapped.
                        nTotalHrs = (uint)go.Number();
                        if (m_bRenderWindow)
                            CFlamingoNXtArView.RenderWindowConstraintTime = (UInt32)Math.Min((nTotalHrs * 3600 + nTotalMinutes * 60 + nTotalSeconds) * 1000UL, UInt32.MaxValue); 
                        else
                            CFlamingoNXtArView.RenderConstraintTime = (UInt32)Math.Min((nTotalHrs * 3600 + nTotalMinutes * 60 + nTotalSeconds) * 1000UL, UInt32.MaxValue);
                    }
                    else if (go.Option().m_option_index == minutes)
                    {
                        // Same rebuild as for hours, with only the minutes part replaced. The
                        // widening to 64 bits happens at 1000UL, after the hours product, which
                        // stays within 32 bits for up to 10000 hours.
                        nTotalMinutes = (uint)go.Number();
                        if (m_bRenderWindow)
                            CFlamingoNXtArView.RenderWindowConstraintTime = (UInt32)Math.Min((nTotalHrs * 3600 + nTotalMinutes * 60 + nTotalSeconds) * 1000UL, UInt32.MaxValue); 
                        else
                            CFlamingoNXtArView.RenderConstraintTime = (UInt32)Math.Min((nTotalHrs * 3600 + nTotalMinutes * 60 + nTotalSeconds) * 1000UL, UInt32.MaxValue);
                    }
                    else if (go.Option().m_option_index == seconds)
                    {
                        // Same rebuild again, with only the seconds part replaced.
                        nTotalSeconds = (uint)go.Number();
                        if (m_bRenderWindow)
                            CFlamingoNXtArView.RenderWindowConstraintTime = (UInt32)Math.Min((nTotalHrs * 3600 + nTotalMinutes * 60 + nTotalSeconds) * 1000UL, UInt32.MaxValue); 
                        else
                            CFlamingoNXtArView.RenderConstraintTime = (UInt32)Math.Min((nTotalHrs * 3600 + nTotalMinutes * 60 + nTotalSeconds) * 1000UL, UInt32.MaxValue);
                    }
                }
                else if (IRhinoGet.result.nothing == go.GetResult())
                    bQuitCmd = true;
            }
            // Reached only on Enter. Every change has already been stored, so nothing is saved
            // here.
            return IRhinoCommand.result.success;
        }
        /// <summary>
        /// Follows the same pattern as ScriptTime for the pass bit and count, with no unit
        /// conversion because the count is stored as typed.
        /// </summary>
        protected IRhinoCommand.result ScriptPasses(IRhinoCommandContext context)
        {
            int nConstraint = m_bRenderWindow ? CFlamingoNXtArView.RenderWindowConstraint : CFlamingoNXtArView.RenderConstraint;
            bool bUseConstraint = 0 != (nConstraint & CFlamingoNXtArView.kPassConstraint);

            MRhinoGetOption go = new MRhinoGetOption();
            go.AcceptNothing(true);
            go.SetCommandPrompt(Rhino.UI.Localize.MIROZOLocalizeString("Constrain by render pass count", 102));

            int option           = go.AddCommandOptionToggle(Rhino.UI.Localize.MIROZOLocalizeCON("Enabled", 110), Rhino.UI.Localize.MIROZOLocalizeCOV("No", 114), Rhino.UI.Localize.MIROZOLocalizeCOV("Yes", 115), bUseConstraint);
            // The current stored count for the chosen group seeds the option, so Enter alone
            // leaves it unchanged.
            MRhinoGet.IntegerOption p_option = new MRhinoGet.IntegerOption((int)(m_bRenderWindow?CFlamingoNXtArView.RenderWindowConstraintPasses : CFlamingoNXtArView.RenderConstraintPasses));
            int passes           = go.AddCommandOptionInteger(Rhino.UI.Localize.MIROZOLocalizeCON("Passes", 111), p_option, Rhino.UI.Localize.MIROZOLocalizeString("Number of passes", 103), 0.0f, 10000.0f);

            bool bQuitCmd = false;
            while (!bQuitCmd)
            {
                go.GetOption();
                if (go.CommandResult() != IRhinoCommand.result.success) return go.CommandResult();
                if (IRhinoGet.result.option == go.GetResult() && null != go.Option())
                {
                    if (go.Option().m_option_index == option)
                    {
                        bUseConstraint = 0 < go.Option().m_toggle_option_value;
                        if (bUseConstraint) nConstraint |= CFlamingoNXtArView.kPassConstraint;
                        else nConstraint &= ~CFlamingoNXtArView.kPassConstraint;
                        if (m_bRenderWindow)
                            CFlamingoNXtArView.RenderWindowConstraint = nConstraint;
                        else
                            CFlamingoNXtArView.RenderConstraint = nConstraint;
                    }
                    else if (go.Option().m_option_index == passes)
                    {
                        // The option's number is cast to uint and stored directly for the chosen
                        // group.
                        if (m_bRenderWindow)
                            CFlamingoNXtArView.RenderWindowConstraintPasses = (uint)go.Number();
                        else
                            CFlamingoNXtArView.RenderConstraintPasses = (uint)go.Number();
                    }
                }
                else if (IRhinoGet.result.nothing == go.GetResult())
                    bQuitCmd = true;
            }
            return IRhinoCommand.result.success;
        }
    }
}
