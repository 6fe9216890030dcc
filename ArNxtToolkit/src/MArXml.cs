using System;
using System.Runtime.InteropServices;
using MIROZO;

// Native name   : ArXmlWriter, ArXmlReader, ArXmlNode
namespace ArNxtToolkit {
    
    /// <summary>
    /// Writes toolkit objects (materials, plant definitions) as XML, to a file or to memory.
    /// </summary>
    public class MArXmlWriter : MArDisposableObject<CArXmlWriter>
    {
        public unsafe IntPtr InternalPointer {
            get { return new System.IntPtr(m_ptr); }
        }

        /// <summary>
        /// Starts a document that Close writes to path; an empty path keeps it in memory for
        /// CloseToByteArray. Returns 1 on success.
        /// </summary>
        public unsafe int Init(string path) {
            return NativeMethods.ArXmlWriter_Init(m_ptr, path);
        }

        /// <summary>
        /// Ends the document and writes its file; returns 1 on success.
        /// </summary>
        public unsafe int Close() {
            return NativeMethods.ArXmlWriter_Close(m_ptr);
        }

        /// <summary>
        /// Ends the document and returns it as UTF-8 bytes.
        /// </summary>
        public unsafe byte[] CloseToByteArray() {
            return NativeMethods.ArXmlWriter_CloseToBytes(m_ptr);
        }
    }

    /// <summary>
    /// Reads XML written by MArXmlWriter, from a file or from bytes.
    /// </summary>
    public class MArXmlReader : MArDisposableObject<CArXmlReader>
    {
        public unsafe IntPtr InternalPointer {
            get { return new System.IntPtr(m_ptr); }
        }

        /// <summary>
        /// Reads the file at path; returns 1 on success, 0 when it is missing or not XML.
        /// </summary>
        public unsafe int Init(string path) {
            return NativeMethods.ArXmlReader_Init(m_ptr, path);
        }

        public unsafe int Init(byte[] data) {
            return data == null ? 0 : NativeMethods.ArXmlReader_InitFromBytes(m_ptr, data);
        }

        /// <summary>
        /// The document's root element, or null when nothing was read.
        /// </summary>
        public unsafe MArXmlNode Root {
            get {
                MArXmlNode local_node = new MArXmlNode();
                if (NativeMethods.ArXmlNode_SetToRoot(local_node.m_ptr, m_ptr) == 0) {
                    local_node.Dispose();
                    return null;
                }
                return local_node;
            }
        }
    }

    /// <summary>
    /// An element of a document read by MArXmlReader; the Read methods look below it.
    /// </summary>
    public class MArXmlNode : MArDisposableObject<CArXmlNode>
    {
        public unsafe string Name {
            get { return NativeMethods.ArXmlNode_Name(m_ptr); }
        }
    }
}
