using System;
using System.Collections.Generic;
using MIROZO.Rhino;

namespace FlamingoNXtNet
{
  /// <summary>
  /// An instance definition of the render scene: its id, the engine group holding its meshes
  /// (-1 until made) and the host references that place it.
  /// </summary>
  public class FlamingoNXtInstObjRec
  {
    public Guid m_guid;
    public int m_iRefGroup = -1;
    public List<Guid> m_RhinoInstanceRefs = new List<Guid>();

    public FlamingoNXtInstObjRec(Guid guid)
    {
      m_guid = guid;
    }
  }

  public class FlamingoNXtInstObjRecList : List<FlamingoNXtInstObjRec>
  {
    /// <summary>The index of the definition's record, -1 when none.</summary>
    public int Find(Guid guid)
    {
      return FindIndex(r => r.m_guid == guid);
    }

    /// <summary>
    /// Adds the record of a definition of the document, and those of the definitions nested in it;
    /// returns its index, -1 when the document has no such definition.
    /// </summary>
    public int AddBlockDef(CFlamingoNXtArDoc doc, Guid guid)
    {
      MRhinoInstanceDefinitionTable table = doc.RhinoDoc.m_instance_definition_table;
      int idef = table.FindInstanceDefinition(guid);
      if (idef < 0)
        return -1;
      int index = Find(guid);
      if (index >= 0)
        return index;
      Add(new FlamingoNXtInstObjRec(guid));
      index = Count - 1;
      IRhinoObject[] objects;
      table[idef].GetObjects(out objects);
      foreach (IRhinoObject obj in objects)
      {
        IRhinoInstanceObject iobj = MRhinoInstanceObject.ConstCast(obj);
        if (null != iobj && null != iobj.InstanceDefinition())
          AddBlockDef(doc, iobj.InstanceDefinition().m_uuid);
      }
      return index;
    }
  }
}
