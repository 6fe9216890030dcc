/*
 * Adds a mesh for each light in the document's light table that is not deleted, and makes a layer
 * with a fixed name the current layer before any mesh is added. The layer is made red when no
 * layer with that name exists. The document is redrawn only when at least one mesh was added.
 */
using System;

namespace FlamingoNXtNet.Commands
{
  public class CCommandFlamingonXtLightMeshes : FlamingoCommand
  {
    // ID function allows Rhino to manage commands
    public override System.Guid CommandUUID() { return new System.Guid("{2C7DD0DA-EF3A-4a9b-942F-017132F34EF7}"); }

    // English name of the command
    public override string EnglishCommandName() { return "FlamingoNXtLightMeshes"; }
    public override string LocalCommandName() { return Rhino.UI.Localize.RMACOMMANDNAME("FlamingoNXtLightMeshes"); }

    // my_command member functions  actually runs the command when called
    public override MIROZO.Rhino.IRhinoCommand.result FlamingoRunCommand(MIROZO.Rhino.IRhinoCommandContext context)
    {
      String layer_name = "Flamingo light meshes";

      int layer_index = context.m_doc.m_layer_table.FindLayer(layer_name);
      // FindLayer gives a negative index when no layer has this name.
      if (layer_index < 0)
      {
        MIROZO.OpenNURBS.OnLayer layer = new MIROZO.OpenNURBS.OnLayer();
        layer.SetLayerName(layer_name);
        layer.SetColor(new MIROZO.OpenNURBS.OnColor(255, 0, 0)); // red

        layer_index = context.m_doc.m_layer_table.AddLayer(layer);
      }

      // set the current layer
      if (layer_index >= 0)
        context.m_doc.m_layer_table.SetCurrentLayerIndex(layer_index);


      int number_of_lights_added = 0;
      for (int i = 0; i < context.m_doc.m_light_table.LightCount(); i++)
      {
        var light = context.m_doc.m_light_table[i];
        // Deleted lights keep their place in the table, so the loop skips them instead of
        // stopping.
        if (light.IsDeleted())
          continue;

        var mesh = Util.MeshFromOnLight(light.Light());
        // A light for which MeshFromOnLight returns null adds no mesh and is not counted.
        if (null != mesh)
        {

          // and add it to the layer
          number_of_lights_added += (null == context.m_doc.AddMeshObject(mesh) ? 0 : 1);
        }
      }

      if (number_of_lights_added > 0)
        context.m_doc.Regen();
      return MIROZO.Rhino.IRhinoCommand.result.success;
    }
  }
}
