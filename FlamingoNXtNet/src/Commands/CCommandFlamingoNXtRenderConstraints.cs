/*
 * Provides two commands that share one prompt loop, differing only in a flag that picks which set
 * of static CFlamingoNXtArView settings they edit: the render-window constraints or the render
 * constraints. The top prompt offers Passes and Time, and each opens its own sub-prompt loop.
 * Every option choice is written to the static settings at once, so a later cancel does not undo
 * earlier changes. Each limit is switched on by a bit in an integer mask (kTimeConstraint,
 * kPassConstraint). Its value is kept separately, time as a millisecond count and passes as a
 * count.
 */
using System;
using MIROZO.Rhino;
using MIROZO.OpenNURBS;
using MIROZO.Render.Flamingo;

namespace FlamingoNXtNet.Commands
{
    // Command Name:		FlamingoNXtRenderWindowConstraints
    // Command UUID:		{A0359001-08B8-4dd5-B025-0BF2EC816A9F}
    public class CCommandFlamingoNXtRenderWindowConstraints : FlamingoCommand
    {
        public override Guid CommandUUID()
        {
            return new Guid(0xA0359001, 0x08B8, 0x4dd5, 0xB0, 0x25, 0x0B, 0xF2, 0xEC, 0x81, 0x6A, 0x9F);
        }
        public override string EnglishCommandName()
        {
            return UI.LOC.COMMANDNAME("FlamingoNXtRenderWindowConstraints");
        }
        public override IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context)
        {
            return m_command.RunCommand(context);
        }

