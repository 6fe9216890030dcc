/*
 * Converts the document's Rhino materials that are not yet Flamingo materials into Flamingo
 * materials and assigns them back, first per layer and then per object. An option loop sets a
 * preview render time and whether to build UV mapping; both values are kept in static fields
 * across runs. ProcessMaterial builds each temporary material, links any bitmap texture it can
 * find and sizes the tiling from the object's bounding box. It optionally renders a thumbnail
 * through CreateThumbnail, then adds and assigns the material. UV mapping user data goes only to
 * objects whose tiling was computed.
 */
using System;
using System.Linq;
using MIROZO.Rhino;
using MIROZO.OpenNURBS;
using MIROZO.GraphicsInterface;
using System.Windows.Forms;

namespace FlamingoNXtNet.Commands
{
  public class CCommandFlamingoNXtImportBasicMaterials : FlamingoTestCommand
  {
    public override Guid CommandUUID()
    {
      return new Guid("{5DBA2241-3340-4158-B19C-7B305C06E09B}");
    }

    public override string EnglishCommandName()
    {
      return UI.LOC.COMMANDNAME("FlamingoNXtImportBasicMaterials");
    }

    /// <summary>
    /// Seconds given to the preview render; zero skips the thumbnail, and CreateThumbnail raises
    /// any positive value to at least three seconds.
    /// </summary>
    static int m_iRenderTimeInSeconds = 3;
    /// <summary>
    /// When true, layer materials with a bitmap texture are skipped in the layer pass, and objects
    /// with computed tiling receive UV mapping user data.
    /// </summary>
    static bool m_bMakeUVMap = true;

    public override IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context)
    {
      MRhinoGetOption go = new MRhinoGetOption();
      if ( go == null )
        return IRhinoCommand.result.failure;

      go.SetCommandPrompt(UI.Localization.LocalizeString("Import options", 68));
      // Accepting nothing lets Enter end the option loop and start the import.
      go.AcceptNothing(true);

      MRhinoGet.IntegerOption renderTimeValue = new MRhinoGet.IntegerOption(m_iRenderTimeInSeconds);
      int optionRenderTime = go.AddCommandOptionInteger( UI.Localization.LocalizeCommandOptionName("PreviewRenderTime", 72), renderTimeValue,
        UI.Localization.LocalizeString("Seconds to render the preview, 0 for no preview", 69), 0);

      MRhinoGet.BooleanOption makeUVMapValue = new MRhinoGet.BooleanOption(m_bMakeUVMap);
      int optionMakeUVMap = go.AddCommandOptionToggle( UI.Localization.LocalizeCommandOptionName("UVMapTextures",73) , 
        UI.Localization.LocalizeCommandOptionValue("No",74) , UI.Localization.LocalizeCommandOptionValue("Yes",75) , m_bMakeUVMap , makeUVMapValue);

      bool bContinue = true;

      while(bContinue)
      {
        // Each pass reads one option or Enter; any non-success result ends the command before
        // anything is changed.
        go.GetOption();
        if ( go.CommandResult() != IRhinoCommand.result.success )
          return go.CommandResult();

        switch( go.GetResult() )
        {
          case IRhinoGet.result.nothing:
            bContinue = false;
            break;
          case IRhinoGet.result.option:
            if (go.Option() != null)
            {
              // The option's value is copied into the static field so the choice also holds for
              // later runs.
              if (optionRenderTime == go.Option().m_option_index)
              {
                m_iRenderTimeInSeconds = renderTimeValue.Value; 
              }
              else if (optionMakeUVMap == go.Option().m_option_index)
              {
                m_bMakeUVMap = makeUVMapValue.Value;
              }
            }
            break;
        }
      }

      CFlamingoNXtArDoc doc = FlamingoNXtNet.Util.ActiveDoc();
      // The scale converts bounding-box lengths for tiling; with no active document nothing below
      // runs and success is still returned.
      double scale = doc != null ? doc.GetRhinoDocScale(true) : 1.0;
      // One box is shared by every ProcessMaterial call and reset there before each use.
      OnBoundingBox bbox = new OnBoundingBox();

      if ( doc != null )
      {
        RhUtil.RhinoApp().Wait(0);
        // A cancel here or in the object loop returns at once; materials already converted stay in
        // the document.
        if ( RhUtil.RhinoApp().CommandCanceled() )
          return IRhinoCommand.result.cancel;

        // First do the default material for all layers that have a material assigned
        for (int i = 0, count = context.m_doc.m_layer_table.LayerCount(); i < count; i++)
        {
          IRhinoLayer layer = context.m_doc.m_layer_table[i];
          // Only layers that are not deleted, not reference layers and have a render material
          // index are handled.
          if ( layer != null && !layer.IsDeleted() && !layer.IsReference() && layer.RenderMaterialIndex() >= 0 )
          {
            RhUtil.RhinoApp().SetCommandPrompt( String.Format(UI.Localization.LocalizeString("Processing layer \"{0}\"", 70), layer.LayerName()) );
            RhUtil.RhinoApp().Wait(0);

            MIROZO.Rhino.IRhinoMaterial rhmat = context.m_doc.m_material_table[layer.RenderMaterialIndex()];
            if (rhmat != null && rhmat.m_material_index >= 0)
            {
              // With UV mapping on, a layer material with a bitmap texture is skipped in this
              // pass; with no object, ProcessMaterial could not size its tiling.
              if ( m_bMakeUVMap == false || FlamingoNXtNet.Util.GetTexture(rhmat, IOnTexture.TYPE.bitmap_texture, true) == null )
                ProcessMaterial(doc, scale, bbox, rhmat, null, layer);
            }
          }
        }

        // Now do the default materials of any objects that were explicitly assigned a material
        MRhinoObjectIterator it = new MRhinoObjectIterator(context.m_doc, IRhinoObjectIterator.object_state.all_objects);
        int objCount = 0;
        // ProcessMaterial runs once per object that is not deleted and not a reference object,
        // creating a separate material on each call that passes its checks; objCount only numbers
        // the prompt.
        foreach (MRhinoObject obj in it)
        {    
          RhUtil.RhinoApp().Wait(0);
          if (RhUtil.RhinoApp().CommandCanceled())
            return IRhinoCommand.result.cancel;

          if ( obj != null && !obj.IsDeleted() && !obj.IsReference() )
          {
            MIROZO.Rhino.IRhinoMaterial mat = obj.ObjectMaterial();

            RhUtil.RhinoApp().SetCommandPrompt( String.Format(UI.Localization.LocalizeString("Processing material {0}",71), ++objCount) );
            RhUtil.RhinoApp().Wait(0);

            ProcessMaterial(doc, scale, bbox, mat, obj, null);
          }
        }

      }

      return IRhinoCommand.result.success;      
    }

