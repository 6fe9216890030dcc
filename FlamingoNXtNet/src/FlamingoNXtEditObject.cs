using System;
using MIROZO.Rhino;

namespace FlamingoNXtNet
{
  /// <summary>
  /// An object a property page hands to a command to edit, kept by id so the command finds it
  /// again in the document.
  /// </summary>
  public class FlamingoNXtEditObject
  {
    private readonly Guid m_object_id;

    public FlamingoNXtEditObject(IRhinoObject rhino_object)
    {
      m_object_id = rhino_object.Attributes().m_uuid;
    }

    /// <summary>The object in doc; null when it was deleted.</summary>
    public IRhinoObject RhinoObject(MRhinoDoc doc)
    {
      return null == doc ? null : doc.LookupObject(m_object_id);
    }
  }
}
