#if USING_V5_SDK



using MIROZO.Rhino;

 
namespace FlamingoNXtNet
{
    public class CCommandFlamingoNXtConvertPlasticsLib : MRhinoTestCommand
    {
        // Rhino Command Overrides
        // id
        public override System.Guid CommandUUID()
        {
            // {6363E1A7-193B-43b5-A7C2-2005DF6A41BA}
            return new System.Guid(0x6363e1a7, 0x193b, 0x43b5, 0xa7, 0xc2, 0x20, 0x5, 0xdf, 0x6a, 0x41, 0xba);
        }
        // English command name
        public override string EnglishCommandName()
        {
            return "FlamingoNXtConvertPlasticsLib";
        }

        // local language command name
        public override string LocalCommandName()
        {
            return "FlamingoNXtConvertPlasticsLib";
        }
        public override IRhinoCommand.result RunCommand(IRhinoCommandContext context)
        {
            ConvertPlasticsForm dlg = new ConvertPlasticsForm();
            dlg.ShowDialog( RhUtil.RhinoApp().MainWnd() );
            return IRhinoCommand.result.success;
        }
    }               
}
#endif
