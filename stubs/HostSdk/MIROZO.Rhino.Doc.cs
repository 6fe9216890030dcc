// Stand-in for the host CAD program's SDK: the document (namespace MIROZO.Rhino): object table,
// object attributes with user strings and user data, layer, light, material and instance
// definition tables, document properties.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MIROZO.OpenNURBS;

namespace MIROZO.Rhino
{
  public interface IRhinoObjectAttributes : IOn3dmObjectAttributes
  {
    Guid m_uuid { get; }
    IOn.object_material_source MaterialSource();
    bool GetUserString(string key, ref string value);
    int GetUserStringKeys(ref string[] keys);
  }

  public class MRhinoObjectAttributes : IRhinoObjectAttributes
  {
    private readonly Dictionary<string, string> m_strings = new Dictionary<string, string>();
    private readonly OnUserDataList m_user_data = new OnUserDataList();

    public Guid m_uuid { get; set; }
    public string m_name { get; set; } = "";
    public int m_layer_index { get; set; }
    public int m_material_index { get; set; } = -1;
    public IOn.object_material_source m_material_source { get; set; } = IOn.object_material_source.material_from_layer;
    public bool m_visible { get; set; } = true;

    public MRhinoObjectAttributes() { }

    /// <summary>Copies everything; the user data are duplicated, so the copy owns its own instances.</summary>
    public MRhinoObjectAttributes(IRhinoObjectAttributes src)
    {
      MRhinoObjectAttributes a = (MRhinoObjectAttributes)src;
      m_uuid = a.m_uuid; m_name = a.m_name; m_layer_index = a.m_layer_index;
      m_material_index = a.m_material_index; m_material_source = a.m_material_source; m_visible = a.m_visible;
      foreach (var kv in a.m_strings) m_strings[kv.Key] = kv.Value;
      m_user_data.CopyFrom(a.m_user_data);
    }

    public IOn.object_material_source MaterialSource() { return m_material_source; }
    public void SetMaterialSource(IOn.object_material_source s) { m_material_source = s; }

    public bool SetUserString(string key, string value)
    {
      if (null == value) m_strings.Remove(key); else m_strings[key] = value;
      return true;
    }

    public bool GetUserString(string key, ref string value)
    {
      string v;
      if (!m_strings.TryGetValue(key, out v)) return false;
      value = v;
      return true;
    }

    public int GetUserStringKeys(ref string[] keys) { keys = m_strings.Keys.ToArray(); return keys.Length; }

    public OnUserData GetUserData(Guid userdata_uuid) { return m_user_data.Get(userdata_uuid); }
    public bool AttachUserData(OnUserData ud) { return m_user_data.Attach(ud); }
    public bool DetachUserData(OnUserData ud) { return m_user_data.Detach(ud); }
  }

  public interface IRhinoMaterial : IOnMaterial
  {
    bool IsDeleted();
    bool IsReference();
  }

  public class MRhinoMaterial : OnMaterial, IRhinoMaterial
  {
    public MRhinoMaterial() { }
    public MRhinoMaterial(IOnMaterial m) : base(m) { }

    /// <summary>
    /// Always false here: this material table cannot delete a material or hold reference
    /// (worksession) materials, unlike the host SDK, where these two calls report the material's
    /// actual state.
    /// </summary>
    public bool IsDeleted() { return false; }
    public bool IsReference() { return false; }
  }

  public interface IRhinoObject
  {
    IOn.object_type ObjectType();
    IOnGeometry Geometry();
    IRhinoMaterial ObjectMaterial();
    IRhinoObjectAttributes Attributes();
    MRhinoDoc Document();
    bool IsMeshable(IOn.mesh_type mt);
    bool IsVisible();
    bool IsDeleted();
    bool IsReference();
    int MeshCount(IOn.mesh_type mt, IOnMeshParameters mp = null);
    int GetMeshes(IOn.mesh_type mt, out IOnMesh[] meshes);
    OnBoundingBox BoundingBox();
  }

  public class MRhinoObject : IRhinoObject, IDisposable
  {
    protected IOnGeometry m_geometry;
    internal MRhinoObjectAttributes m_attributes = new MRhinoObjectAttributes();
    internal MRhinoDoc m_doc;
    internal bool m_deleted, m_selected;
    internal uint m_serial_number;

    public MRhinoObject(IOnGeometry geometry) { m_geometry = geometry; }

    /// <summary>Set to make the object a reference (worksession) object.</summary>
    public bool Reference { get; set; }

