using System;
using System.IO;
using ArNxtToolkit;
using MIROZO.OpenNURBS;
using MIROZO.Rhino;

namespace FlamingoNXtNet
{
  /// <summary>
  /// Reads a plant file into a toolkit plant and makes the host's plant object from it: a mesh
  /// of the generated plant carrying the plant user data. With ReplaceObject set, the new object
  /// takes the old one's place (and attributes); an old object tagged as a plant is kept instead.
  /// </summary>
  public class FlamingoNXtCreatePlant
  {
    private MArPlant m_plant;
    private string m_sPlantFile;
    private uint m_Seed;
    private On3dVector m_Xaxis = OnUtil.On_xaxis;
    private On3dVector m_Normal = OnUtil.On_zaxis;

    public MRhinoObjRef ReplaceObject { get; set; }

    /// <summary>Id of the last plant object made.</summary>
    public Guid RhinoMeshObject { get; private set; }

    public MArPlant Plant { get { return m_plant; } }

    /// <summary>Reads the plant with a new nonzero seed, upright at the origin.</summary>
    public MArPlant CreatePlant(string sPlantFile, bool bAddToDocument)
    {
      Random r = new Random();
      uint seed = 0;
      while (0 == seed)
        seed = (uint)r.Next();
      return CreatePlant(sPlantFile, OnUtil.On_origin, OnUtil.On_xaxis, OnUtil.On_zaxis, seed, bAddToDocument);
    }

    /// <summary>
    /// Reads the plant file; with bAddToDocument the plant object is made at location at once.
    /// Null when the file holds no plant or the object cannot be made.
    /// </summary>
    public MArPlant CreatePlant(string sPlantFile, On3dPoint location, On3dVector xaxis, On3dVector normal, uint seed, bool bAddToDocument)
    {
      MArPlant plant = new MArPlant();
      if (string.IsNullOrEmpty(sPlantFile) || plant.Init(sPlantFile) < 1)
      {
        plant.Dispose();
        return null;
      }
      m_plant = plant;
      m_sPlantFile = sPlantFile;
      m_Seed = seed;
      m_Xaxis = new On3dVector(xaxis);
      m_Normal = new On3dVector(normal);
      if (bAddToDocument && null == CreateRhinoPlantObject(location))
        return null;
      return plant;
    }

    /// <summary>Reads item (a plant file, named without its extension) of folder in the library folder lib.</summary>
    public MArPlant CreateLegacyPlant(string sLib, string sFolder, string sItem, bool bAddToDocument)
    {
      string dir = Path.Combine(sLib ?? "", sFolder ?? "");
      if (string.IsNullOrEmpty(sItem) || !Directory.Exists(dir))
        return null;
      string[] files = Directory.GetFiles(dir, sItem + ".ArPlant");
      return 0 == files.Length ? null : CreatePlant(files[0], bAddToDocument);
    }

    /// <summary>
    /// Adds (or replaces) the plant object at point; null when there is no plant or mesh. An object
    /// tagged as a plant (ground cover) that is replaced keeps its geometry and data; only its
    /// definition and checksum are read again from the file.
    /// </summary>
    public MRhinoObject CreateRhinoPlantObject(On3dPoint point)
    {
      if (null == m_plant || null == point)
        return null;
      IRhinoObject old = null == ReplaceObject ? null : ReplaceObject.Object();
      CFlamingoNXtPlantOnUserData tagged = null == old ? null : FlamingoNXtOnUserData<CFlamingoNXtPlantOnUserData>.GetAttributeUserData(old);
      CFlamingoNXtPlantOnUserData ud = new CFlamingoNXtPlantOnUserData();
      MRhinoObject obj = old as MRhinoObject;
      if (null != tagged && tagged.m_bObjectTaggedAsPlant)
      {
        ud.CopyFrom(tagged);
        ud.m_OnCheckSum = new OnCheckSum();
        ud.m_bModifiedPlantDefinition = false;
      }
      else
      {
        m_plant.Location = Util.ArNxt3fPointFromOn3dPoint(point);
        m_plant.SetAxes(Util.ArNxt3fVectorFromOn3dVector(m_Normal), Util.ArNxt3fVectorFromOn3dVector(m_Xaxis));
        float[] v;
        int[] f;
        m_plant.Generate(out v, out f);
        if (0 == f.Length)
          return null;
        OnMesh mesh = new OnMesh();
        for (int i = 0; i < v.Length / 3; i++)
          mesh.SetVertex(i, v[i * 3], v[i * 3 + 1], v[i * 3 + 2]);
        for (int i = 0; i < f.Length / 3; i++)
          mesh.SetTriangle(i, f[i * 3], f[i * 3 + 1], f[i * 3 + 2]);

        MRhinoDoc doc = RhUtil.RhinoApp().ActiveDoc();
        obj = doc.AddMeshObject(mesh);
        if (null != old && null != old.Document())
        {
          doc.ModifyObjectAttributes(new MRhinoObjRef(obj), old.Attributes());
          old.Document().DeleteObject(ReplaceObject);
        }

        ud.m_PlantFileName = m_sPlantFile;
        ud.m_Seed = m_Seed;
        ud.m_Location = new On3dPoint(point);
        ud.m_Xaxis = new On3dVector(m_Xaxis);
        ud.m_Normal = new On3dVector(m_Normal);
      }
      ud.m_OnCheckSum.SetFileCheckSum(m_sPlantFile);
      MArXmlWriter writer = new MArXmlWriter();
      if (writer.Init("") > 0 && m_plant.PlantDef.Write(writer) > 0)
        ud.m_PlantDefinition = writer.CloseToByteArray();
      writer.Dispose();
      FlamingoNXtOnUserData<CFlamingoNXtPlantOnUserData>.AttachAttributeUserData(obj, ud);

      RhinoMeshObject = obj.Id();
      if (null != Util.ActiveDoc())
        Util.ActiveDoc().ModifiedFlags.SetRenderMeshFlags(true);
      return obj;
    }
  }

  /// <summary>Asks for the point where the plant goes.</summary>
  public class CFlamingoNXtGetPlantPoint : MRhinoGetPoint
  {
    public IRhinoGet.result GetPlantPoint(FlamingoNXtCreatePlant plant, On3dPoint basePoint)
    {
      SetCommandPrompt(UI.Localization.LocalizeString("Plant location", 1251));
      SetBasePoint(basePoint);
      return GetPoint();
    }
  }

  /// <summary>Picks objects that carry plant user data.</summary>
  public class FlamingoNXtGetPlantObject : MRhinoGetObject
  {
    public override bool CustomGeometryFilter(IRhinoObject rh_object, IOnGeometry geometry, OnCOMPONENT_INDEX component_index)
    {
      return base.CustomGeometryFilter(rh_object, geometry, component_index)
          && null != FlamingoNXtOnUserData<CFlamingoNXtPlantOnUserData>.GetAttributeUserData(rh_object);
    }
  }
}
