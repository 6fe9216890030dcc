using System;

namespace FlamingoNXtNet
{
  public static partial class Util
  {
    /// <summary>
    /// Starts the farm monitor on the render farm folder. bNoUI runs it without a window and waits
    /// for it. Returns &lt;0 on error, 0 on cancel, &gt;0 on success.
    /// </summary>
    public static int RunFarmMonitor(bool bNoUI)
    {
      string sFolder = string.Empty;
      using (FlamingoRenderFarm farm = new FlamingoRenderFarm())
      {
        if (farm.Initialize(!bNoUI, false))
          sFolder = farm.Farm.FarmFolder;
      }
      return RunProgram(AppSettings.FarmMonitorPath, string.IsNullOrEmpty(sFolder) ? "" : "\"" + sFolder + "\"", bNoUI);
    }
  }
}