    public uint RuntimeSerialNumber() { return m_serial_number; }
    public Guid Id() { return m_attributes.m_uuid; }
    public virtual IOn.object_type ObjectType()
    {
      // Only meshes and points are recognised; any other geometry gives unknown_object_type in
      // this stub, whereas the host SDK reports curves, surfaces, breps and the rest by their own
      // type.
      return m_geometry is IOnMesh ? IOn.object_type.mesh_object : m_geometry is OnPoint ? IOn.object_type.point_object : IOn.object_type.unknown_object_type;
    }
    public IOnGeometry Geometry() { return m_geometry; }
    public IRhinoObjectAttributes Attributes() { return m_attributes; }
    public MRhinoDoc Document() { return m_doc; }
    public bool IsDeleted() { return m_deleted; }
    public bool IsReference() { return Reference; }
    public bool IsVisible() { return !m_deleted && m_attributes.m_visible; }
    public bool IsSelected() { return m_selected; }

    /// <summary>
    /// Only bSelect and bIgnoreLayerVisibility have an effect here; the other flags are ignored, so
    /// locked layers and grips never block a selection, unlike the host SDK.
    /// </summary>
    public int Select(bool bSelect = true, bool bSynchronize = true, bool bPersistentSelect = true,
                      bool bIgnoreGripsState = false, bool bIgnoreLayerLocking = false, bool bIgnoreLayerVisibility = false)
    {
      if (bSelect && (m_deleted || (!bIgnoreLayerVisibility && !IsVisible()))) return 0;
      m_selected = bSelect;
      return bSelect ? 1 : 0;
    }

    /// <summary>
    /// Only mesh geometry counts as meshable here (instance objects override this); in the host
    /// SDK, surfaces and breps are meshable as well.
    /// </summary>
    public virtual bool IsMeshable(IOn.mesh_type mt) { return m_geometry is IOnMesh; }

    /// <summary>A mesh object's render mesh is its own mesh.</summary>
    public virtual int MeshCount(IOn.mesh_type mt, IOnMeshParameters mp = null) { return m_geometry is IOnMesh ? 1 : 0; }
    public int CreateMeshes(IOn.mesh_type mt, IOnMeshParameters mp) { return MeshCount(mt, mp); }

    public int GetMeshes(IOn.mesh_type mt, out IOnMesh[] meshes)
    {
      IOnMesh m = m_geometry as IOnMesh;
      meshes = null == m ? new IOnMesh[0] : new[] { m };
      return meshes.Length;
    }

    public virtual OnBoundingBox BoundingBox() { return null == m_geometry ? new OnBoundingBox() : m_geometry.BoundingBox(); }

    public bool GetTightBoundingBox(ref OnBoundingBox bbox)
    {
      bbox = BoundingBox();
      return bbox.IsValid();
    }

    /// <summary>The object's material from the table (by object or by layer), else a default material.</summary>
    public IRhinoMaterial ObjectMaterial()
    {
      int index = m_attributes.m_material_index;
      if (null != m_doc && IOn.object_material_source.material_from_object != m_attributes.m_material_source)
      {
        int li = m_attributes.m_layer_index;
        index = li >= 0 && li < m_doc.m_layer_table.LayerCount() ? m_doc.m_layer_table[li].RenderMaterialIndex() : -1;
      }
      if (null != m_doc && index >= 0 && index < m_doc.m_material_table.MaterialCount())
        return m_doc.m_material_table[index];
      return new MRhinoMaterial { m_material_name = "Default" };
    }

    public void Dispose() { }
  }

  public class MRhinoMeshObject : MRhinoObject
  {
    public MRhinoMeshObject(IOnMesh mesh) : base(mesh) { }
    public IOnMesh Mesh() { return (IOnMesh)m_geometry; }
  }

  public class MRhinoPointObject : MRhinoObject
  {
    public MRhinoPointObject(IOn3dPoint p) : base(new OnPoint(p)) { }
  }

  public interface IRhinoObjRef
  {
    IRhinoObject Object();
  }

  public class MRhinoObjRef : IRhinoObjRef
  {
    private readonly IRhinoObject m_object;

    public MRhinoObjRef(IRhinoObject obj) { m_object = obj; }
    public IRhinoObject Object() { return m_object; }
  }

  public interface IRhinoInstanceDefinition
  {
    Guid m_uuid { get; }
    int GetObjects(out IRhinoObject[] objects);
  }

  /// <summary>Block definition: named geometry kept outside the object table.</summary>
  public class MRhinoInstanceDefinition : IRhinoInstanceDefinition
  {
    internal readonly List<MRhinoObject> m_objects = new List<MRhinoObject>();

