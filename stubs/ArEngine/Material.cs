// Stand-in for the native render engine (001's wrappers): a material as a tree of nodes (leaves
// hold the surface values and image slots), its tree pointer, thumbnail and XML form.
using System;
using System.Runtime.InteropServices;
using System.Xml;

namespace ArNxtToolkit
{
    public class ArMatNode : IArBagOwner
    {
        public ArBag Bag { get; set; } = new ArBag();
        public int Type = -1;
        public ArMatNode Parent, First, Second;
        public ArBag[] Images = new ArBag[4];
        public ArBag BlendImage;

        public ArMatNode Copy(ArMatNode parent)
        {
            var n = new ArMatNode { Bag = Bag.Copy(), Type = Type, Parent = parent, BlendImage = BlendImage == null ? null : BlendImage.Copy() };
            for (int i = 0; i < 4; i++) n.Images[i] = Images[i] == null ? null : Images[i].Copy();
            if (First != null) { n.First = First.Copy(n); n.Second = Second.Copy(n); }
            return n;
        }
    }

    public class ArMaterialState : IArBagOwner
    {
        public ArMatNode Root = new ArMatNode(), Current;
        public IntPtr Thumbnail;
        public ArBag Bag { get { return Current.Bag; } }
    }

    public static unsafe partial class NativeMethods
    {
        static ArMaterialState Mat(CArMaterial* p) { return ArHeap.Get<ArMaterialState>(p); }

        /// <summary>Recomputes the level/path fields from the current node (bit i of the path: child taken at depth i+1 was the second).</summary>
        static void SyncPtr(CArMaterial* p, ArMaterialState m)
        {
            int level = 0, path = 0;
            for (ArMatNode n = m.Current; n.Parent != null; n = n.Parent) { path = (path << 1) | (n == n.Parent.Second ? 1 : 0); level++; }
            p->m_uPtrLevel = (ushort)level;
            p->m_uPtrPath = (ushort)path;
        }

        public static CArMaterial* ArMaterial_ArMaterial(CArMaterial* p)
        {
            var m = ArHeap.Put(p, new ArMaterialState());
            m.Current = m.Root;
            return p;
        }

        public static CArMaterial* ArMaterial_ArMaterial(CArMaterial* p, CArMaterial* src)
        {
            var m = ArHeap.Put(p, new ArMaterialState());
            ArMaterialState s = Mat(src);
            m.Root = s.Root.Copy(null);
            m.Current = m.Root;
            p->m_iPreviewGeometry = src->m_iPreviewGeometry;
            p->m_fPreviewScale = src->m_fPreviewScale;
            p->m_iTemplate = src->m_iTemplate;
            if (s.Thumbnail != IntPtr.Zero) ArMaterial_SetThumbnail(p, (void*)s.Thumbnail, src->m_iThumbnailSize);
            return p;
        }

        public static void ArMaterial__ArMaterial(CArMaterial* p)
        {
            ArMaterialState m = Mat(p);
            if (m != null && m.Thumbnail != IntPtr.Zero) Marshal.FreeHGlobal(m.Thumbnail);
            ArHeap.Remove(p);
        }

        public static int ArMaterial_iGetNodeType(CArMaterial* p) { return p == null ? -1 : Mat(p).Current.Type; }

        /// <summary>Turns the current leaf into a node of iType; both children start as copies of the leaf.</summary>
        public static void ArMaterial_CreateNode(CArMaterial* p, int iType)
        {
            ArMatNode n = Mat(p).Current;
            ArMatNode leaf = n.Copy(n);
            n.First = leaf;
            n.Second = leaf.Copy(n);
            n.Type = iType;
            n.Bag = new ArBag();
            n.Images = new ArBag[4];
            n.BlendImage = null;
        }

        /// <summary>Turns the current node back into a leaf holding its first child's values.</summary>
        public static void ArMaterial_CollapseNode(CArMaterial* p)
        {
            ArMatNode n = Mat(p).Current;
            if (n.First == null) return;
            ArMatNode leaf = n.First;
            while (leaf.First != null) leaf = leaf.First;
            n.Bag = leaf.Bag; n.Images = leaf.Images; n.BlendImage = leaf.BlendImage;
            n.Type = -1; n.First = n.Second = null;
        }

        /// <summary>Replaces the current node with its child iChild (0 or 1).</summary>
        public static int ArMaterial_Prune(CArMaterial* p, int iChild)
        {
            ArMaterialState m = Mat(p);
            ArMatNode n = m.Current, keep = iChild == 0 ? n.First : n.Second;
            if (keep == null) return 0;
            ReplaceNode(m, n, keep);
            SyncPtr(p, m);
            return 1;
        }

