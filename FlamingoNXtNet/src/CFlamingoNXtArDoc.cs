using System;
using System.Runtime.CompilerServices;
using ArNxtToolkit;
using MIROZO.Rhino;

namespace FlamingoNXtNet
{
  /// <summary>
  /// The plug-in's render document: one engine document for each host document, holding the
  /// render scene and what the plug-in keeps beside the host's own data. Its parts are written in
  /// the CFlamingoNXtArDoc.*.cs files.
  /// </summary>
  public partial class CFlamingoNXtArDoc : MArDoc
  {
    private static readonly ConditionalWeakTable<MRhinoDoc, CFlamingoNXtArDoc> m_docs = new ConditionalWeakTable<MRhinoDoc, CFlamingoNXtArDoc>();

    private readonly MRhinoDoc m_rhino_doc;
    private readonly CFlamingoNXtModifiedFlags m_modified_flags = new CFlamingoNXtModifiedFlags();

    private CFlamingoNXtArDoc(MRhinoDoc doc)
    {
      m_rhino_doc = doc;
      AutomateRender = new FlamingoNXtAutomateRender();
      // A change of the host document's objects or lights makes the next render build its scene again.
      doc.Changed += (sender, e) => { ModifiedFlags.SetRenderMeshFlags(true); ModifiedFlags.SetLightFlags(true); };
    }

    public static CFlamingoNXtArDoc FromRhinoDoc(MRhinoDoc doc)
    {
      return null == doc ? null : m_docs.GetValue(doc, d => new CFlamingoNXtArDoc(d));
    }

    public MRhinoDoc RhinoDoc { get { return m_rhino_doc; } }

    /// <summary>What changed since the render scene was last built.</summary>
    public CFlamingoNXtModifiedFlags ModifiedFlags { get { return m_modified_flags; } }

    public FlamingoNXtAutomateRender AutomateRender { get; private set; }
  }

  /// <summary>
  /// Flags telling the render code which parts of the scene must be rebuilt: lights, materials,
  /// render meshes.
  /// </summary>
  public class CFlamingoNXtModifiedFlags
  {
    public bool LightModified { get; private set; }
    public bool MaterialModified { get; private set; }
    public bool RenderMeshModified { get; private set; }

    public bool MaterialOrRenderMeshModified { get { return MaterialModified || RenderMeshModified; } }

    public void SetLightFlags(bool bModified) { LightModified = bModified; }
    public void SetMaterialFlags(bool bModified) { MaterialModified = bModified; }
    public void SetRenderMeshFlags(bool bModified) { RenderMeshModified = bModified; }
  }
}
