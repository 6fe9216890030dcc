using System;
using System.IO;
using System.Runtime.InteropServices;
using ArNxtToolkit;
using MIROZO.OpenNURBS;

namespace FlamingoNXtNet
{
  /// <summary>
  /// User data of a plant object: the plant file it came from and that file's checksum, the plant
  /// definition as XML bytes, the seed and the placement (location, x axis, normal). Objects
  /// tagged with a ground cover file keep their own geometry.
  /// </summary>
  [Guid("6C1E2F0A-7B44-4C1B-9E0D-3A8F5B2C9D41")]
  public class CFlamingoNXtPlantOnUserData : FlamingoNXtOnUserData<CFlamingoNXtPlantOnUserData>
  {
    public string m_PlantFileName;
    public OnCheckSum m_OnCheckSum = new OnCheckSum();
    public bool m_bTopiary;
    public bool m_bModifiedPlantDefinition;
    public byte[] m_PlantDefinition;
    public uint m_Seed;
    public On3dPoint m_Location = new On3dPoint(0, 0, 0);
    public On3dVector m_Xaxis = new On3dVector(1, 0, 0);
    public On3dVector m_Normal = new On3dVector(0, 0, 1);

    public static bool PlantFileNameIsGroundcover(string sFileName)
    {
      return !string.IsNullOrEmpty(sFileName) && string.Equals(Path.GetExtension(sFileName), ".ArGroundCover", StringComparison.OrdinalIgnoreCase);
    }

    public bool IsGroundCover { get { return PlantFileNameIsGroundcover(m_PlantFileName); } }

    /// <summary>Ground cover tags an existing object; other plants are meshes made from the definition.</summary>
    public bool m_bObjectTaggedAsPlant { get { return IsGroundCover; } }

    public void CopyFrom(CFlamingoNXtPlantOnUserData src)
    {
      m_PlantFileName = src.m_PlantFileName;
      m_OnCheckSum = src.m_OnCheckSum;
      m_bTopiary = src.m_bTopiary;
      m_bModifiedPlantDefinition = src.m_bModifiedPlantDefinition;
      m_PlantDefinition = null == src.m_PlantDefinition ? null : (byte[])src.m_PlantDefinition.Clone();
      m_Seed = src.m_Seed;
      m_Location = new On3dPoint(src.m_Location);
      m_Xaxis = new On3dVector(src.m_Xaxis);
      m_Normal = new On3dVector(src.m_Normal);
    }

    /// <summary>True when the file's checksum differs from the one taken when the plant was made.</summary>
    public bool PlantFileCheckSumChanged(string sFileName)
    {
      OnCheckSum cs = new OnCheckSum();
      cs.SetFileCheckSum(sFileName);
      return !cs.Equals(m_OnCheckSum);
    }

    /// <summary>
    /// Sets plant (a new one when null) from the stored definition and placement; null when the
    /// definition cannot be read.
    /// </summary>
    public MArPlant PlantFromUserData(MArPlant plant)
    {
      if (null == m_PlantDefinition)
        return null;
      MArPlant p = plant ?? new MArPlant();
      if (p.Init(m_PlantDefinition) < 1)
      {
        if (null == plant)
          p.Dispose();
        return null;
      }
      p.Location = Util.ArNxt3fPointFromOn3dPoint(m_Location);
      p.SetAxes(Util.ArNxt3fVectorFromOn3dVector(m_Normal), Util.ArNxt3fVectorFromOn3dVector(m_Xaxis));
      p.Topiary = m_bTopiary;
      return p;
    }

    /// <summary>Adds the plant's mesh to the render document's scene.</summary>
    public void AddPlantToDocument(CFlamingoNXtArDoc doc)
    {
      using (MArPlant plant = PlantFromUserData(null))
      {
        if (null != plant && null != doc)
          doc.AddPlant(0, plant, null);
      }
    }
  }
}
