/*
 * Tags the selected render-meshable objects as lights by attaching new light user data with a
 * default name. It needs a render document for the Rhino document. Objects that already carry a
 * light are reported and skipped. After the loop it prints a count. The light and render-mesh
 * flags are set, and the document is marked modified, only when at least one object was tagged.
 * The command returns success even when nothing was tagged.
 */
using System;
using MIROZO.OpenNURBS;
using MIROZO.Rhino;
using L = Rhino.UI.Localize;

namespace FlamingoNXtNet
{
  public class CCommandFlamingoNXtTagObjectsAsLights : MRhinoCommand
  {
      /// <summary>
      /// This filter accepts any non-null object that can build a render mesh, without consulting
      /// the base filter.
      /// </summary>
      private class CFlamingonXtRhinoGetLightObject : MRhinoGetObject
      {
        // Must override this function to only select meshable objects
        public override bool CustomGeometryFilter(IRhinoObject rh_object, IOnGeometry geometry, OnCOMPONENT_INDEX component_index)
        {
          return (null != rh_object
                  && rh_object.IsMeshable(IOn.mesh_type.render_mesh));
        }
      }

    public override System.Guid CommandUUID()
    {
        return new System.Guid("{5E4CB2D6-D8A6-4eed-811C-78E2C52E0DEF}");
    }

    public override string EnglishCommandName()
    {
      return "FlamingoNXtTagObjectsAsLights";
    }

    public override string LocalCommandName()
    {
      return L.RMACOMMANDNAME("FlamingoNXtTagObjectsAsLights");
    }

    public override IRhinoCommand.result RunCommand(IRhinoCommandContext context)
    {
      MRhinoDoc rhino_doc = context.m_doc;
      CFlamingoNXtArDoc ar_doc = Util.ActiveDoc(ref rhino_doc); // Document properties
      if (null == ar_doc)
      {
        return IRhinoCommand.result.failure;
      }

      CFlamingonXtRhinoGetLightObject go = new CFlamingonXtRhinoGetLightObject();
      go.SetCommandPrompt(L.MIROZOLocalizeString("Select renderable object to tag as light", 116));
      // A minimum of 1 and a maximum of 0 lets the user select one or more objects with no upper
      // limit.
      go.GetObjects(1, 0);
      if (go.CommandResult() != IRhinoCommand.result.success)
        return go.CommandResult();

      int light_count = 0;
    
      for ( int i = 0; i < go.ObjectCount(); i++ )
      {
        if ( null != go.Object(i).Object() )
        {
          CFlamingoNXtLightUserData fnxt_light_data = Util.GetLightUserData(go.Object(i));
          // Existing data counts as a tag only when its light is set. Data with a null light falls
          // through, and new data is created and attached.
          if (null != fnxt_light_data && null != fnxt_light_data.FlamingoNXtArLight)
          {
            RhUtil.RhinoApp().Print(L.MIROZOLocalizeString("Object already tagged as light\n", 117));
          }
          else
          {
            fnxt_light_data = new CFlamingoNXtLightUserData();
            if (null != fnxt_light_data)
            {
              fnxt_light_data.FlamingoNXtArLight = new CFlamingoNXtArLightOnRhinoObject();
              // The name comes from the light's own default before the data is attached.
              fnxt_light_data.FlamingoNXtArLight.Name = fnxt_light_data.FlamingoNXtArLight.DefaultLightName();

              if (null != fnxt_light_data.FlamingoNXtArLight && Util.AttachUserData(go.Object(i), fnxt_light_data))
              {
                // all is good
                light_count++;
              }
            }
          }
        }
      }
    
      // Exactly one tag prints the singular message. Every other count, including zero, uses the
      // formatted form, for example "0 Objects tagged as a Flamingo nXt lights".
      if (1 == light_count)
      {
        RhUtil.RhinoApp().Print(L.MIROZOLocalizeString("One object tagged as a Flamingo nXt light\n", 118));
      }
      else
      {
          RhUtil.RhinoApp().Print(string.Format(L.MIROZOLocalizeString("{0} Objects tagged as a Flamingo nXt lights\n", 119),
                                      light_count));
      }

      if ( light_count > 0 )
      {
        ar_doc.ModifiedFlags.SetLightFlags(true);
        ar_doc.ModifiedFlags.SetRenderMeshFlags(true);
        context.m_doc.SetModifiedFlag(true);
      }

      return IRhinoCommand.result.success;
    }
  }
}
