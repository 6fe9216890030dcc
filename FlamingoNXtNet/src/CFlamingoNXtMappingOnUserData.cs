using System;
using System.Runtime.InteropServices;

namespace FlamingoNXtNet
{
  /// <summary>
  /// User data of an object's texture mapping: the MArMapping.kType the render maps the object's
  /// materials with (kDefault until set; kUV = 7).
  /// </summary>
  [Guid("3F6B2C1D-8E4A-4D7B-A1C9-5E2F7D0B6A84")]
  public class CFlamingoNXtMappingOnUserData : FlamingoNXtOnUserData<CFlamingoNXtMappingOnUserData>
  {
    public int m_iType = (int)ArNxtToolkit.MArMapping.kType.kDefault;

    public void CopyFrom(CFlamingoNXtMappingOnUserData src)
    {
      m_iType = src.m_iType;
    }
  }
}
