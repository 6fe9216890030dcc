using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using ArNxtToolkit;
using MIROZO.OpenNURBS;
using MIROZO.Rhino;

namespace FlamingoNXtNet
{
  /// <summary>
  /// The render materials of one document (CFlamingoNXtArDoc.Materials). A host material links to
  /// one of them by the material's ID, kept in its user string MaterialDataUserStringID.
  /// </summary>
  public class CFlamingoNXtArMaterials
  {
    public const string MaterialDataUserStringID = "RenderMaterialId";

    /// <summary>A document material; CArMaterial implements it, so it is also an MArMaterial.</summary>
    public interface ICArMaterial
    {
      Guid ID { get; }
      string Name { get; }
      bool Export(string sFileName);
    }

    /// <summary>
    /// A toolkit material with its ID, its editor flag and its preview. Its file (.ArMaterial) is
    /// the material XML with the ID and the preview (PNG) beside it.
    /// </summary>
    public class CArMaterial : MArMaterial, ICArMaterial
    {
      public Guid ID { get; set; }
      public bool UseAdvancedEditor { get; set; }

      /// <summary>The preview; setting it keeps a PNG copy, so the bitmap may be disposed after.</summary>
      public Bitmap ThumbnailImage
      {
        get
        {
          byte[] data = ThumbnailBytes();
          if (null == data)
            return null;
          using (MemoryStream ms = new MemoryStream(data))
          using (Image image = Image.FromStream(ms))
            return new Bitmap(image);
        }
        set
        {
          if (null == value)
          {
            SetThumbnailBytes(null);
            return;
          }
          using (MemoryStream ms = new MemoryStream())
          {
            value.Save(ms, ImageFormat.Png);
            SetThumbnailBytes(ms.ToArray());
          }
        }
      }

      private byte[] ThumbnailBytes()
      {
        int length = 0;
        IntPtr p = Thumbnail(ref length);
        if (IntPtr.Zero == p || length <= 0)
          return null;
        byte[] data = new byte[length];
        Marshal.Copy(p, data, 0, length);
        return data;
      }

      private void SetThumbnailBytes(byte[] data)
      {
        GCHandle h = GCHandle.Alloc(data ?? new byte[0], GCHandleType.Pinned);
        try
        {
          IntPtr p = null == data ? IntPtr.Zero : h.AddrOfPinnedObject();
          SetThumbnail(ref p, null == data ? 0 : data.Length);
        }
        finally { h.Free(); }
      }

      /// <summary>Reads the material XML that ToXMLString writes.</summary>
      public bool FromXMLString(string sXml)
      {
        if (string.IsNullOrEmpty(sXml))
          return false;
        using (MArXmlReader reader = new MArXmlReader())
          return reader.Init(Encoding.UTF8.GetBytes(sXml)) > 0 && Read(reader, null) > 0;
      }

      /// <summary>Reads a material file (its material, ID and preview); 1 on success, 0 otherwise.</summary>
      public int Read(string sFileName)
      {
        XmlDocument d = new XmlDocument();
        try { d.Load(sFileName); }
        catch (Exception) { return 0; }
        XmlElement m = d.SelectSingleNode("//material") as XmlElement;
        if (null == m || !FromXMLString(m.OuterXml))
          return 0;
        Guid id;
        ID = Guid.TryParse(d.DocumentElement.GetAttribute("id"), out id) ? id : Guid.Empty;
        XmlNode t = d.SelectSingleNode("//thumbnail");
        SetThumbnailBytes(null == t ? null : Convert.FromBase64String(t.InnerText));
        return 1;
      }

      /// <summary>Writes the material file; 1 on success.</summary>
      public int Write(string sFileName)
      {
        XmlDocument d = new XmlDocument();
        XmlElement root = d.CreateElement("ArMaterialFile");
        d.AppendChild(root);
        root.SetAttribute("id", ID.ToString());
        XmlDocumentFragment f = d.CreateDocumentFragment();
        f.InnerXml = ToXMLString(false);
        root.AppendChild(f);
        byte[] thumbnail = ThumbnailBytes();
        if (null != thumbnail)
          root.AppendChild(d.CreateElement("thumbnail")).InnerText = Convert.ToBase64String(thumbnail);
        d.Save(sFileName);
        return 1;
      }

      public bool Export(string sFileName)
      {
        return Write(sFileName) > 0;
      }

      /// <summary>
      /// Reads a material file. bNewID gives the material a new ID; sName, when given, renames it.
      /// id gets the material's ID.
      /// </summary>
      public bool Import(string sFileName, bool bNewID, string sName, out Guid id)
      {
        id = Guid.Empty;
        if (Read(sFileName) < 1)
          return false;
        if (bNewID || Guid.Empty == ID)
          ID = Guid.NewGuid();
        if (!string.IsNullOrEmpty(sName))
          Name = sName;
        id = ID;
        return true;
      }
    }

    private readonly CFlamingoNXtArDoc m_doc;
    private readonly List<CArMaterial> m_materials = new List<CArMaterial>();

    public CFlamingoNXtArMaterials(CFlamingoNXtArDoc doc)
    {
      m_doc = doc;
    }

