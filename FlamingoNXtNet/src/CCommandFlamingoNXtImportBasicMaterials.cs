/*
 * Converts Rhino basic materials into Flamingo nXt advanced materials and assigns them back to the
 * layers and objects that used them. RunCommand first reads two options, kept in static fields,
 * then makes two passes: one over the layer table and one over every object. Each material found
 * is handed to ProcessMaterial. ProcessMaterial builds a temporary advanced material and may link
 * its bitmap texture, with tiling sized from the object's tight bounding box. It then renders a
 * thumbnail through CreateThumbnail, stores the material and assigns it. One bounding box instance
 * is shared across all ProcessMaterial calls and reset before each use.
 */
using System;
using MIROZO.Rhino;
using MIROZO.OpenNURBS;
using System.Drawing;
using ArNxtToolkit;

namespace FlamingoNXtNet
{
    public class CCommandFlamingoNXtImportBasicMaterials : MRhinoTestCommand
    {
        /// <summary>
        /// Static, so the value chosen at the prompt carries over to later runs of the command. 0
        /// skips the thumbnail, and any positive value is raised to at least 3 seconds in
        /// CreateThumbnail.
        /// </summary>
        static int m_iRenderTimeInSeconds = 3;
        /// <summary>
        /// When true, layer materials that carry a bitmap texture are skipped in the layer pass.
        /// Objects whose texture tiling was applied get their mapping switched to UV.
        /// </summary>
        static bool m_bMakeUVMap = true;

        public override Guid CommandUUID()
        {
            return new Guid("{5DBA2241-3340-4158-B19C-7B305C06E09B}");
        }

        public override string EnglishCommandName()
        {
            return "FlamingoNXtImportBasicMaterials";
        }

        public override string LocalCommandName()
        {
            return Rhino.UI.Localize.RMACOMMANDNAME("FlamingoNXtImportBasicMaterials");
        }

        public override IRhinoCommand.result RunCommand(IRhinoCommandContext context)
        {
            // adding options and get them

            MRhinoGetOption go = new MRhinoGetOption();
            if (go == null)
                return IRhinoCommand.result.failure;

            // The prompt repeats until the user presses Enter, which AcceptNothing turns into a
            // nothing result that ends the loop.
            go.SetCommandPrompt(Rhino.UI.Localize.MIROZOLocalizeString("Import options", 68));
            go.AcceptNothing(true);

            MRhinoGet.IntegerOption io = new MRhinoGet.IntegerOption(m_iRenderTimeInSeconds);
            int i_option_render_time_index  = go.AddCommandOptionInteger(Rhino.UI.Localize.MIROZOLocalizeCON("PreviewRenderTime", 72), io, Rhino.UI.Localize.MIROZOLocalizeString("Seconds to render the preview, 0 for no preview", 69), 0d);
            MRhinoGet.BooleanOption bo = new MRhinoGet.BooleanOption(m_bMakeUVMap);
            int i_option_uvmap_index = go.AddCommandOptionToggle(Rhino.UI.Localize.MIROZOLocalizeCON("UVMapTextures", 73), Rhino.UI.Localize.MIROZOLocalizeCOV("No", 74), Rhino.UI.Localize.MIROZOLocalizeCOV("Yes", 75), m_bMakeUVMap, bo);             
          
            bool run_options = true;
            while (run_options)
            {
                go.GetOption();
                // Escape or any other non-success result ends the whole command here, before
                // anything is converted.
                if(go.CommandResult() != IRhinoCommand.result.success)
                    return go.CommandResult();
                switch (go.GetResult())
                {
                    case IRhinoGet.result.nothing:
                        run_options = false;
                        break;
                    case IRhinoGet.result.option:
                        if (go.Option() != null)
                        {
                            // Options are told apart by the index returned when each was added.
                            // The new value is copied into the static field so later runs keep it.
                            if (i_option_render_time_index == go.Option().m_option_index)
                            {
                                m_iRenderTimeInSeconds = io.Value;
                            }
                            else if (i_option_uvmap_index == go.Option().m_option_index)
                            {
                                m_bMakeUVMap = bo.Value;
                            }
                        }
                        break;
                    default:
                        break;
                }
            }

            // With no active document, both passes are skipped and the command still returns
            // success.
            CFlamingoNXtArDoc doc = Util.ActiveDoc();
            double doc_scale = (doc != null) ? doc.GetRhinoDocScale(true) : 1.0;
            // Passed to every ProcessMaterial call so one box is reused rather than allocated per
            // material.
            OnBoundingBox bbox = new OnBoundingBox();

            if (doc != null)
            {
                // Wait(0) lets pending input be processed, so a cancel can be seen by
                // CommandCanceled.
                RhUtil.RhinoApp().Wait(0);
                if (RhUtil.RhinoApp().CommandCanceled())
                    return IRhinoCommand.result.cancel;

                //
                //  work on basic materials that are uses on layers
                //
                int i;
                // Only live, non-reference layers that have a render material index of 0 or more
                // are considered.
                for (i = 0; i < context.m_doc.m_layer_table.LayerCount(); i++)
                {
                    IRhinoLayer layer = context.m_doc.m_layer_table[i];
                    if (layer != null &&
                       !layer.IsDeleted() &&
                       !layer.IsReference() &&
                       layer.RenderMaterialIndex() >= 0)
                    {
                        RhUtil.RhinoApp().SetCommandPrompt(String.Format(Rhino.UI.Localize.MIROZOLocalizeString("Processing layer \"{0}\"", 70), layer.LayerName()));
                        RhUtil.RhinoApp().Wait(0);

                        IRhinoMaterial rhmat = context.m_doc.m_material_table[layer.RenderMaterialIndex()];
                        if (rhmat != null &&
                           rhmat.m_material_index >= 0)
                        {
                            // With UV mapping on, a textured layer material is not converted in
                            // this pass. Tiling is only sized from an object, and a layer call
                            // passes a null object, so it would get no scaling.
                            if (!m_bMakeUVMap || Util.GetTexture(rhmat, IOnTexture.TYPE.bitmap_texture, true) == null)
                                ProcessMaterial(doc, doc_scale, bbox, rhmat, null, layer);
                        }
                    }
                }

                //
                //  materials applied to objects
                //
                MRhinoObjectIterator it = new MRhinoObjectIterator(context.m_doc, IRhinoObjectIterator.object_state.all_objects);
                // Counts processed objects for the prompt text only, including those whose
                // material ProcessMaterial then skips.
                int cnt = 0;
                foreach (MRhinoObject obj in it)
                {
                    RhUtil.RhinoApp().Wait(0);
                    if (RhUtil.RhinoApp().CommandCanceled())
                        return IRhinoCommand.result.cancel;

                    if (obj != null &&
                       !obj.IsDeleted() &&
                       !obj.IsReference())
                    {
                        IRhinoMaterial rhmat = obj.ObjectMaterial();
                        RhUtil.RhinoApp().SetCommandPrompt(String.Format(Rhino.UI.Localize.MIROZOLocalizeString("Processing material {0}", 71), ++cnt));
                        RhUtil.RhinoApp().Wait(0);
                        // Only the object is passed, so the assignment in ProcessMaterial goes to
                        // the object and not to a layer.
                        ProcessMaterial(doc, doc_scale, bbox, rhmat, obj, null);
                    }
                }
            }

            return IRhinoCommand.result.success;
        }

