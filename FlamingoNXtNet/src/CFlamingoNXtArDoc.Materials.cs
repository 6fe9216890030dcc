using System;

namespace FlamingoNXtNet
{
  public partial class CFlamingoNXtArDoc
  {
    private CFlamingoNXtArMaterials m_materials;

    /// <summary>The document's render materials.</summary>
    public CFlamingoNXtArMaterials Materials
    {
      get { return m_materials ?? (m_materials = new CFlamingoNXtArMaterials(this)); }
    }

    /// <summary>
    /// The factor from model units to render units. The host stand-in has no unit system, so model
    /// units are render units and the factor is 1.
    /// </summary>
    public double GetRhinoDocScale(bool bModelToRender)
    {
      return 1.0;
    }
  }
}
