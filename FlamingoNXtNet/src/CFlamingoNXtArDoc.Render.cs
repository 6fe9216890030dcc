using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using ArNxtToolkit;
using MIROZO.OpenNURBS;
using MIROZO.Rhino;

namespace FlamingoNXtNet
{
  /// <summary>
  /// The render scene: the host document's meshes (group 0), the shared instance definitions
  /// (groups of their own, placed by instances), its lights, and the views that raytrace it.
  /// </summary>
  public partial class CFlamingoNXtArDoc
  {
    private readonly FlamingoNXtInstObjRecList m_InstanceObjRefList = new FlamingoNXtInstObjRecList();
    private readonly Dictionary<int, MArMaterial> m_MeshMaterials = new Dictionary<int, MArMaterial>();
    private readonly List<IOnLight> m_SceneLights = new List<IOnLight>();
    private On3dmView m_ViewToRender;
    private bool m_bGroundPlaneLoaded;

    /// <summary>The instance definitions shared in the scene, each with its group.</summary>
    public FlamingoNXtInstObjRecList InstanceObjRefList { get { return m_InstanceObjRefList; } }

    /// <summary>True once a mesh went into the scene since it was last emptied.</summary>
    public bool AddRhinoObjectMeshCalled { get; private set; }

    /// <summary>The host lights in the scene (the engine stand-in renders without lights).</summary>
    public IList<IOnLight> SceneLights { get { return m_SceneLights.AsReadOnly(); } }

    public int NumLightingChannels { get; set; } = 1;

    /// <summary>Channels 0 to the highest one a light source uses (the sky's; lights tagged on objects add theirs).</summary>
    public int LightGuidNumLightingChannels { get { return SkyChannel + 1; } }

    /// <summary>The projection of views rendering perspective host views.</summary>
    public int PerspectiveProjection { get; set; } = (int)MArView.kProjectionType.kPerspective;

    public bool DepthOfFieldEnabled { get; set; }
    public float DepthOfField { get; set; }
    public float FocalDistance { get; set; }

    public PostProcess.PostProcessListTable PostProcessListTable { get; } = new PostProcess.PostProcessListTable();

    /// <summary>Empties the scene; it is built again from the document, so the modified flags are cleared.</summary>
    public new void RemoveAllGeometry()
    {
      base.RemoveAllGeometry();
      m_InstanceObjRefList.Clear();
      m_MeshMaterials.Clear();
      m_SceneLights.Clear();
      AddRhinoObjectMeshCalled = false;
      m_bGroundPlaneLoaded = false;
      ModifiedFlags.SetLightFlags(false);
      ModifiedFlags.SetMaterialFlags(false);
      ModifiedFlags.SetRenderMeshFlags(false);
    }

    /// <summary>
    /// Adds the object's meshes, moved by xform (and the model transform), to the group with the
    /// render material of mat; false when none was added.
    /// </summary>
    public bool AddRhinoObjectMesh(IRhinoObject obj, IRhinoObject topobj, IRhinoObject parentobj, IOnMesh[] meshes, IOnXform xform, IRhinoMaterial mat, int iGroup)
    {
      AddRhinoObjectMeshCalled = true;
      // An object tagged as a light brings its light, placed in world coordinates, so only for
      // objects that stand in the document themselves.
      OnLight tagged = obj == topobj ? CFlamingoNXtArLightOnRhinoObject.WorldLight(obj) : null;
      if (null != tagged)
        AddLightToScene(new MRhinoLight(tagged));
      OnXform x = null == xform || !xform.IsValid() ? new OnXform() : new OnXform(xform);
      OnXform scale = new OnXform();
      if (GetFlamingoModelTransform(ref scale))
        x = scale * x;
      bool bAdded = false;
      foreach (IOnMesh mesh in meshes ?? new IOnMesh[0])
      {
        ArNxt3fPoint[] verts = new ArNxt3fPoint[mesh.m_V.Count()];
        for (int i = 0; i < verts.Length; i++)
        {
          On3dPoint p = x * new On3dPoint(mesh.m_V[i].x, mesh.m_V[i].y, mesh.m_V[i].z);
          verts[i] = new ArNxt3fPoint((float)p.x, (float)p.y, (float)p.z);
        }
        List<ArNxt3i> faces = new List<ArNxt3i>();
        foreach (OnMeshFace f in mesh.m_F)
        {
          faces.Add(new ArNxt3i(f.vi[0], f.vi[1], f.vi[2]));
          if (!f.IsTriangle())
            faces.Add(new ArNxt3i(f.vi[0], f.vi[2], f.vi[3]));
        }
        bAdded |= LoadMeshMaterial(obj, topobj, parentobj, verts, faces.ToArray(), null, mat, iGroup);
      }
      return bAdded;
    }

    /// <summary>
    /// With vertices and faces, adds that mesh to the group with the render material of mat and
    /// the object's decals; with an instance, gives the instance that material's colour.
    /// </summary>
    public bool LoadMeshMaterial(IRhinoObject obj, IRhinoObject topobj, IRhinoObject parentobj, ArNxt3fPoint[] verts, ArNxt3i[] faces, MArInstance ari, IRhinoMaterial mat, int iGroup)
    {
      MArMaterial material = MeshMaterial(mat);
      if (null != ari)
      {
        if (null != material)
          ari.Color = material.Color;
        return true;
      }
      int iMesh = null == verts || null == faces || 0 == faces.Length ? -1 : AddMesh(iGroup, verts, faces, material);
      CFlamingoNXtDecalOnUserData decals = 0 > iMesh ? null : FlamingoNXtOnUserData<CFlamingoNXtDecalOnUserData>.GetAttributeUserData(obj);
      if (null != decals)
      {
        foreach (FlamingoNXtArDecal decal in decals.Decals)
          AddDecal(iMesh, decal);
      }
      return 0 <= iMesh;
    }

