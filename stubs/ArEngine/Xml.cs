// Stand-in for the native render engine (001's wrappers): the XML reader, writer and node the
// toolkit reads and writes materials and plant definitions with.
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace ArNxtToolkit
{
    public class ArXmlWriterState
    {
        public string Path;
        public XmlDocument Doc;
        public XmlElement Root;
    }

    public static unsafe partial class NativeMethods
    {
        /// <summary>An empty path writes to memory (read back with ArXmlWriter_CloseToBytes).</summary>
        public static int ArXmlWriter_Init(CArXmlWriter* p, string path)
        {
            var s = new ArXmlWriterState { Path = path ?? "", Doc = new XmlDocument() };
            s.Root = s.Doc.CreateElement("ArXml");
            s.Doc.AppendChild(s.Root);
            ArHeap.Put(p, s);
            p->m_iOpen = 1;
            return 1;
        }

        public static XmlElement ArXmlWriter_Current(CArXmlWriter* p)
        {
            var s = ArHeap.Get<ArXmlWriterState>(p);
            return s == null ? null : s.Root;
        }

        public static int ArXmlWriter_Close(CArXmlWriter* p)
        {
            var s = ArHeap.Get<ArXmlWriterState>(p);
            if (s == null || p->m_iOpen == 0) return 0;
            p->m_iOpen = 0;
            if (s.Path.Length > 0) s.Doc.Save(s.Path);
            return 1;
        }

        public static byte[] ArXmlWriter_CloseToBytes(CArXmlWriter* p)
        {
            var s = ArHeap.Get<ArXmlWriterState>(p);
            if (s == null) return null;
            p->m_iOpen = 0;
            return Encoding.UTF8.GetBytes(s.Doc.OuterXml);
        }

        /// <summary>The first element written (the object's own element), as text.</summary>
        public static string ArXmlWriter_ToString(CArXmlWriter* p, int bIncludeHeader)
        {
            XmlElement e = ArXmlWriter_Current(p);
            if (e == null || e.FirstChild == null) return "";
            return (bIncludeHeader != 0 ? "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" : "") + e.FirstChild.OuterXml;
        }

        public static int ArXmlReader_Init(CArXmlReader* p, string path)
        {
            if (!File.Exists(path)) return 0;
            return ArXmlReader_InitFromBytes(p, File.ReadAllBytes(path));
        }

        public static int ArXmlReader_InitFromBytes(CArXmlReader* p, byte[] data)
        {
            try
            {
                var d = new XmlDocument();
                using (var ms = new MemoryStream(data)) d.Load(ms);
                ArHeap.Put(p, d);
                p->m_iOpen = 1;
                return 1;
            }
            catch (XmlException) { return 0; }
        }

        /// <summary>The first element called name below parent (or below the document root).</summary>
        public static XmlElement ArXmlReader_Find(CArXmlReader* r, CArXmlNode* parent, string name)
        {
            XmlNode start = parent != null ? ArHeap.Get<XmlElement>(parent) : (XmlNode)ArHeap.Get<XmlDocument>(r);
            if (start == null) return null;
            if (start is XmlElement && start.Name == name) return (XmlElement)start;
            return start.SelectSingleNode(".//" + name) as XmlElement;
        }

        /// <summary>Points node at the reader's root element; returns 0 when the reader holds nothing.</summary>
        public static int ArXmlNode_SetToRoot(CArXmlNode* n, CArXmlReader* r)
        {
            XmlDocument d = ArHeap.Get<XmlDocument>(r);
            if (d == null || d.DocumentElement == null) return 0;
            ArHeap.Put(n, d.DocumentElement);
            return 1;
        }

        public static string ArXmlNode_Name(CArXmlNode* n)
        {
            XmlElement e = ArHeap.Get<XmlElement>(n);
            return e == null ? "" : e.Name;
        }

        /// <summary>Writes a bag as the attributes of a new element under parent.</summary>
        public static XmlElement WriteBag(XmlNode parent, string name, ArBag bag)
        {
            XmlDocument d = parent as XmlDocument ?? parent.OwnerDocument;
            XmlElement e = d.CreateElement(name);
            foreach (var kv in bag) e.SetAttribute(kv.Key, kv.Value);
            parent.AppendChild(e);
            return e;
        }

        public static ArBag ReadBag(XmlElement e)
        {
            var b = new ArBag();
            foreach (XmlAttribute a in e.Attributes) b[a.Name] = a.Value;
            return b;
        }
    }
}

namespace ArNxtToolkit
{
    public static unsafe partial class NativeMethods
    {
        /// <summary>Writes an engine object's values as one element called name; returns 1.</summary>
        public static int ArObj_Write(void* p, CArXmlWriter* w, string name)
        {
            System.Xml.XmlElement parent = ArXmlWriter_Current(w);
            if (parent == null) return 0;
            WriteBag(parent, name, ArHeap.BagOf(p));
            return 1;
        }

        /// <summary>Replaces an engine object's values with the first element called name below parent.</summary>
        public static int ArObj_Read(void* p, CArXmlReader* r, CArXmlNode* parent, string name)
        {
            System.Xml.XmlElement e = ArXmlReader_Find(r, parent, name);
            if (e == null) return 0;
            ArBag src = ReadBag(e), dst = ArHeap.BagOf(p);
            dst.Clear();
            foreach (var kv in src) dst[kv.Key] = kv.Value;
            return 1;
        }

        public static string ArObj_ToXmlString(void* p, string name, int bIncludeHeader)
        {
            var w = (CArXmlWriter*)OperatorNew((uint)sizeof(CArXmlWriter));
            try
            {
                ArXmlWriter_Init(w, "");
                ArObj_Write(p, w, name);
                return ArXmlWriter_ToString(w, bIncludeHeader);
            }
            finally { OperatorDelete(w); }
        }
    }
}

namespace ArNxtToolkit
{
    public static unsafe partial class NativeMethods
    {
        /// <summary>Like ArObj_Write, with the child object's values as one element inside.</summary>
        public static int ArObj_WriteWithChild(void* p, CArXmlWriter* w, string name, void* child, string childName)
        {
            System.Xml.XmlElement parent = ArXmlWriter_Current(w);
            if (parent == null) return 0;
            System.Xml.XmlElement e = WriteBag(parent, name, ArHeap.BagOf(p));
            if (child != null) WriteBag(e, childName, ArHeap.BagOf(child));
            return 1;
        }

        /// <summary>Plant geometry from the plant definition object def for the plant object plant (Location, Normal, XAxis).</summary>
        public static void ArPlant_Generate(CArObject* plant, CArObject* def, out float[] verts, out int[] faces)
        {
            ArBag p = ArHeap.BagOf(plant);
            float[] o = p.C("Location"), z = p.ContainsKey("Normal") ? p.C("Normal") : new float[] { 0, 0, 1 }, x = p.ContainsKey("XAxis") ? p.C("XAxis") : new float[] { 1, 0, 0 };
            ArPlant_Generate(ArHeap.BagOf(def), o, z, x, out verts, out faces);
        }
    }
}
