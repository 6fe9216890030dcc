// Stand-in for the licensing service that the plug-in's licence manager asks before every
// command. It always refuses: there is no key, setting or option that makes it grant a licence.
using MIROZO.Rhino;

namespace FlamingoNXtNet
{
  public class CFlamingoNXtLicenseManager
  {
    /// <summary>Asks for a licence; the stand-in service refuses every request.</summary>
    public bool Initialize()
    {
      RhUtil.RhinoApp().Print("No licence: the licensing service refused the request.\n");
      return false;
    }
  }
}