        static void ReplaceNode(ArMaterialState m, ArMatNode n, ArMatNode with)
        {
            with.Parent = n.Parent;
            if (n.Parent == null) m.Root = with;
            else if (n.Parent.First == n) n.Parent.First = with;
            else n.Parent.Second = with;
            m.Current = with;
        }

        /// <summary>Replaces the subtree at the pointer with a copy of the other material's tree.</summary>
        public static int ArMaterial_Replace(CArMaterial* p, CArMaterial* other)
        {
            if (other == null) return 0;
            ArMaterialState m = Mat(p);
            ReplaceNode(m, m.Current, Mat(other).Root.Copy(null));
            return 1;
        }

        public static int ArMaterial_SetMaterialTreePtr(CArMaterial* p, uint iLevel, uint iPath)
        {
            ArMaterialState m = Mat(p);
            ArMatNode n = m.Root;
            for (int i = 0; i < iLevel; i++)
            {
                n = ((iPath >> i) & 1) == 0 ? n.First : n.Second;
                if (n == null) return 0;
            }
            m.Current = n;
            SyncPtr(p, m);
            return 1;
        }

        public static int ArMaterial_SetMaterialTreePtr(CArMaterial* p, CArMaterial.PtrPos where)
        {
            ArMaterialState m = Mat(p);
            ArMatNode c = m.Current;
            ArMatNode n = where == CArMaterial.PtrPos.kPtrRoot ? m.Root : where == CArMaterial.PtrPos.kPtrParent ? c.Parent
                : where == CArMaterial.PtrPos.kPtrFirstChild ? c.First : c.Second;
            if (n == null) return 0;
            m.Current = n;
            SyncPtr(p, m);
            return 1;
        }

        public static void ArMaterial_SetThumbnail(CArMaterial* p, void* data, int iLength)
        {
            ArMaterialState m = Mat(p);
            if (m.Thumbnail != IntPtr.Zero) Marshal.FreeHGlobal(m.Thumbnail);
            m.Thumbnail = IntPtr.Zero;
            p->m_iThumbnailSize = 0;
            if (data == null || iLength <= 0) return;
            m.Thumbnail = Marshal.AllocHGlobal(iLength);
            Buffer.MemoryCopy(data, (void*)m.Thumbnail, iLength, iLength);
            p->m_iThumbnailSize = iLength;
        }

        public static IntPtr ArMaterial_Thumbnail(CArMaterial* p, int* iLength)
        {
            *iLength = p->m_iThumbnailSize;
            return Mat(p).Thumbnail;
        }

        /// <summary>A new engine image object (owned by the caller) holding slot iIndex, -1 = the blend image; null when empty.</summary>
        public static CArObject* ArMaterial_GetImage(CArMaterial* p, int iIndex)
        {
            ArMatNode n = Mat(p).Current;
            ArBag b = iIndex < 0 ? n.BlendImage : iIndex < 4 ? n.Images[iIndex] : null;
            if (b == null) return null;
            CArObject* o = (CArObject*)OperatorNew((uint)sizeof(CArObject));
            ArHeap.Put(o, b.Copy());
            return o;
        }

        public static string ArMaterial_ImageValue(CArMaterial* p, int iIndex, string key)
        {
            ArBag b = iIndex >= 0 && iIndex < 4 ? Mat(p).Current.Images[iIndex] : null;
            return b == null ? null : b.S(key);
        }

        public static void ArMaterial_SetImage(CArMaterial* p, int iIndex, CArObject* image)
        {
            ArMatNode n = Mat(p).Current;
            ArBag b = image == null ? null : ArHeap.BagOf(image).Copy();
            if (iIndex < 0) n.BlendImage = b;
            else if (iIndex < 4) n.Images[iIndex] = b;
        }

        static void WriteNode(XmlNode parent, ArMatNode n)
        {
            XmlElement e = WriteBag(parent, n.First == null ? "leaf" : "node", n.Bag);
            if (n.First != null)
            {
                e.SetAttribute("node-type", n.Type.ToString());
                WriteNode(e, n.First);
                WriteNode(e, n.Second);
                return;
            }
            for (int i = 0; i < 4; i++)
                if (n.Images[i] != null) WriteBag(e, "image", n.Images[i]).SetAttribute("slot", i.ToString());
            if (n.BlendImage != null) WriteBag(e, "blend-image", n.BlendImage);
        }

