/*
 * Two Rhino commands with their own GUIDs and names share one implementation: each forwards
 * RunCommand to its own FlamingoNXtConstraintsCommand, and they differ only in the boolean passed
 * to its constructor (true for the window variant, false for the other).
 */
namespace FlamingoNXtNet
{
  using MIROZO.Rhino;

  public class CCommandFlamingoNXtRenderWindowConstraints : MRhinoCommand
  {
    public override System.Guid CommandUUID()
    {
      return new System.Guid("A0359001-08B8-4dd5-B025-0BF2EC816A9F");
    }

    public override string EnglishCommandName()
    {
      return "FlamingoNXtRenderWindowConstraints";
    }

    public override string LocalCommandName()
    {
      return Rhino.UI.Localize.RMACOMMANDNAME("FlamingoNXtRenderWindowConstraints");
    }

    public override IRhinoCommand.result RunCommand(IRhinoCommandContext context)
    {
      return m_command.RunCommand(context);
    }

    /// <summary>
    /// Created with true, which is the only thing that sets this command apart from
    /// CCommandFlamingoNXtRenderConstraints.
    /// </summary>
    FlamingoNXtConstraintsCommand m_command = new FlamingoNXtConstraintsCommand(true);

  }

  public class CCommandFlamingoNXtRenderConstraints : MRhinoCommand
  {
    public override System.Guid CommandUUID()
    {
      return new System.Guid("CD6DEB35-9C37-4699-A952-D45FDAB9DCA7");
    }

    public override string EnglishCommandName()
    {
      return "FlamingoNXtRenderConstraints";
    }

    public override string LocalCommandName()
    {
      return Rhino.UI.Localize.RMACOMMANDNAME("FlamingoNXtRenderConstraints");
    }

    public override IRhinoCommand.result RunCommand(IRhinoCommandContext context)
    {
      return m_command.RunCommand(context);
    }

    /// <summary>
    /// Created with false; each command class holds its own separate instance, so no state is
    /// shared between the two.
    /// </summary>
    FlamingoNXtConstraintsCommand m_command = new FlamingoNXtConstraintsCommand(false);

  }
}
