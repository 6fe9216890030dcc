/*
 * Audits material IDs for the active document and reports the findings on the command line and in
 * a timestamped XML file in a folder on the desktop. It first walks the document's material table,
 * recording every material and grouping materials that share an ID. Then, if the material browser
 * has been shown, it walks the browser list, looks up each item's GUID in the table and groups
 * repeated entries the same way. Both passes share one XmlWriter and reuse one pair of
 * dictionaries, which are cleared between passes. Elements must close in the order they opened,
 * ending with the root before the writer is flushed and closed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MIROZO.Rhino;
using ArNxtToolkit;
using FlamingoNXtSDK;
using MIROZO.OpenNURBS;
using System.IO;
using System.Xml;
using System.Windows.Forms;

namespace FlamingoNXtNet.Commands
{
  public class CCommandFlamingoNXtAuditMaterials : FlamingoCommand
  {
    
    public
    override System.Guid CommandUUID()
    {
      return new Guid("{DC9DC54C-ECE0-4E09-9979-2EDB027A3AA6}");
    }

    public override string EnglishCommandName()
    { 
      return FlamingoNXtNet.UI.LOC.COMMANDNAME("FlamingoNXtAuditMaterials");
    }

    public
    override IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context)
    {
      // The folder is created only when it is missing, so later runs reuse it.
      string sAuditFolder = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + Path.DirectorySeparatorChar + "FlamingoAuditMaterials";
      if (!Directory.Exists(sAuditFolder))
      {
        Directory.CreateDirectory(sAuditFolder);
      }

      // NewLineOnAttributes puts each attribute on its own line in the indented output, and the
      // XML declaration is written because OmitXmlDeclaration is false.
      XmlWriterSettings ws = new XmlWriterSettings();
      ws.Encoding = Encoding.UTF8;
      ws.Indent = true;
      ws.OmitXmlDeclaration = false;
      ws.NewLineOnAttributes = true;
      ws.CloseOutput = false;

      DateTime DateTimeNow = DateTime.Now;
      // An unsaved document has no path, so the output name falls back to unnamed; otherwise only
      // the file name without folder or extension is kept.
      string sFileName = context.m_doc.GetPathName();
      if (string.IsNullOrEmpty(sFileName))
      {
        sFileName = "unnamed";
      }
      else
      {
        sFileName = Path.GetFileNameWithoutExtension(sFileName);
      }
      // The name is the year, then month, day, hour, minute and second each padded to two digits,
      // then an underscore and the document name. A document House.3dm audited at 9:05:07 gives a
      // file ending in 090507_House.xml. Two runs in the same second on the same document produce
      // the same path.
      string sFilePath = string.Format("{0}{1}{2:d2}{3:d2}{4:d2}{5:d2}{6:d2}{7:d2}_{8}.xml", 
                                        sAuditFolder,Path.DirectorySeparatorChar,
                                        DateTimeNow.Year, DateTimeNow.Month, DateTimeNow.Day, DateTimeNow.Hour, DateTimeNow.Minute,DateTimeNow.Second,
                                        sFileName);

      XmlWriter w = XmlWriter.Create(sFilePath, ws);
      w.WriteStartDocument();
      w.WriteStartElement("AuditFlamingoMaterials");

      w.WriteStartElement("material_table");
      CFlamingoNXtArDoc arDoc = Util.ActiveDoc();
      // MaterialDict keeps the first material seen for each ID. DuplicateMaterialDict lists, for
      // each ID seen more than once, every material carrying it, with the first one at the front.
      // With A(id1), B(id2), C(id1), D(id1) the result is MaterialDict {id1: A, id2: B} and
      // DuplicateMaterialDict {id1: [A, C, D]}.
      Dictionary<Guid, CFlamingoNXtArMaterials.ICArMaterial> MaterialDict = new Dictionary<Guid, CFlamingoNXtArMaterials.ICArMaterial>();
      Dictionary<Guid, List<CFlamingoNXtArMaterials.ICArMaterial>> DuplicateMaterialDict = new Dictionary<Guid, List<CFlamingoNXtArMaterials.ICArMaterial>>();

      int count = arDoc.Materials.Count;
      for (int i = 0; i < count; i++)
      {
        CFlamingoNXtArMaterials.ICArMaterial material = arDoc.Materials.Material(i);
        // Every material is written to material_table in table order before the duplicate check,
        // so repeated IDs appear here as well.
        w.WriteStartElement("material");
        w.WriteAttributeString("id", material.ID.ToString());
        w.WriteString(material.Name);
        w.WriteEndElement();
        // On the second sighting of an ID, its list is started with the stored first material and
        // then the current one is appended; the third and later sightings only append.
        if (MaterialDict.ContainsKey(material.ID))
        {
          if (!DuplicateMaterialDict.ContainsKey(material.ID))
          {
            if (!MaterialDict.ContainsKey(material.ID))
            {
              MaterialDict.Add(material.ID, material);
            }
            DuplicateMaterialDict.Add(material.ID, new List<CFlamingoNXtArMaterials.ICArMaterial>());
            DuplicateMaterialDict[material.ID].Add(MaterialDict[material.ID]);

          }
          DuplicateMaterialDict[material.ID].Add(material);
        }
        else
        {
          MaterialDict.Add(material.ID, material);
        }
      }
      w.WriteEndElement();

      RhUtil.RhinoApp().Print("==================================================================================\n");
      RhUtil.RhinoApp().Print(FlamingoNXtNet.UI.Localization.LocalizeString("Auditing materials\n",953));
      RhUtil.RhinoApp().Print("----------------------------------------------------------------------------------\n");
      // DuplicateMaterialDict.Count is the number of conflicting IDs, not the number of materials
      // involved.
      if (DuplicateMaterialDict.Count < 1)
      {
        RhUtil.RhinoApp().Print(FlamingoNXtNet.UI.Localization.LocalizeString("No duplicate materials IDs found\n",1144));
      }
      RhUtil.RhinoApp().Print("----------------------------------------------------------------------------------\n");
      RhUtil.RhinoApp().Print(FlamingoNXtNet.UI.Localization.LocalizeString("Materials with unique ID's\n",1145));
      // Only IDs held by a single material are listed here. A conflicting ID still sits in
      // MaterialDict with its first material, but it is skipped.
      foreach (KeyValuePair<Guid, CFlamingoNXtArMaterials.ICArMaterial> kvp in MaterialDict)
      {
        if (!DuplicateMaterialDict.ContainsKey(kvp.Key))
        {
          RhUtil.RhinoApp().Print(string.Format(FlamingoNXtNet.UI.Localization.LocalizeString("   ID: {0} Name: {1}\n",1146), kvp.Key.ToString(),kvp.Value.Name));
        }
      }
      if (DuplicateMaterialDict.Count > 0)
      {
        RhUtil.RhinoApp().Print("----------------------------------------------------------------------------------\n");
        RhUtil.RhinoApp().Print(string.Format(FlamingoNXtNet.UI.Localization.LocalizeString("{0} Materials found with one or more conflicting ID\n",1147), DuplicateMaterialDict.Count));
      }
      // This element is written even when there are no duplicates, in which case it is empty.
      w.WriteStartElement("material_table_duplicates");
      foreach (KeyValuePair<Guid, List<CFlamingoNXtArMaterials.ICArMaterial>> kvp in DuplicateMaterialDict)
      {
        RhUtil.RhinoApp().Print(string.Format(FlamingoNXtNet.UI.Localization.LocalizeString("   {0} Materials with ID {1}\n",1148), kvp.Value.Count, kvp.Key.ToString()));
        w.WriteStartElement("duplicates");
        foreach (CFlamingoNXtArMaterials.ICArMaterial material in kvp.Value)
        {
          w.WriteStartElement("material");
          w.WriteAttributeString("id", material.ID.ToString());
          w.WriteString(material.Name);
          w.WriteEndElement();
          RhUtil.RhinoApp().Print("      " + material.Name + "\n");
        }
        w.WriteEndElement();
      }
      w.WriteEndElement();

      {
        // The browser control comes from a static field that stays null until the material browser
        // has been displayed. Without it, the browser pass and its XML elements are skipped and
        // the file holds only the table results.
        FlamingoNXtMaterialBrowserUserControl mbwc = FlamingoNXtDockBarUserControlMaterials.StaticMaterialBrowser;
        if (mbwc == null)
        {
          RhUtil.RhinoApp().Print(FlamingoNXtNet.UI.Localization.LocalizeString("You must display the material browser at least once to audit it\n",1149));
        }
        else
        {
          RhUtil.RhinoApp().Print("----------------------------------------------------------------------------------\n");
          RhUtil.RhinoApp().Print(FlamingoNXtNet.UI.Localization.LocalizeString("Auditing material browser list\n",1150));
          RhUtil.RhinoApp().Print("----------------------------------------------------------------------------------\n");

          // Clearing both dictionaries makes the browser pass count duplicates among browser items
          // alone, independent of the table pass.
          MaterialDict.Clear();
          DuplicateMaterialDict.Clear();
          int index = 0;

          
          w.WriteStartElement("material_browser");
          // index counts list items from zero. It is written to the index attribute before the
          // Print call in whichever branch runs advances it, so the XML and the printed number
          // match for each item.
          foreach (ListViewItem lvi in mbwc.Items)
          {
            Guid id = mbwc.GuidFromListViewItem(lvi);
            w.WriteStartElement("list_item");
            w.WriteAttributeString("id", id.ToString());
            w.WriteAttributeString("index", index.ToString());
            w.WriteString(lvi.Text);
            // An item with no GUID, or with a GUID not found in the table, gets an error child
            // element instead of a material and takes no part in the duplicate check.
            if (Guid.Empty == id)
            {
              w.WriteElementString("error", "empty_material_id");
              RhUtil.RhinoApp().Print(string.Format(FlamingoNXtNet.UI.Localization.LocalizeString("{0} No material ID found for item: \"{1}\"\n",1151), index++, lvi.Text));
            }
            else
            {
              CFlamingoNXtArMaterials.ICArMaterial material = arDoc.Materials.Material(id);
              if (material == null)
              {
                w.WriteElementString("error", "material_not_found");
                RhUtil.RhinoApp().Print(string.Format(FlamingoNXtNet.UI.Localization.LocalizeString("{0} error: This document does not contain a material ID {1} \"{2}\"\n", 1152), index++, id, lvi.Text));
              }
              else
              {
                w.WriteStartElement("material");
                w.WriteAttributeString("id", material.ID.ToString());
                w.WriteString(material.Name);
                w.WriteEndElement();
                RhUtil.RhinoApp().Print(string.Format(FlamingoNXtNet.UI.Localization.LocalizeString("{0} ID: {1}  List text: \"{2}\"  Material name: \"{3}\"\n",1153), index++, id, lvi.Text, material.Name));

                // Here a duplicate means the same table material is reached from more than one
                // browser item; the grouping works exactly as in the table pass.
                if (MaterialDict.ContainsKey(material.ID))
                {
                  if (!DuplicateMaterialDict.ContainsKey(material.ID))
                  {
                    if (!MaterialDict.ContainsKey(material.ID))
                    {
                      MaterialDict.Add(material.ID, material);
                    }
                    DuplicateMaterialDict.Add(material.ID, new List<CFlamingoNXtArMaterials.ICArMaterial>());
                    DuplicateMaterialDict[material.ID].Add(MaterialDict[material.ID]);

                  }
                  DuplicateMaterialDict[material.ID].Add(material);
                }
                else
                {
                  MaterialDict.Add(material.ID, material);
                }
              }
            }
            w.WriteEndElement();
          }
          w.WriteEndElement();

          RhUtil.RhinoApp().Print("----------------------------------------------------------------------------------\n");
          if (DuplicateMaterialDict.Count < 1)
          {
            RhUtil.RhinoApp().Print(FlamingoNXtNet.UI.Localization.LocalizeString("No duplicate materials IDs found in the material browser\n",1154));
          }
          RhUtil.RhinoApp().Print("----------------------------------------------------------------------------------\n");
          RhUtil.RhinoApp().Print(FlamingoNXtNet.UI.Localization.LocalizeString("Materials with unique ID's in the material browser\n",1155));
          foreach (KeyValuePair<Guid, CFlamingoNXtArMaterials.ICArMaterial> kvp in MaterialDict)
          {
            if (!DuplicateMaterialDict.ContainsKey(kvp.Key))
            {
              RhUtil.RhinoApp().Print(string.Format(FlamingoNXtNet.UI.Localization.LocalizeString("   ID: {0} Name: {1}\n",1156), kvp.Key.ToString(), kvp.Value.Name));
            }
          }
          if (DuplicateMaterialDict.Count > 0)
          {
            RhUtil.RhinoApp().Print("----------------------------------------------------------------------------------\n");
            RhUtil.RhinoApp().Print(string.Format(FlamingoNXtNet.UI.Localization.LocalizeString("{0} Materials found with one or more conflicting ID in the material browser\n",1157), DuplicateMaterialDict.Count));
          }
          // This second material_table_duplicates is a sibling of material_browser under the root,
          // so a reader tells it apart from the table pass's element by position, not by name.
          w.WriteStartElement("material_table_duplicates");
          foreach (KeyValuePair<Guid, List<CFlamingoNXtArMaterials.ICArMaterial>> kvp in DuplicateMaterialDict)
          {
            RhUtil.RhinoApp().Print(string.Format(FlamingoNXtNet.UI.Localization.LocalizeString("   {0} Materials with ID {1}\n",1158), kvp.Value.Count, kvp.Key.ToString()));
            w.WriteStartElement("duplicates");
            foreach (CFlamingoNXtArMaterials.ICArMaterial material in kvp.Value)
            {
              w.WriteStartElement("material");
              w.WriteAttributeString("id", material.ID.ToString());
              w.WriteString(material.Name);
              w.WriteEndElement();
              RhUtil.RhinoApp().Print("      " + material.Name + "\n");
            }
            w.WriteEndElement();
          }
          w.WriteEndElement();
          RhUtil.RhinoApp().Print("----------------------------------------------------------------------------------\n");
        }
      }
      // Closes the AuditFlamingoMaterials root opened at the start; Flush and Close then write out
      // and release the file.
      w.WriteEndElement();
      w.WriteEndDocument();
      w.Flush();
      w.Close();

      // Success is returned whether or not duplicates or browser errors were found; the findings
      // appear only in the output.
      return IRhinoCommand.result.success;
    }
  }
}
