using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ArNxtToolkit;

namespace FlamingoNXtNet
{
  /// <summary>
  /// The decals of one object, kept in its attributes' user data; the first one is drawn first.
  /// Read an object's decals with FlamingoNXtOnUserData&lt;CFlamingoNXtDecalOnUserData&gt;.GetAttributeUserData(obj).
  /// </summary>
  [Guid("6A1F3E52-9C2B-4D7E-8B41-2F5D0C9A7E13")]
  public class CFlamingoNXtDecalOnUserData : FlamingoNXtOnUserData<CFlamingoNXtDecalOnUserData>
  {
    private List<FlamingoNXtArDecal> m_decals = new List<FlamingoNXtArDecal>();

    public List<FlamingoNXtArDecal> Decals { get { return m_decals; } }

    /// <summary>A copy holding copies of the decals.</summary>
    public new CFlamingoNXtDecalOnUserData Duplicate()
    {
      CFlamingoNXtDecalOnUserData ud = new CFlamingoNXtDecalOnUserData();
      foreach (FlamingoNXtArDecal decal in m_decals)
        ud.m_decals.Add(new FlamingoNXtArDecal(decal));
      return ud;
    }

    /// <summary>Index of the first decal with the same image, values and placement; -1 if none.</summary>
    public int MachingDecalIndex(FlamingoNXtArDecal decal)
    {
      return m_decals.FindIndex(d => IsSameDecal(d, decal));
    }

    public FlamingoNXtArDecal FindMachingDecal(FlamingoNXtArDecal decal)
    {
      int index = MachingDecalIndex(decal);
      return index < 0 ? null : m_decals[index];
    }

    private static bool IsSameDecal(MArDecal a, MArDecal b)
    {
      if (null == a || null == b)
        return false;
      return a.Name == b.Name && a.Projection == b.Projection && a.Flags == b.Flags && a.Strength == b.Strength
          && a.Bump == b.Bump && a.XScale == b.XScale && a.YScale == b.YScale && a.ZScale == b.ZScale
          && a.Location.Equals(b.Location) && a.XAxis.Equals(b.XAxis) && a.YAxis.Equals(b.YAxis);
    }
  }
}
