/*
 * Relinks Rhino materials whose Flamingo nXt material id points at a material the nXt document no
 * longer has. Each such material is matched by name to an nXt material, and that material's ID is
 * written into its user string. Name lookups that succeed are cached in known_materials. Names
 * that fail go into unknown_materials so each one is reported only once. The command counts broken
 * links and repairs, marks the nXt materials as modified when any were repaired, and returns
 * nothing when none were.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MIROZO.Rhino;
using MIROZO.OpenNURBS;
using MIROZO.Render;
using FlamingoNXtNet.Dev;
using FlamingoNXtNet.UI;

namespace FlamingoNXtNet.Commands
{
  public class CommandFlamingoNXtRepairMaterialTable : FlamingoTestCommand
  {
    #region Overrides

    public override Guid CommandUUID()
    {
      //{127F10B8-5DBB-41DF-B1A5-F46AB5987339}
      return new Guid(0x127F10B8,0x5DBB,0x41DF,0xB1,0xA5,0xF4,0x6A,0xB5,0x98,0x73,0x39);
    }

    public override string EnglishCommandName()
    {
      return LOC.COMMANDNAME("FlamingoNXtRepairMaterialTable");
    }

    public override IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context)
    {
      RhUtil.RhinoApp().Print(Localization.LocalizeString("Processing material table\n", 1039));

      MRhinoDoc doc = context.m_doc;      
      var nxt_doc = Util.ActiveDoc(ref doc);
      int repaired = 0;
      int found = 0;
      // Without an nXt document nothing is scanned, so the command prints that no broken links
      // were found and returns nothing.
      if (null != nxt_doc)
      {
        Dictionary<string, Guid> unknown_materials = new Dictionary<string, Guid>();
        Dictionary<string, CFlamingoNXtArMaterials.ICArMaterial> known_materials = new Dictionary<string, CFlamingoNXtArMaterials.ICArMaterial>();

        //lets find the unrepaired materials, seeing that Rhino thinks it's not
        //a flamingo nXt material
        for (int i = 0; i < doc.m_material_table.MaterialCount(); ++i)
        {
          IRhinoMaterial rhino_mat = doc.m_material_table[i];

          // Deleted and reference materials are skipped, so they are neither counted nor changed.
          if (rhino_mat == null || rhino_mat.IsDeleted() || rhino_mat.IsReference()) { continue; }

          Guid rhino_mat_id = nxt_doc.Materials.MaterialGuidFromOnMaterial(rhino_mat);

          // An empty id means the material is not linked to nXt. An empty name can't be matched,
          // so such materials are not counted.
          if (rhino_mat_id != Guid.Empty && !string.IsNullOrEmpty(rhino_mat.m_material_name))
          {
            var found_mat = nxt_doc.Materials.Material(rhino_mat_id);
            if (found_mat == null) //Flamingo says the material is missing, which it is since Rhino says so
            {
              // Counts every broken Rhino material, even when several share a name.
              found++;
              var is_known = known_materials.ContainsKey(rhino_mat.m_material_name);
              // Cached matches are reused. Otherwise the name is resolved to an index and then to
              // a material, so a failed name is looked up again each time it appears.
              var other_material = 
                  is_known 
                    ? known_materials[rhino_mat.m_material_name] 
                    : nxt_doc.Materials.Material(nxt_doc.Materials.MaterialIndex(rhino_mat.m_material_name));
              
              if (other_material == null)
              {
                //Ok we've tried this one before, and already know we don't have any matching
                //material in this document
                if (!unknown_materials.ContainsKey(rhino_mat.m_material_name))
                {
                  unknown_materials.Add(rhino_mat.m_material_name, rhino_mat_id);
                  RhUtil.RhinoApp().Print("\t" + String.Format(Localization.LocalizeString("Unable to repair, Flamingo nXt material \"{0}\" not found", 1131), rhino_mat.m_material_name) + "\n");
                }
              }
              else
              {
                if (!is_known)
                {
                  known_materials.Add(rhino_mat.m_material_name, other_material);
                }
                // The material's own table index is passed, so the table entry is replaced in
                // place instead of a new one being added.
                if (ModifyMaterial(doc, rhino_mat, i, other_material))
                {
                  repaired++;
                }
              }
            }
          }
        }

        if (repaired > 0)
        {
          // Marks the nXt material data as changed only when at least one material was relinked.
          nxt_doc.ModifiedFlags.SetMaterialFlags(true);
        }
      }

      if (found < 1)
      {
        RhUtil.RhinoApp().Print(Localization.LocalizeString("No broken material links found\n", 1132));
      }
      else
      {
        RhUtil.RhinoApp().Print(
          String.Format(Localization.LocalizeString("{0} Broken material links found, {1} fixed", 1133), found, repaired) + "\n"
          );
      }
      if(repaired < 1)
      {
        return IRhinoCommand.result.nothing;
      }

      return IRhinoCommand.result.success;
    }
    #endregion

    #region Methods
    /// <summary>
    /// Copies the Rhino material, stores the nXt material's ID under the material-data user string
    /// and replaces the table entry at the given index. The confirmation line is printed only when
    /// the table accepts the change.
    /// </summary>
    bool ModifyMaterial(MRhinoDoc rhinoDoc, IOnMaterial onMaterial, int onMaterialIndex, CFlamingoNXtArMaterials.ICArMaterial nxtMaterial)
    {
      OnMaterial new_mat = new OnMaterial(onMaterial);
      new_mat.SetUserString(CFlamingoNXtArMaterials.MaterialDataUserStringID, nxtMaterial.ID.ToString());
      bool rc = rhinoDoc.m_material_table.ModifyMaterial(new_mat, onMaterialIndex);
      if (rc) { RhUtil.RhinoApp().Print("\t" + "Rhino material assigned to Flamingo nXt material \"" + onMaterial.m_material_name + "\"\n"); }
      return rc;
    }
    #endregion
  }
}
