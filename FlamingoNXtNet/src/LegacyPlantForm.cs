using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using MIROZO.Rhino;

namespace FlamingoNXtNet.WinForms
{
  /// <summary>
  /// Picks a plant of an older-format library: each library folder of the search list is a
  /// library, its sub folders are folders, its plant files are the items.
  /// </summary>
  public class LegacyPlantForm : FlamingoNXtBaseForm
  {
    private readonly TreeView m_Tree = new TreeView { Name = "m_Tree", Dock = DockStyle.Fill, HideSelection = false };
    private TreeNode m_default;
    private string[] m_item;
    private readonly Button m_OK = new Button { Name = "m_OK", Text = UI.Localization.LocalizeString("OK", 1262), DialogResult = DialogResult.OK, Enabled = false };

    public LegacyPlantForm()
    {
      Text = UI.Localization.LocalizeString("Insert Flamingo 2 Plant", 1265);
      Size = new System.Drawing.Size(360, 420);
      Button cancel = new Button { Name = "m_Cancel", Text = UI.Localization.LocalizeString("Cancel", 1263), DialogResult = DialogResult.Cancel };
      FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
      buttons.Controls.Add(cancel);
      buttons.Controls.Add(m_OK);
      Controls.Add(m_Tree);
      Controls.Add(buttons);
      AcceptButton = m_OK;
      CancelButton = cancel;
      m_Tree.AfterSelect += (s, e) =>
      {
        m_item = null == e.Node ? null : e.Node.Tag as string[];
        m_OK.Enabled = null != m_item;
      };
    }

    /// <summary>The selected item's library folder, folder (relative to it) and name; null when no item is selected.</summary>
    public string Library { get { return Item(0); } }
    public string Folder { get { return Item(1); } }
    public string NodeName { get { return Item(2); } }

    private string Item(int i)
    {
      return null == m_item ? null : m_item[i];
    }

    /// <summary>Lists the libraries and selects the default item when it is found.</summary>
    public void LoadLibraries(List<string> lstLibDirs, string sLib, string sFolder, string sItem)
    {
      m_Tree.Nodes.Clear();
      m_default = null;
      foreach (string lib in lstLibDirs)
      {
        if (!Directory.Exists(lib))
          continue;
        TreeNode node = new TreeNode(lib);
        AddFolder(node, lib, "", sLib, sFolder, sItem);
        if (node.Nodes.Count > 0)
          m_Tree.Nodes.Add(node);
      }
      m_Tree.SelectedNode = m_default;
      m_item = null == m_default ? null : (string[])m_default.Tag;
      m_OK.Enabled = null != m_item;
    }

    private void AddFolder(TreeNode node, string lib, string folder, string sLib, string sFolder, string sItem)
    {
      string dir = Path.Combine(lib, folder);
      foreach (string sub in Directory.GetDirectories(dir))
      {
        TreeNode child = new TreeNode(Path.GetFileName(sub));
        AddFolder(child, lib, Path.Combine(folder, Path.GetFileName(sub)), sLib, sFolder, sItem);
        if (child.Nodes.Count > 0)
          node.Nodes.Add(child);
      }
      foreach (string file in Directory.GetFiles(dir, "*.ArPlant"))
      {
        string name = Path.GetFileNameWithoutExtension(file);
        TreeNode item = node.Nodes.Add(name);
        item.Tag = new[] { lib, folder, name };
        if (lib == sLib && folder == sFolder && name == sItem)
          m_default = item;
      }
    }

    /// <summary>
    /// Shows the form on the library search list; on OK the chosen library, folder and item become
    /// the defaults. Nothing without version 2 path settings.
    /// </summary>
    public static IRhinoCommand.result GetPlant(IWin32Window owner, MRhinoDoc doc, ref string sLib, ref string sFolder, ref string sItem)
    {
      if (null == Util.AppSettings.V2Paths)
        return IRhinoCommand.result.nothing;
      using (LegacyPlantForm form = new LegacyPlantForm())
      {
        form.LoadLibraries(Util.LibrarySearchFolders(doc), sLib, sFolder, sItem);
        if (DialogResult.OK != form.ShowDialog(owner ?? RhUtil.RhinoApp().MainWnd()) || null == form.NodeName)
          return IRhinoCommand.result.cancel;
        sLib = form.Library;
        sFolder = form.Folder;
        sItem = form.NodeName;
      }
      return IRhinoCommand.result.success;
    }
  }
}
