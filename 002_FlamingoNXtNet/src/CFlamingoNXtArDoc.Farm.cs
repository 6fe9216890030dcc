using System;

namespace FlamingoNXtNet
{
  public partial class CFlamingoNXtArDoc
  {
    /// <summary>
    /// The render method the farm splits a job by: 0 renders line by line (one task), any other
    /// value progressively (tasks of 10 passes). The batch render area owns this member.
    /// </summary>
    public int Engine { get; set; } = 1;
  }
}