        /// <summary>
        /// Passing true makes every read and write go to the render-window constraint properties.
        /// </summary>
        private FlamingoNXtConstraintsCommand m_command = new FlamingoNXtConstraintsCommand(true);
    }

    // Command Name:		FlamingoNXtRenderConstraints
    // Command UUID:		{CD6DEB35-9C37-4699-A952-D45FDAB9DCA7}
    public class CCommandFlamingoNXtRenderConstraints : FlamingoCommand
    {
        public override Guid CommandUUID()
        {
            return new Guid(0xCD6DEB35, 0x9C37, 0x4699, 0xA9, 0x52, 0xD4, 0x5F, 0xDA, 0xB9, 0xDC, 0xA7);
        }
        public override string EnglishCommandName()
        {
            return UI.LOC.COMMANDNAME("FlamingoNXtRenderConstraints");
        }
        public override IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context)
        {
            return m_command.RunCommand(context);
        }
        /// <summary>
        /// Passing false makes every read and write go to the render constraint properties.
        /// </summary>
        private FlamingoNXtConstraintsCommand m_command = new FlamingoNXtConstraintsCommand(false);
    }

    internal class FlamingoNXtConstraintsCommand
    {
        /// <summary>
        /// Fixed at construction. Every access to the static settings in ScriptTime and
        /// ScriptPasses branches on this flag.
        /// </summary>
        private bool m_bRenderWindow = false;

        internal FlamingoNXtConstraintsCommand(bool bRenderWindow)
        {
            m_bRenderWindow = bRenderWindow;
        }

        /// <summary>
        /// Loops until the user presses Enter. A non-success command result from the prompt, or
        /// from either sub-prompt, is returned at once and ends the command.
        /// </summary>
        public IRhinoCommand.result RunCommand(IRhinoCommandContext context)
        {
            MRhinoGetOption mainOption = new MRhinoGetOption();

            mainOption.AcceptNothing(true);
            mainOption.SetCommandPrompt(UI.Localization.LocalizeString("Flamingo render constraints", 97));
            int constraintPassesOption =
                mainOption.AddCommandOption(UI.Localization.LocalizeCommandOptionName("Passes", 104));
            int constraintTimeOption =
                mainOption.AddCommandOption(UI.Localization.LocalizeCommandOptionName("Time", 105));

            bool bDone = false;
            while (!bDone)
            {
                mainOption.GetOption();
                if (mainOption.CommandResult() != IRhinoCommand.result.success)
                {
                    return mainOption.CommandResult();
                }

                // Any get result other than an option or Enter just shows the prompt again.
                if (IRhinoGet.result.option == mainOption.GetResult() && null != mainOption.Option())
                {
                    IRhinoCommand.result res = IRhinoCommand.result.success;
                    // Option indexes returned by AddCommandOption identify which entry was picked.
                    // An index matching neither leaves res as success and the loop continues.
                    if (mainOption.Option().m_option_index == constraintTimeOption)
                    {
                        res = ScriptTime(context);
                    }
                    else if (mainOption.Option().m_option_index == constraintPassesOption)
                    {
                        res = ScriptPasses(context);
                    }
                    if (res != IRhinoCommand.result.success)
                        return res;
                }
                else if (IRhinoGet.result.@return == mainOption.GetResult())
                    bDone = true;
            }
            return IRhinoCommand.result.success;
        }
        /// <summary>
        /// Seeds the prompt defaults from the stored total split into hours, minutes and seconds.
        /// Each change is then written straight back to the static settings, with the enabled bit
        /// and the time value updated independently.
        /// </summary>
        protected IRhinoCommand.result ScriptTime(IRhinoCommandContext context)
        {
            uint hrs = 0;
            uint min = 0;
            uint sec = 0;
            uint msc = 0;

            // render constraints
            uint constraintTime = m_bRenderWindow ? CFlamingoNXtArView.RenderWindowConstraintTime : CFlamingoNXtArView.RenderConstraintTime;
            // For example, a stored 5415000 gives 1 hour, 30 minutes and 15 seconds as the option
            // defaults.
            Util.FomatElapsedTime(constraintTime, out hrs, out min, out sec, out msc);

            int constraint = m_bRenderWindow ? CFlamingoNXtArView.RenderWindowConstraint : CFlamingoNXtArView.RenderConstraint;
            // The toggle starts from the current state of the time bit in the mask.
            bool bEnabled = (0 != (CFlamingoNXtArView.kTimeConstraint & constraint));

            MRhinoGetOption getOption = new MRhinoGetOption();

            getOption.AcceptNothing(true);
            getOption.SetCommandPrompt(UI.Localization.LocalizeString("Constrain by render time", 98));
            int option_Enabled =
                getOption.AddCommandOptionToggle(UI.Localization.LocalizeCommandOptionName("Enabled", 106),
                UI.Localization.LocalizeCommandOptionValue("No", 112),
                UI.Localization.LocalizeCommandOptionValue("Yes", 113),
                bEnabled);

            // Hours are bounded to 0 to 10000. Minutes and seconds are bounded to 0 to 60, so 60
            // is a legal entry rather than rolling over.
            MRhinoGet.IntegerOption hrsInt = new MRhinoGet.IntegerOption((int)hrs);
            int option_hrsInt =
                getOption.AddCommandOptionInteger(UI.Localization.LocalizeCommandOptionName("Hours", 107), hrsInt, UI.Localization.LocalizeString("Hours", 99), 0, 10000);

            MRhinoGet.IntegerOption minInt = new MRhinoGet.IntegerOption((int)min);
            int option_minInt =
                getOption.AddCommandOptionInteger(UI.Localization.LocalizeCommandOptionName("Minutes", 108), minInt, UI.Localization.LocalizeString("Minutes", 100), 0, 60);

            MRhinoGet.IntegerOption secInt = new MRhinoGet.IntegerOption((int)sec);
            int option_secInt =
                getOption.AddCommandOptionInteger(UI.Localization.LocalizeCommandOptionName("Seconds", 109), secInt, UI.Localization.LocalizeString("Seconds", 101), 0, 60);


            bool bDone = false;
            while (!bDone)
            {
                getOption.GetOption();
                if (getOption.CommandResult() != IRhinoCommand.result.success)
                {
                    return getOption.CommandResult();
                }

                if (IRhinoGet.result.option == getOption.GetResult() && null != getOption.Option())
                {
                    if (getOption.Option().m_option_index == option_Enabled)
                    {
                        // Only the time bit is set or cleared, and the other bits of the mask are
                        // kept. For example, with both bits set, turning time off leaves the pass
                        // bit on.
                        bEnabled = (getOption.Option().m_toggle_option_value > 0);
                        if (bEnabled)
                            constraint |= CFlamingoNXtArView.kTimeConstraint;
                        else
                            constraint &= ~CFlamingoNXtArView.kTimeConstraint;
                        if (m_bRenderWindow)
                            CFlamingoNXtArView.RenderWindowConstraint = constraint;
                        else
                            CFlamingoNXtArView.RenderConstraint = constraint;
                    }
                    else if (getOption.Option().m_option_index == option_hrsInt)
                    {
                        // Every part change rebuilds the total from all three parts; msc is not
                        // included, so any millisecond remainder is dropped. Example: 1 h, 30 min,
                        // 15 s gives (3600 + 1800 + 15) * 1000 = 5415000. A total past the largest
                        // 32-bit count (about 1193 h) is kept at that largest limit, not wrapped.
                        hrs = (UInt32)getOption.Number();
                        if (m_bRenderWindow)
                            CFlamingoNXtArView.RenderWindowConstraintTime = (uint)Math.Min((hrs * 3600 + min * 60 + sec) * 1000UL, uint.MaxValue);
                        else
                            CFlamingoNXtArView.RenderConstraintTime = (uint)Math.Min((hrs * 3600 + min * 60 + sec) * 1000UL, uint.MaxValue);
                    }
                    else if (getOption.Option().m_option_index == option_minInt)
                    {
                        // Because 60 minutes is allowed, 1 h 60 min stores the same total as 2 h 0
                        // min: (3600 + 3600 + 0) * 1000 = 7200000.
                        min = (UInt32)getOption.Number();
                        if (m_bRenderWindow)
                            CFlamingoNXtArView.RenderWindowConstraintTime = (uint)Math.Min((hrs * 3600 + min * 60 + sec) * 1000UL, uint.MaxValue);
                        else
                            CFlamingoNXtArView.RenderConstraintTime = (uint)Math.Min((hrs * 3600 + min * 60 + sec) * 1000UL, uint.MaxValue);
                    }
                    else if (getOption.Option().m_option_index == option_secInt)
                    {
                        // The hours and minutes used here are the values last entered in this
                        // prompt, or the defaults split from the stored total.
                        sec = (UInt32)getOption.Number();
                        if (m_bRenderWindow)
                            CFlamingoNXtArView.RenderWindowConstraintTime = (uint)Math.Min((hrs * 3600 + min * 60 + sec) * 1000UL, uint.MaxValue);
                        else
                            CFlamingoNXtArView.RenderConstraintTime = (uint)Math.Min((hrs * 3600 + min * 60 + sec) * 1000UL, uint.MaxValue);
                    }
                }
                else if (IRhinoGet.result.@return == getOption.GetResult())
                    bDone = true;
            }
            return IRhinoCommand.result.success;
        }
        /// <summary>
        /// Works like ScriptTime but for the pass-count limit. The toggle sets or clears only
        /// kPassConstraint, and the number is stored as is, in the range 0 to 10000.
        /// </summary>
        protected IRhinoCommand.result ScriptPasses(IRhinoCommandContext context)
        {
            int constraint = m_bRenderWindow ? CFlamingoNXtArView.RenderWindowConstraint : CFlamingoNXtArView.RenderConstraint;
            bool bEnabled = (0 != (CFlamingoNXtArView.kPassConstraint & constraint));

            MRhinoGetOption getOption = new MRhinoGetOption();

            getOption.AcceptNothing(true);
            getOption.SetCommandPrompt(UI.Localization.LocalizeString("Constrain by render pass count", 102));
            int option_Enabled =
                getOption.AddCommandOptionToggle(UI.Localization.LocalizeCommandOptionName("Enabled", 110),
                UI.Localization.LocalizeCommandOptionValue("No", 114),
                UI.Localization.LocalizeCommandOptionValue("Yes", 115),
                bEnabled);

            // The option's default is the currently stored pass count for the selected set.
            MRhinoGet.IntegerOption passesInt = new MRhinoGet.IntegerOption((int)(m_bRenderWindow ? CFlamingoNXtArView.RenderWindowConstraintPasses : CFlamingoNXtArView.RenderConstraintPasses));
            int option_passesInt =
                getOption.AddCommandOptionInteger(UI.Localization.LocalizeCommandOptionName("Passes", 111), passesInt, UI.Localization.LocalizeString("Number of passes", 103), 0, 10000);

            bool bDone = false;
            while (!bDone)
            {
                getOption.GetOption();
                if (getOption.CommandResult() != IRhinoCommand.result.success)
                {
                    return getOption.CommandResult();
                }

                if (IRhinoGet.result.option == getOption.GetResult() && null != getOption.Option())
                {
                    if (getOption.Option().m_option_index == option_Enabled)
                    {
                        bEnabled = (getOption.Option().m_toggle_option_value > 0);
                        if (bEnabled)
                            constraint |= CFlamingoNXtArView.kPassConstraint;
                        else
                            constraint &= ~CFlamingoNXtArView.kPassConstraint;
                        if (m_bRenderWindow)
                            CFlamingoNXtArView.RenderWindowConstraint = constraint;
                        else
                            CFlamingoNXtArView.RenderConstraint = constraint;
                    }
                    else if (getOption.Option().m_option_index == option_passesInt)
                    {
                        // Number() is cast straight to UInt32 and stored. Unlike the time values,
                        // no conversion is applied.
                        if (m_bRenderWindow)
                            CFlamingoNXtArView.RenderWindowConstraintPasses = (UInt32)getOption.Number();
                        else
                            CFlamingoNXtArView.RenderConstraintPasses = (UInt32)getOption.Number();
                    }
                }
                else if (IRhinoGet.result.@return == getOption.GetResult())
                    bDone = true;
            }
            return IRhinoCommand.result.success;
        }
    }
}