    protected void ProcessMaterial(CFlamingoNXtArDoc doc, double scale, OnBoundingBox bbox, MIROZO.Rhino.IRhinoMaterial rhmat, MIROZO.Rhino.MRhinoObject obj, MIROZO.Rhino.IRhinoLayer layer)
    {
      // Null materials, negative indices and materials that are already Flamingo materials are
      // left alone.
      if ( rhmat != null && rhmat.m_material_index >= 0 && FlamingoNXtNet.Util.IsFlamingoMaterial(rhmat) == false )
      {
        // The material is built as a temporary one and joins the document only through AddMaterial
        // below.
        CFlamingoNXtArMaterials.CArMaterial mat = doc.Materials.NewTempMaterial("");
        if ( mat != null )
        {
          mat.Template = ArNxtToolkit.eArMaterial_Template.AR_MATERIAL_TEMPLATE_UNBLENDED_MATERIAL;
          mat.UseAdvancedEditor = true;
          FlamingoNXtNet.Util.ArMaterialFromIOnMaterial(ref mat, rhmat, doc);

          IOnTexture texture = FlamingoNXtNet.Util.GetTexture(rhmat, IOnTexture.TYPE.bitmap_texture, true);
          string textureFileName = texture == null ? null : texture.m_filename;
          bool previewScaleSet = false;

          if ( !String.IsNullOrEmpty(textureFileName) )
          {
            // See if the texture can be found
            string foundPath = FlamingoNXtNet.Util.FindFile(textureFileName);
            // A texture file that cannot be found leaves the material without an image, so no
            // tiling or mapping is made.
            if (!String.IsNullOrEmpty(foundPath))
            {
              ArNxtToolkit.MArMaterialImage image = new ArNxtToolkit.MArMaterialImage();
              if (image != null)
              {
                image.Linked = true;  // Keeps the image from being embedded with the material
                image.Embedded = false; 
                if (image.Init(foundPath))
                {
                  // Create a bounding box for the object so we can compute texture tiling
                  bbox.Destroy();
                  // In the layer pass obj is null, so the image is still set but without tiling,
                  // and previewScaleSet stays false.
                  if (obj != null && obj.GetTightBoundingBox(ref bbox))
                  {
                    On3dPoint c = bbox.Corner(0, 0, 0);
                    On3dPoint x = bbox.Corner(1, 0, 0);
                    On3dPoint y = bbox.Corner(0, 1, 0);
                    On3dPoint z = bbox.Corner(0, 0, 1);
                    // dimension is the longest of the box's three edges. Example: edges 2, 4 and
                    // 1, scale 1 and a 512 by 256 image give ptup 0.5, TileX 4, TileY 2 and
                    // PreviewScale 4.
                    double dimension = (c - x).Length();
                    dimension = Math.Max(dimension, (c - y).Length());
                    dimension = Math.Max(dimension, (c - z).Length());

                    // Height is cast first, so this is a float division, not an integer one.
                    float ptup = (float)image.Height / image.Width;
                    image.TileX = (float)(dimension * scale);
                    image.TileY = (float)(dimension * scale * ptup);
                    mat.PreviewScale = (float)(dimension * scale);
                    previewScaleSet = true;
                  }

                  mat.SetImage(0, image);
                }
              }
            }
          }



          // Create a thumbnail, if so desired
          if (m_iRenderTimeInSeconds > 0)
          {
            CreateThumbnail(ref mat);
          }
               

          // Attach the Flamingo material to the scene
          CFlamingoNXtArMaterials.ICArMaterial newMat = doc.Materials.AddMaterial(mat);
          // Assignment is tried only when the added material has a non-empty ID; an object takes
          // priority over a layer, matching the two passes.
          if (newMat != null && newMat.ID != Guid.Empty)
          {
            bool assignedIt = false;
            if (obj != null)
            {
              assignedIt = doc.Materials.AssignFlamingonXtMaterialToObject(newMat.ID, obj, false, false);
            }
            else if (layer != null)
            {
              assignedIt = doc.Materials.AssignFlamingonXtMaterialToLayer(newMat.ID, layer.LayerIndex(), false);
            }

            if (assignedIt )
            {
              // previewScaleSet is true only when an object's box was measured, so obj is not null
              // here.
              if (previewScaleSet && m_bMakeUVMap )
              {
                // Generate Flamingo preview scale and mapping data for the object
                CFlamingoNXtMappingOnUserData oldmap = CFlamingoNXtMappingOnUserData.GetAttributeUserData(obj);                  
                CFlamingoNXtMappingOnUserData map = new CFlamingoNXtMappingOnUserData();
                if ( map != null )
                {
                  if (oldmap != null)
                  {
                    // Existing mapping settings are copied before the type is set to UV.
                    map.CopyFrom(oldmap);
                  }
                  ArNxtToolkit.MArMapping mapping = new ArNxtToolkit.MArMapping();
                  // If the UV mapping cannot be initialised, the old mapping data stays on the
                  // object; otherwise the old data is removed first and the new copy attached.
                  if ( mapping != null && mapping.Init((int)ArNxtToolkit.MArMapping.kType.kUV) > 0)
                  {
                    map.m_iType = (int)ArNxtToolkit.MArMapping.kType.kUV;
                    if (oldmap != null)
                    {
                      CFlamingoNXtMappingOnUserData.RemoveAttributeUserData(obj);
                    }
                    CFlamingoNXtMappingOnUserData.AttachAttributeUserData(obj, map);
                  }
                }
              }
            }
          } 
        }
      }
    }