    public Guid m_uuid { get; set; } = Guid.NewGuid();
    public string m_name { get; set; } = "";

    public int GetObjects(out IRhinoObject[] objects)
    {
      objects = m_objects.ToArray();
      return objects.Length;
    }

    public OnBoundingBox BoundingBox()
    {
      OnBoundingBox bb = new OnBoundingBox();
      foreach (MRhinoObject o in m_objects) bb.Union(o.BoundingBox());
      return bb;
    }
  }

  public class MRhinoInstanceDefinitionTable
  {
    private readonly List<MRhinoInstanceDefinition> m_defs = new List<MRhinoInstanceDefinition>();

    public IRhinoInstanceDefinition this[int i] { get { return m_defs[i]; } }
    public int InstanceDefinitionCount() { return m_defs.Count; }
    public int FindInstanceDefinition(Guid id) { return m_defs.FindIndex(d => d.m_uuid == id); }

    /// <summary>Adds a definition holding the given objects (they stay out of the object table); returns its index.</summary>
    public int AddInstanceDefinition(string name, IEnumerable<MRhinoObject> objects, MRhinoDoc doc)
    {
      MRhinoInstanceDefinition d = new MRhinoInstanceDefinition { m_name = name };
      foreach (MRhinoObject o in objects)
      {
        doc.Register(o);
        d.m_objects.Add(o);
      }
      m_defs.Add(d);
      return m_defs.Count - 1;
    }
  }

  public interface IRhinoInstanceObject : IRhinoObject
  {
    IOnXform InstanceXform();
    IRhinoInstanceDefinition InstanceDefinition();
  }

  public class OnInstanceRef : OnGeometry
  {
    public Guid m_instance_definition_uuid;
    public OnXform m_xform = new OnXform();
    internal MRhinoInstanceDefinition m_def;

    public override OnBoundingBox BoundingBox()
    {
      OnBoundingBox src = m_def.BoundingBox(), bb = new OnBoundingBox();
      if (!src.IsValid()) return bb;
      for (int i = 0; i < 8; i++) bb.Set(m_xform * src.Corner(i & 1, i & 2, i & 4), true);
      return bb;
    }
  }

  public class MRhinoInstanceObject : MRhinoObject, IRhinoInstanceObject
  {
    public MRhinoInstanceObject(MRhinoInstanceDefinition def, IOnXform xform)
      : base(new OnInstanceRef { m_def = def, m_instance_definition_uuid = def.m_uuid, m_xform = new OnXform(xform) }) { }

    public override IOn.object_type ObjectType() { return IOn.object_type.instance_reference; }
    public override bool IsMeshable(IOn.mesh_type mt) { return true; }
    /// <summary>The render meshes of the definition's visible objects.</summary>
    public override int MeshCount(IOn.mesh_type mt, IOnMeshParameters mp = null) { return ((OnInstanceRef)m_geometry).m_def.m_objects.Where(o => o.IsVisible()).Sum(o => o.MeshCount(mt, mp)); }
    public IOnXform InstanceXform() { return new OnXform(((OnInstanceRef)m_geometry).m_xform); }
    public IRhinoInstanceDefinition InstanceDefinition() { return ((OnInstanceRef)m_geometry).m_def; }

    public static MRhinoInstanceObject Cast(IRhinoObject obj) { return obj as MRhinoInstanceObject; }
    public static IRhinoInstanceObject ConstCast(IRhinoObject obj) { return obj as IRhinoInstanceObject; }
  }

  public class IRhinoObjectIterator
  {
    public enum object_state { normal_objects = 0, locked_objects = 1, hidden_objects = 2, normal_or_locked_objects = 3, all_objects = 4 }
    public enum object_category { active_objects = 0, reference_objects = 1, active_and_reference_objects = 2 }
  }

  /// <summary>Walks the object table; deleted objects are never returned, hidden ones only for hidden/all states.</summary>
  public class MRhinoObjectIterator : IRhinoObjectIterator, IEnumerable, IDisposable
  {
    private readonly MRhinoDoc m_doc;
    private readonly object_state m_state;
    private readonly object_category m_category;

    public MRhinoObjectIterator(MRhinoDoc doc, object_state s) : this(doc, s, object_category.active_objects) { }

    public MRhinoObjectIterator(MRhinoDoc doc, object_state s, object_category c)
    {
      m_doc = doc; m_state = s; m_category = c;
    }

