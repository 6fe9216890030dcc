using System;

namespace FlamingoNXtNet
{
  /// <summary>
  /// While a farm render slices the image, whether a render shows its render window: set for the
  /// life of the object, the earlier value is back after Dispose.
  /// </summary>
  public class FlamingoRenderFarmSlicing : IDisposable
  {
    private readonly bool m_bOld;

    public static bool DisplayRenderFrame { get; private set; } = true;

    public FlamingoRenderFarmSlicing(bool bDisplayRenderFrame)
    {
      m_bOld = DisplayRenderFrame;
      DisplayRenderFrame = bDisplayRenderFrame;
    }

    public void Dispose()
    {
      DisplayRenderFrame = m_bOld;
    }
  }
}