        /// <summary>
        /// convert basic material to advanced material
        /// </summary>
        protected void ProcessMaterial(CFlamingoNXtArDoc doc, double scale, OnBoundingBox bbox, IRhinoMaterial rhmat, MRhinoObject obj, IRhinoLayer layer)
        {
            // Null materials, materials without a table index, and materials already recognised as
            // Flamingo materials are left alone.
            if (rhmat != null &&
               rhmat.m_material_index >= 0 &&
               !Util.IsFlamingoMaterial(rhmat))
            {
                // Created with an empty name. ArMaterialFromIOnMaterial then fills it from the
                // Rhino material before any texture or thumbnail work.
                CFlamingoNXtArMaterials.CArMaterial mat = doc.Materials.NewTempMaterial("");

                if (mat != null)
                {
                    // No template with the advanced editor marks the result as an advanced
                    // material.
                    mat.Template = (int)MArMaterial.kEditorTemplate.kTemplateNone;
                    mat.UseAdvancedEditor = true;

                    Util.ArMaterialFromIOnMaterial(ref mat, rhmat, doc);
                    IOnTexture tex = Util.GetTexture(rhmat, IOnTexture.TYPE.bitmap_texture, true);

                    //set uv-mapping scaling of texture
                    string sFilename = tex?.m_filename;

                    bool bAppliedScaling = false;
                    // The texture's file name is resolved through FindFile. If either the name or
                    // the resolved path is empty, no image is set and no scaling is applied.
                    if (!string.IsNullOrEmpty(sFilename))
                    {
                        string sFullPath = Util.FindFile(sFilename);
                        if (!string.IsNullOrEmpty( sFullPath))
                        {                        
                            MArMaterialImage texture = new MArMaterialImage();
                            if (texture != null)
                            {                            
                                // The image refers to the file on disk rather than storing a copy
                                // inside the material.
                                texture.Linked = true;
                                texture.Embedded = false;

                                if (texture.Init(sFullPath))
                                {
                                    // Clears whatever an earlier call left in the shared box
                                    // before it is filled for this object. A layer call, with a
                                    // null object, never fills it.
                                    bbox.Destroy();
                                    if (obj != null && obj.GetTightBoundingBox(ref bbox))
                                    {
                                        On3dPoint bp = bbox.Corner(0, 0, 0);
                                        On3dPoint bpx = bbox.Corner(1, 0, 0);
                                        On3dPoint bpy = bbox.Corner(0, 1, 0);
                                        On3dPoint bpz = bbox.Corner(0, 0, 1);
                                        // Takes the longest of the three box edges. For a 2 x 5 x
                                        // 1 box with scale 1, dimension is 5.
                                        double dimension = (bp - bpx).Length();
                                        dimension = Math.Max(dimension, (bp - bpy).Length());
                                        dimension = Math.Max(dimension, (bp - bpz).Length());

                                        // The float cast avoids integer division: a 1024 x 512
                                        // image gives 0.5, not 0. With dimension 5, TileX is 5 and
                                        // TileY is 2.5.
                                        float propHW = (float)texture.Height / texture.Width;

                                        texture.TileX = (float)(dimension * scale);
                                        texture.TileY = (float)(dimension * scale * propHW);

                                        // bAppliedScaling is set only on this path, which needs a
                                        // non-null object with a tight bounding box.
                                        mat.PreviewScale = (float)(dimension * scale);
                                        bAppliedScaling = true;
                                    }
                                    // The image is attached even when no box was available, just
                                    // with its default tiling.
                                    mat.SetImage(0, texture);
                                }
                            }
                        }
                    }

                    // create material thumbnail
                    if (m_iRenderTimeInSeconds > 0)
                    {
                        CreateThumbnail(ref mat);
                    }

                    //write material to database
                    CFlamingoNXtArMaterials.ICArMaterial db_mat = doc.Materials.AddMaterial(mat);
                    // Only a material that was stored and given a non-empty ID is assigned.
                    if (db_mat != null &&
                        db_mat.ID != Guid.Empty)
                    {
                        bool all_ok = false;

                        // The object is checked first. Each caller passes exactly one of object or
                        // layer, and all_ok stays false if both are null.
                        if (obj != null)
                        {
                            all_ok = doc.Materials.AssignFlamingonXtMaterialToObject(db_mat.ID, obj, false, false);
                        }
                        else if (layer != null)
                        {
                            all_ok = doc.Materials.AssignFlamingonXtMaterialToLayer(db_mat.ID, layer.LayerIndex(), false);
                        }

                        if (all_ok)
                        {
                            // bAppliedScaling can only be true on the object path, so obj is
                            // non-null inside this block.
                            if (bAppliedScaling && m_bMakeUVMap)
                            {
                                //if material is a object material then change the mapping parameters
                                CFlamingoNXtMappingOnUserData udOld = FlamingoNXtOnUserData<CFlamingoNXtMappingOnUserData>.GetAttributeUserData(obj);
                                // The new user data starts as a copy of any existing mapping data.
                                // Only its type is changed, and the old data is removed before the
                                // new is attached.
                                CFlamingoNXtMappingOnUserData udNew = new CFlamingoNXtMappingOnUserData();
                                if (udNew != null)
                                {
                                    if (udOld != null)
                                        udNew.CopyFrom(udOld);

                                    MArMapping mapping = new MArMapping();
                                    // The type is switched to UV only if a mapping of that type can
                                    // be initialised; otherwise the object's mapping data is left
                                    // untouched.
                                    if (mapping != null && mapping.Init((int)MArMapping.kType.kUV) > 0)
                                    {
                                        udNew.m_iType = (int)MArMapping.kType.kUV;
                                        if (udOld != null)
                                            FlamingoNXtOnUserData<CFlamingoNXtMappingOnUserData>.RemoveAttributeUserData(obj);

                                        FlamingoNXtOnUserData<CFlamingoNXtMappingOnUserData>.AttachAttributeUserData(obj, udNew);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Thumbnail writes an index through the ref argument, and a value above 0 is taken to mean
        /// a thumbnail exists.
        /// </summary>
        protected bool MaterialHasThumbnail(ref CFlamingoNXtArMaterials.CArMaterial mat)
        {
            int index = 0;
            mat.Thumbnail(ref index);
            return index > 0;
        }

        /// <summary>
        /// Renders the material in a 200 x 200 preview control and stores the resulting bitmap as
        /// the thumbnail. If the control cannot be initialised with the material, it is disposed
        /// and false is returned, leaving the material unchanged.
        /// </summary>
        protected bool CreateThumbnail(ref CFlamingoNXtArMaterials.CArMaterial mat)
        {
            FlamingoNXtMaterialPreviewControl preview = new FlamingoNXtMaterialPreviewControl();
            preview.Size = new Size(200, 200);
            if (!preview.Init(ref mat))
            {
                preview.Dispose();
                return false;
            }

            preview.Start();
            // Blocks for max(3, seconds) seconds while the preview renders: a setting of 1 waits
            // 3000 ms, and a setting of 10 waits 10000 ms.
            RhUtil.RhinoApp().Wait((uint) Math.Max(3, m_iRenderTimeInSeconds) * 1000);
            preview.Stop();

            mat.ThumbnailImage = preview.GetPreviewBitmap();            
            preview.Dispose();

            // The result reports whether the material now holds a thumbnail, not only whether
            // rendering ran.
            return MaterialHasThumbnail(ref mat);
        }

    }
}