    public IEnumerator GetEnumerator()
    {
      foreach (MRhinoObject o in m_doc.Objects.ToList())
      {
        if (o.IsDeleted()) continue;
        if (o.IsReference() ? object_category.active_objects == m_category : object_category.reference_objects == m_category) continue;
        bool hidden = !o.IsVisible();
        // Objects here can never be locked, so locked_objects acts like normal_objects and yields
        // every visible object, where the host SDK yields only locked objects for that state.
        if (object_state.all_objects != m_state && hidden != (object_state.hidden_objects == m_state)) continue;
        yield return o;
      }
    }

    public void Dispose() { }
  }

  public interface IRhinoLight
  {
    IOnLight Light();
    bool IsDeleted();
    bool IsVisible();
  }

  public class MRhinoLight : IRhinoLight
  {
    internal OnLight m_light;
    internal bool m_deleted;

    public MRhinoLight(IOnLight light) { m_light = (OnLight)light; }

    public Guid m_uuid { get; } = Guid.NewGuid();
    public bool Visible { get; set; } = true;
    public IOnLight Light() { return m_light; }
    public bool IsDeleted() { return m_deleted; }
    public bool IsVisible() { return Visible && !m_deleted; }
  }

  public class MRhinoLightTable
  {
    private readonly List<MRhinoLight> m_lights = new List<MRhinoLight>();

    public IRhinoLight this[int i] { get { return m_lights[i]; } }
    public int LightCount() { return m_lights.Count; }
    public int AddLight(IOnLight light) { m_lights.Add(new MRhinoLight(light)); return m_lights.Count - 1; }
    public bool DeleteLight(int i) { if (i < 0 || i >= m_lights.Count) return false; m_lights[i].m_deleted = true; return true; }
  }

  public interface IRhinoLayer : IOnLayer
  {
    bool IsDeleted();
    bool IsReference();
    int LayerIndex();
  }

  public class MRhinoLayer : OnLayer, IRhinoLayer
  {
    internal int m_index;

    public MRhinoLayer(IOnLayer l, int index) : base(l) { m_index = index; }

    /// <summary>
    /// Always false here, since this layer table cannot delete a layer or hold reference layers;
    /// the host SDK reports the layer's actual state.
    /// </summary>
    public bool IsDeleted() { return false; }
    public bool IsReference() { return false; }
    public int LayerIndex() { return m_index; }
  }

  public class MRhinoLayerTable
  {
    private readonly List<MRhinoLayer> m_layers = new List<MRhinoLayer>();
    private int m_current;

    public MRhinoLayerTable()
    {
      OnLayer l = new OnLayer();
      l.SetLayerName("Default");
      AddLayer(l);
    }

    public IRhinoLayer this[int i] { get { return m_layers[i]; } }
    public int LayerCount() { return m_layers.Count; }
    public int AddLayer(IOnLayer layer) { m_layers.Add(new MRhinoLayer(layer, m_layers.Count)); return m_layers.Count - 1; }
    public int FindLayer(string name) { return m_layers.FindIndex(l => string.Equals(l.LayerName(), name, StringComparison.OrdinalIgnoreCase)); }
    public int CurrentLayerIndex() { return m_current; }

    public bool SetCurrentLayerIndex(int i)
    {
      if (i < 0 || i >= m_layers.Count) return false;
      m_current = i;
      return true;
    }

    public bool ModifyLayer(IOnLayer layer, int i)
    {
      if (i < 0 || i >= m_layers.Count) return false;
      m_layers[i] = new MRhinoLayer(layer, i);
      return true;
    }
  }

  public class MRhinoMaterialTable
  {
    private readonly List<MRhinoMaterial> m_materials = new List<MRhinoMaterial>();

    public IRhinoMaterial this[int i] { get { return m_materials[i]; } }
    public int MaterialCount() { return m_materials.Count; }

    public int AddMaterial(IOnMaterial m)
    {
      m_materials.Add(new MRhinoMaterial(m) { m_material_index = m_materials.Count });
      return m_materials.Count - 1;
    }

    public bool ModifyMaterial(IOnMaterial m, int i)
    {
      if (i < 0 || i >= m_materials.Count) return false;
      m_materials[i] = new MRhinoMaterial(m) { m_material_index = i };
      return true;
    }
  }

  public class MRhinoDocProperties
  {
    private readonly On3dmRenderSettings m_render = new On3dmRenderSettings();
    private readonly OnMeshParameters m_mesh = new OnMeshParameters();

    public IOn3dmRenderSettings RenderSettings() { return m_render; }
    public On3dmRenderSettings EditRenderSettings() { return m_render; }
    public IOnMeshParameters RenderMeshSettings() { return m_mesh; }
  }

