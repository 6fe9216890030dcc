using System;

namespace FlamingoNXtNet
{
  /// <summary>
  /// While a farm job builds its scene: the toolkit archives (a render only builds the scene and
  /// hands it back) and DisplayRenderFrame says whether that render still shows its render window.
  /// Both earlier values are back after Dispose.
  /// </summary>
  public class FlamingoRenderFarmSlicing : IDisposable
  {
    private readonly bool m_bOldDisplayRenderFrame;
    private readonly bool m_bOldArchiving;

    public static bool DisplayRenderFrame { get; private set; }

    public FlamingoRenderFarmSlicing(bool bDisplayRenderFrame)
    {
      m_bOldDisplayRenderFrame = DisplayRenderFrame;
      m_bOldArchiving = Util.Toolkit().Archiving;
      DisplayRenderFrame = bDisplayRenderFrame;
      Util.Toolkit().Archiving = true;
    }

    public void Dispose()
    {
      DisplayRenderFrame = m_bOldDisplayRenderFrame;
      Util.Toolkit().Archiving = m_bOldArchiving;
    }
  }
}
