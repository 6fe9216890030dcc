using System;

namespace FlamingoNXtNet
{
  /// <summary>The sky settings the control panel's sky page reads and writes.</summary>
  public partial class CFlamingoNXtArDoc
  {
    /// <summary>The lighting channel of the sky, 0 to 7.</summary>
    public int SkyChannel { get; set; }

    /// <summary>
    /// While true, the next switch of the sun to manual placement starts from its computed position.
    /// </summary>
    public bool SyncManualSunSettings { get; set; } = true;

    public void SetRhinoDocModifiedFlag(bool bModified)
    {
      if (null != RhinoDoc)
        RhinoDoc.SetModifiedFlag(bModified);
    }
  }
}