    /// <summary>The render material linked to the host material, else one made from its diffuse colour; one per host material.</summary>
    private MArMaterial MeshMaterial(IRhinoMaterial mat)
    {
      if (null == mat)
        return null;
      lock (m_MeshMaterials)
      {
        MArMaterial material;
        if (m_MeshMaterials.TryGetValue(mat.m_material_index, out material))
          return material;
        material = Materials.Material(Materials.MaterialGuidFromOnMaterial(mat)) as MArMaterial;
        if (null == material)
        {
          CFlamingoNXtArMaterials.CArMaterial m = null;
          Util.ArMaterialFromIOnMaterial(ref m, mat, this);
          material = m;
        }
        m_MeshMaterials[mat.m_material_index] = material;
        return material;
      }
    }

    /// <summary>Finds the render material of each material of the host document.</summary>
    public void LoadAllMaterials()
    {
      MRhinoMaterialTable table = RhinoDoc.m_material_table;
      for (int i = 0; i < table.MaterialCount(); i++)
        MeshMaterial(table[i]);
    }

    /// <summary>Adds a host light (not deleted) to the scene. Lights of the document's light table come here.</summary>
    public bool AddLightToScene(IRhinoLight light)
    {
      if (null == light || light.IsDeleted())
        return false;
      lock (m_SceneLights)
        m_SceneLights.Add(light.Light());
      return true;
    }

    /// <summary>The model-to-render scale as a transform; false (xform unchanged) when the scale is 1.</summary>
    public bool GetFlamingoModelTransform(ref OnXform xform)
    {
      double scale = GetRhinoDocScale(true);
      if (1.0 == scale)
        return false;
      xform = OnXform.Scale(scale);
      return true;
    }

    /// <summary>The camera the next views render when none is given.</summary>
    public void SetViewToRender(On3dmView view)
    {
      m_ViewToRender = view;
    }

    /// <summary>
    /// A view of the scene through the camera of view (else the one set by SetViewToRender, else
    /// the host view's) at size; a quick view (preview) renders at half the resolution. A view
    /// given as reuse is set up again instead of a new one. Null without a camera or a size.
    /// </summary>
    public CFlamingoNXtArView NewFlamingoNXtArView(CFlamingoNXtArView reuse, On3dmView view, Size size, bool bQuick, MRhinoView rhinoView, int iProjection)
    {
      view = view ?? m_ViewToRender ?? (null == rhinoView ? null : rhinoView.ActiveViewport().View());
      int w = bQuick ? size.Width / 2 : size.Width, h = bQuick ? size.Height / 2 : size.Height;
      if (null == view || w <= 0 || h <= 0)
        return null;
      CFlamingoNXtArView v = reuse ?? new CFlamingoNXtArView(this);
      v.Eye = Util.ArNxt3fPointFromOn3dPoint(view.m_camera_location);
      v.ViewDirection = Util.ArNxt3fVectorFromOn3dVector(view.CameraDirection());
      v.UpVector = Util.ArNxt3fVectorFromOn3dVector(view.m_camera_up);
      // The camera angle is half the view angle across the image's smaller side.
      double halfWidth = Math.Tan(view.CameraAngle()) * (w > h ? (double)w / h : 1.0);
      v.FOV = (float)(360.0 / Math.PI * Math.Atan(halfWidth));
      v.Projection = iProjection;
      v.SetPixelRes(w, h);
      if (DepthOfFieldEnabled && DepthOfField > 0f)
      {
        v.DepthOfField = DepthOfField;
        v.FocalDistance = FocalDistance;
      }
      return v;
    }

    /// <summary>Readies the scene for a raytrace: adds the ground plane when it is on.</summary>
    public void Prep()
    {
      LoadGroundPlane();
    }

    /// <summary>Adds the ground plane once, when on: a square 2000 units wide at its elevation, in its material.</summary>
    public void LoadGroundPlane()
    {
      if (!GroundPlaneEnabled || m_bGroundPlaneLoaded)
        return;
      float z = GroundPlaneElevation, s = 1000f;
      ArNxt3fPoint[] v = { new ArNxt3fPoint(-s, -s, z), new ArNxt3fPoint(s, -s, z), new ArNxt3fPoint(s, s, z), new ArNxt3fPoint(-s, s, z) };
      ArNxt3i[] f = { new ArNxt3i(0, 1, 2), new ArNxt3i(0, 2, 3) };
      MArMaterial material = GroundPlaneMaterial >= 0 && GroundPlaneMaterial < Materials.Count ? Materials.Material(GroundPlaneMaterial) as MArMaterial : null;
      m_bGroundPlaneLoaded = 0 <= AddMesh(0, v, f, material);
    }

    /// <summary>Writes the scene (settings, triangles) and the view as a model file; 1 when written.</summary>
    public int WriteModel(string sFileName, CFlamingoNXtArView view)
    {
      using (MArFarm farm = new MArFarm())
      {
        farm.FarmFolder = Path.GetTempPath();
        if (0 >= farm.CreateJobFolder("FlamingoNXtModel") || 0 >= farm.WriteModelFile("model", this, view))
          return 0;
        File.Copy(Path.Combine(farm.JobFolder, "model"), sFileName, true);
        Directory.Delete(farm.JobFolder, true);
        return 1;
      }
    }
  }
}
