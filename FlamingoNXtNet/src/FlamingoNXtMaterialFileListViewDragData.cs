/*
 * Carries the file paths of selected list-view items as drag-and-drop data. The constructor keeps
 * only items whose Name is non-empty and names an existing file. When no item qualifies it stores
 * null rather than an empty array. The class implements ISerializable, so the paths can be
 * serialized. GetObjectData writes them under "DragDropSelectedFiles", and the protected
 * constructor reads them back under that same key.
 */
namespace FlamingoNXtNet
{
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.Runtime.Serialization;
    using System.Security.Permissions;

    [Serializable]
    public class FlamingoNXtMaterialFileListViewDragData : ISerializable
    {
        /// <summary>
        /// Either null or a non-empty array of paths that existed when the object was built.
        /// </summary>
        private string[] m_SelectedFiles;

        public string[] SelectedFiles
        {
            get { return m_SelectedFiles; }
        }

        public FlamingoNXtMaterialFileListViewDragData(ListView.SelectedListViewItemCollection selected)
        {
            if (selected != null && selected.Count > 0)
            {
                List<string> list = new List<string>(selected.Count);

                foreach (ListViewItem sel in selected)
                {
                    // The item's Name is treated as a file path. Existence is checked only here,
                    // so a file deleted after the drag starts still stays in the list.
                    if (string.IsNullOrEmpty(sel.Name) == false &&
                        File.Exists(sel.Name) == true)
                    {
                        list.Add(sel.Name);
                    }
                }

                // Example: three items selected, one of them missing on disk, gives an array of
                // two paths. Zero surviving items gives null.
                m_SelectedFiles = (list.Count > 0) ? new string[list.Count] : null;

                if (m_SelectedFiles != null)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        m_SelectedFiles[i] = list[i];
                    }
                }
            }
            else
            {
                m_SelectedFiles = null;
            }
        }

        protected FlamingoNXtMaterialFileListViewDragData(SerializationInfo info, StreamingContext context)
        {
            // The key must match the one written in GetObjectData. If the stored value is not a
            // string array, the "as" cast yields null.
            m_SelectedFiles = info.GetValue("DragDropSelectedFiles", typeof(string[])) as string[];
        }

        /// <summary>
        /// LinkDemand requires the immediate caller to hold serialization-formatter permission.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("DragDropSelectedFiles", m_SelectedFiles);

            byte[] data = new byte[100];

            for (int i = 0; i < data.Length; i++)
            {
                data[i] = 1;
            }

            info.AddValue("DragDropBytes", data);
        }
    }
}
