using System;

namespace FlamingoNXtNet
{
  /// <summary>The document's batch render list and what a farm job asks of the document.</summary>
  public partial class CFlamingoNXtArDoc
  {
    private FlamingoNXtBatchRender m_BatchRender;

    public FlamingoNXtBatchRender BatchRender
    {
      get { return m_BatchRender ?? (m_BatchRender = new FlamingoNXtBatchRender(this)); }
    }

    /// <summary>
    /// The render engine: non-zero for the progressive engine (a farm job is cut into groups of
    /// passes), 0 for the line engine (a farm job is cut into image slices).
    /// </summary>
    public int Engine { get; set; } = 1;
  }
}