    protected bool MaterialHasThumbnail( ref CFlamingoNXtArMaterials.CArMaterial mat )
    {
      int numPreviews = 0;
      // Thumbnail reports the preview count through its ref argument; its return value is not used
      // here.
      mat.Thumbnail(ref numPreviews);

      return numPreviews > 0;
    }

    protected bool CreateThumbnail(ref CFlamingoNXtArMaterials.CArMaterial mat)
    {
      bool bReturn           = false;
      FlamingoNXtMaterialPreviewControl control    = new FlamingoNXtMaterialPreviewControl();
      control.Size           = new System.Drawing.Size(200, 200);

          // Render the preview
          if ( control.Init(ref mat) )
          {
              control.Start();
              // Wait takes milliseconds: a render time of 1 gives 3000 and 10 gives 10000, because
              // of the three-second floor.
              RhUtil.RhinoApp().Wait((uint)(Math.Max(3,m_iRenderTimeInSeconds)*1000));
              control.Stop();
              // The bitmap is stored either way; the result only says whether the material now
              // reports at least one preview.
              mat.ThumbnailImage = control.GetPreviewBitmap();

              if (MaterialHasThumbnail(ref mat))
              {
                bReturn = true;
              }
          }

      // Reached on both the rendered and failed-Init paths.
      control.Dispose();
      return bReturn;
    }
  }  // CCommandFlamingoNXtImportBasicMaterials
}