  public class MRhinoDoc
  {
    private readonly List<MRhinoObject> m_objects = new List<MRhinoObject>();
    private readonly MRhinoDocProperties m_properties = new MRhinoDocProperties();
    private uint m_next_serial = 1;
    private bool m_modified;

    public MRhinoInstanceDefinitionTable m_instance_definition_table { get; } = new MRhinoInstanceDefinitionTable();
    public MRhinoLayerTable m_layer_table { get; } = new MRhinoLayerTable();
    public MRhinoLightTable m_light_table { get; } = new MRhinoLightTable();
    public MRhinoMaterialTable m_material_table { get; } = new MRhinoMaterialTable();

    /// <summary>The document's file path (empty for an unsaved document).</summary>
    public string PathName { get; set; } = "";
    public int RedrawCount { get; private set; }
    public int RegenCount { get; private set; }

    public IReadOnlyList<MRhinoObject> Objects { get { return m_objects; } }

    internal void Register(MRhinoObject o)
    {
      o.m_doc = this;
      o.m_serial_number = m_next_serial++;
      if (Guid.Empty == o.m_attributes.m_uuid) o.m_attributes.m_uuid = Guid.NewGuid();
      o.m_attributes.m_layer_index = m_layer_table.CurrentLayerIndex();
    }

    /// <summary>Raised when objects or lights are added or deleted or attributes change, as the host's document events are.</summary>
    public event EventHandler Changed;

    private void OnChanged()
    {
      m_modified = true;
      Changed?.Invoke(this, EventArgs.Empty);
    }

    public MRhinoObject AddObject(MRhinoObject o)
    {
      Register(o);
      m_objects.Add(o);
      OnChanged();
      return o;
    }

    public MRhinoMeshObject AddMeshObject(IOnMesh mesh) { return (MRhinoMeshObject)AddObject(new MRhinoMeshObject(mesh)); }
    public MRhinoObject AddPointObject(IOn3dPoint p) { return AddObject(new MRhinoPointObject(p)); }

    public MRhinoInstanceObject AddInstanceObject(int idef_index, IOnXform xform)
    {
      MRhinoInstanceDefinition d = (MRhinoInstanceDefinition)m_instance_definition_table[idef_index];
      return (MRhinoInstanceObject)AddObject(new MRhinoInstanceObject(d, xform));
    }

    public bool DeleteObject(IRhinoObjRef objref)
    {
      MRhinoObject o = objref?.Object() as MRhinoObject;
      if (null == o || o.m_doc != this || o.m_deleted) return false;
      o.m_deleted = true;
      o.m_selected = false;
      OnChanged();
      return true;
    }

    public int AddLight(IOnLight light) { int i = m_light_table.AddLight(light); OnChanged(); return i; }

    public MRhinoObject LookupObject(Guid id) { return m_objects.Find(o => !o.IsDeleted() && o.m_attributes.m_uuid == id); }

    public IRhinoObject LookupDocumentObject(Guid id, bool bIgnoreDeleted)
    {
      return m_objects.Find(o => (!bIgnoreDeleted || !o.IsDeleted()) && o.m_attributes.m_uuid == id);
    }

    public MRhinoObject LookupObjectByRuntimeSerialNumber(uint sn) { return m_objects.Find(o => o.m_serial_number == sn); }

    public int UnselectAll()
    {
      int n = 0;
      foreach (MRhinoObject o in m_objects)
        if (o.m_selected) { o.m_selected = false; n++; }
      return n;
    }

    /// <summary>Copies the attributes (user strings and user data too) into the referenced object.</summary>
    public bool ModifyObjectAttributes(IRhinoObjRef objref, IOn3dmObjectAttributes attrs)
    {
      MRhinoObject o = objref?.Object() as MRhinoObject;
      MRhinoObjectAttributes a = attrs as MRhinoObjectAttributes;
      if (null == o || null == a || o.m_doc != this) return false;
      Guid id = o.m_attributes.m_uuid;
      o.m_attributes = new MRhinoObjectAttributes(a) { m_uuid = id };
      OnChanged();
      return true;
    }

    public MRhinoDocProperties Properties() { return m_properties; }
    public string GetPathName() { return PathName; }
    public string GetTitle() { return string.IsNullOrEmpty(PathName) ? "Untitled" : Path.GetFileNameWithoutExtension(PathName); }

    /// <summary>
    /// Redraw and Regen only count their calls here; no view is redrawn or regenerated, unlike the
    /// host SDK.
    /// </summary>
    public void Redraw() { RedrawCount++; }
    public void Regen() { RegenCount++; }
    public void SetModifiedFlag(bool b = true) { m_modified = b; }
    public bool IsModified() { return m_modified; }
  }
}
