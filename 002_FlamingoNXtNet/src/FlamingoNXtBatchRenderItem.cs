using System;
using System.Drawing;
using MIROZO.OpenNURBS;
using MIROZO.Rhino;

namespace FlamingoNXtNet
{
  /// <summary>
  /// One view of a batch render job, as far as the render farm reads it (image size, passes, PNG to
  /// save). The batch render area owns this class; this plain one only lets the farm build.
  /// </summary>
  public class FlamingoNXtBatchRenderItem
  {
    public bool UseDocumentRenderSize { get; set; } = true;
    public Size RenderResolutionSettings { get; set; }
    public int Passes { get; set; } = 1;
    public string FarmPngFile { get; set; }
    public bool FarmPngFileAlpha { get; set; }

    /// <summary>The item's view; null: the farm renders the document's current view.</summary>
    public On3dmView GetView(MRhinoDoc doc)
    {
      return null;
    }
  }
}