        static ArMatNode ReadNode(XmlElement e, ArMatNode parent)
        {
            var n = new ArMatNode { Parent = parent };
            n.Bag = ReadBag(e);
            n.Bag.Remove("node-type");
            var kids = e.SelectNodes("leaf|node");
            if (e.Name == "node" && kids.Count == 2)
            {
                n.Type = int.Parse(e.GetAttribute("node-type"));
                n.First = ReadNode((XmlElement)kids[0], n);
                n.Second = ReadNode((XmlElement)kids[1], n);
            }
            foreach (XmlElement i in e.SelectNodes("image"))
            {
                ArBag b = ReadBag(i);
                int slot = int.Parse(b["slot"]);
                b.Remove("slot");
                if (slot >= 0 && slot < 4) n.Images[slot] = b;
            }
            var bl = e.SelectSingleNode("blend-image") as XmlElement;
            if (bl != null) n.BlendImage = ReadBag(bl);
            return n;
        }

        /// <summary>bRoot: the whole tree; otherwise the subtree at the pointer. Both as one material element.</summary>
        public static int ArMaterial_Write(CArMaterial* p, CArXmlWriter* w, int bRoot)
        {
            XmlElement parent = ArXmlWriter_Current(w);
            if (parent == null) return 0;
            ArMaterialState m = Mat(p);
            XmlElement e = parent.OwnerDocument.CreateElement("material");
            e.SetAttribute("preview-geometry", p->m_iPreviewGeometry.ToString());
            e.SetAttribute("preview-scale", p->m_fPreviewScale.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
            e.SetAttribute("template", p->m_iTemplate.ToString());
            parent.AppendChild(e);
            WriteNode(e, bRoot != 0 ? m.Root : m.Current);
            return 1;
        }

        public static int ArMaterial_WriteLeaf(CArMaterial* p, CArXmlWriter* w)
        {
            XmlElement parent = ArXmlWriter_Current(w);
            ArMatNode n = Mat(p).Current;
            if (parent == null || n.First != null) return 0;
            WriteNode(parent, n);
            return 1;
        }

        public static int ArMaterial_WriteNode(CArMaterial* p, CArXmlWriter* w)
        {
            XmlElement parent = ArXmlWriter_Current(w);
            if (parent == null) return 0;
            WriteNode(parent, Mat(p).Current);
            return 1;
        }

        /// <summary>Reads the first material element below parent; the pointer goes to the root.</summary>
        public static int ArMaterial_Read(CArMaterial* p, CArXmlReader* r, CArXmlNode* parent)
        {
            XmlElement e = ArXmlReader_Find(r, parent, "material");
            XmlElement top = e == null ? null : e.SelectSingleNode("leaf|node") as XmlElement;
            if (top == null) return 0;
            ArMaterialState m = Mat(p);
            m.Root = m.Current = ReadNode(top, null);
            int.TryParse(e.GetAttribute("preview-geometry"), out p->m_iPreviewGeometry);
            float.TryParse(e.GetAttribute("preview-scale"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out p->m_fPreviewScale);
            int.TryParse(e.GetAttribute("template"), out p->m_iTemplate);
            SyncPtr(p, m);
            return 1;
        }

        public static int ArMaterial_ReadI(CArMaterial* p, CArXmlReader* r, CArXmlNode* parent) { return ArMaterial_Read(p, r, parent); }

        /// <summary>Reads the first leaf element below parent into the leaf at the pointer.</summary>
        public static int ArMaterial_ReadLeaf(CArMaterial* p, CArXmlReader* r, CArXmlNode* parent)
        {
            XmlElement e = ArXmlReader_Find(r, parent, "leaf");
            ArMaterialState m = Mat(p);
            if (e == null || m.Current.First != null) return 0;
            ArMatNode n = ReadNode(e, null);
            m.Current.Bag = n.Bag; m.Current.Images = n.Images; m.Current.BlendImage = n.BlendImage;
            return 1;
        }

        /// <summary>Reads the first node (or leaf) element below parent in place of the subtree at the pointer.</summary>
        public static int ArMaterial_ReadNode(CArMaterial* p, CArXmlReader* r, CArXmlNode* parent)
        {
            XmlElement e = ArXmlReader_Find(r, parent, "node") ?? ArXmlReader_Find(r, parent, "leaf");
            if (e == null) return 0;
            ArMaterialState m = Mat(p);
            ReplaceNode(m, m.Current, ReadNode(e, null));
            return 1;
        }

        /// <summary>The colour a render shows for this material: the first leaf's Color.</summary>
        public static float[] ArMaterial_DiffuseColor(CArMaterial* p)
        {
            ArMatNode n = Mat(p).Root;
            while (n.First != null) n = n.First;
            return n.Bag.ContainsKey("Color") ? n.Bag.C("Color") : new float[] { 1, 1, 1, 1 };
        }
    }
}