    public int Count { get { return m_materials.Count; } }

    /// <summary>The material at index, or null when index is out of range.</summary>
    public ICArMaterial Material(int index)
    {
      return index >= 0 && index < m_materials.Count ? m_materials[index] : null;
    }

    /// <summary>The first material with the ID, or null.</summary>
    public ICArMaterial Material(Guid id)
    {
      return Guid.Empty == id ? null : m_materials.Find(m => m.ID == id);
    }

    /// <summary>The index of the first material of that name (ignoring case), or -1.</summary>
    public int MaterialIndex(string sName)
    {
      return m_materials.FindIndex(m => string.Equals(m.Name, sName, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>sName when no material has it, else the first free "sName (n)".</summary>
    public string NewMaterialName(string sName)
    {
      if (string.IsNullOrEmpty(sName))
        sName = "Material";
      string name = sName;
      for (int i = 2; MaterialIndex(name) >= 0; i++)
        name = sName + " (" + i + ")";
      return name;
    }

    /// <summary>A new material that is not in the document yet; a given name is made unique.</summary>
    public CArMaterial NewTempMaterial(string sName)
    {
      CArMaterial mat = new CArMaterial();
      if (!string.IsNullOrEmpty(sName))
        mat.Name = NewMaterialName(sName);
      return mat;
    }

    /// <summary>Adds the material (not a copy); one without an ID gets a new one.</summary>
    public ICArMaterial AddMaterial(CArMaterial mat)
    {
      if (null == mat)
        return null;
      if (Guid.Empty == mat.ID)
        mat.ID = Guid.NewGuid();
      m_materials.Add(mat);
      m_doc.ModifiedFlags.SetMaterialFlags(true);
      return mat;
    }

    /// <summary>The ID of the render material the host material links to, or Guid.Empty.</summary>
    public Guid MaterialGuidFromOnMaterial(IOnMaterial mat)
    {
      string s = null;
      Guid id;
      return null != mat && mat.GetUserString(MaterialDataUserStringID, ref s) && Guid.TryParse(s, out id) ? id : Guid.Empty;
    }

    /// <summary>
    /// The index of the host material linked to the material id: an existing one, else a new one
    /// with the material's name and colour. -1 when no material has the ID.
    /// </summary>
    private int HostMaterialIndex(Guid id)
    {
      MRhinoMaterialTable table = m_doc.RhinoDoc.m_material_table;
      for (int i = 0; i < table.MaterialCount(); i++)
      {
        if (MaterialGuidFromOnMaterial(table[i]) == id)
          return i;
      }
      CArMaterial mat = Material(id) as CArMaterial;
      if (null == mat)
        return -1;
      ArNxtColor c = mat.Color;
      OnMaterial m = new OnMaterial { m_material_name = mat.Name };
      m.SetDiffuse(Color.FromArgb(ColorByte(c.m_r), ColorByte(c.m_g), ColorByte(c.m_b)));
      m.SetUserString(MaterialDataUserStringID, id.ToString());
      return table.AddMaterial(m);
    }

    private static int ColorByte(float f)
    {
      return (int)Math.Round(Math.Max(0f, Math.Min(1f, f)) * 255f);
    }

    /// <summary>Gives the object the material; the host stand-in keeps no undo record.</summary>
    public bool AssignFlamingonXtMaterialToObject(Guid id, MRhinoObject obj, bool bRedraw, bool bRecordUndo)
    {
      int index = null == obj ? -1 : HostMaterialIndex(id);
      if (index < 0)
        return false;
      MRhinoObjectAttributes attrs = new MRhinoObjectAttributes(obj.Attributes());
      attrs.m_material_index = index;
      attrs.SetMaterialSource(IOn.object_material_source.material_from_object);
      bool rc = m_doc.RhinoDoc.ModifyObjectAttributes(new MRhinoObjRef(obj), attrs);
      if (rc && bRedraw)
        m_doc.RhinoDoc.Redraw();
      return rc;
    }

    public bool AssignFlamingonXtMaterialToLayer(Guid id, int iLayerIndex, bool bRedraw)
    {
      MRhinoLayerTable layers = m_doc.RhinoDoc.m_layer_table;
      int index = iLayerIndex >= 0 && iLayerIndex < layers.LayerCount() ? HostMaterialIndex(id) : -1;
      if (index < 0)
        return false;
      OnLayer layer = new OnLayer(layers[iLayerIndex]);
      layer.m_rendering_material_index = index;
      bool rc = layers.ModifyLayer(layer, iLayerIndex);
      if (rc && bRedraw)
        m_doc.RhinoDoc.Redraw();
      return rc;
    }
  }
}

namespace CFlamingoNXtArMaterials
{
  /// <summary>The document material class, for files that import this namespace.</summary>
  public class CArMaterial : FlamingoNXtNet.CFlamingoNXtArMaterials.CArMaterial
  {
  }
}

namespace FlamingoNXtNet.Dev
{
  /// <summary>Placeholder: the namespace is imported but no type of it is used.</summary>
  internal static class MaterialsDevNamespace { }
}
