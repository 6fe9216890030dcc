/*
 * Defines test and maintenance commands. One requests a list of material URLs, then
 * ImportMaterials fetches, parses and adds each material to the active document; the others open a
 * test form, reload the toolkit's internal images, call WriteDebugFileToDesktop, or find objects
 * whose render meshes have no vertices or faces. The zero-face search gathers candidates, clears
 * the selection, then meshes and checks each one, so the selection ends up holding the objects it
 * flagged. The last command registers a name and does nothing when run.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Windows.Forms;

using ArNxtToolkit;
using FlamingoNXtNet.UI;
using FlamingoNXtNet.Lighting;
using FlamingoNXtNet.Mapping;
using MIROZO.OpenNURBS;
using MIROZO.Rhino;

namespace FlamingoNXtNet.Commands
{
   public class CCommandFlamingoNXtTestDownloadMaterials : FlamingoTestCommand
   {
      public CCommandFlamingoNXtTestDownloadMaterials()
      {}

      public override Guid CommandUUID()
      {
         return new Guid("{B5027579-BEDB-4F6D-B922-46C60086BAF8}");
      }

      public override string EnglishCommandName()
      {
         return LOC.COMMANDNAME("FlamingoNXtTestDownloadMaterials");
      }

      public override IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context)
      {
         try
         {
            // Without an active document there is nowhere to add materials, so the command fails
            // before the list is requested.
            CFlamingoNXtArDoc doc = Util.ActiveDoc();

            if (doc == null){
               return IRhinoCommand.result.failure;
            }

            string sError;
            string[] sMaterialURLs;

            // A false return fails the command, printing the error text only if it is non-empty.
            // An empty list is not a failure: it prints a notice and still returns success.
            if (FlamingoNXt.FlamingoGoogleAppEngine.RequestMaterialListString(out sError, out sMaterialURLs) == false) {
               if (string.IsNullOrEmpty(sError) == false) {
                  RhUtil.RhinoApp().Print(sError + "\n");
               }
               return IRhinoCommand.result.failure;
            }

            if(sMaterialURLs == null || sMaterialURLs.Length < 1){
               RhUtil.RhinoApp().Print("No materials found to import");
            } else {
               ImportMaterials(doc, sMaterialURLs);
            }
            
            return IRhinoCommand.result.success;
         }
         catch (Exception ex) { Util.PrintExceptionMessage(ex); }

         // Reached only after an exception was caught and printed; every normal path returns
         // inside the try.
         return IRhinoCommand.result.failure;
      }

      /// <summary>
      /// Each URL is handled on its own. A failed request, an empty response or XML that
      /// FromXMLString rejects skips only that entry, and the rest still import. A parsed
      /// material's name is replaced by what NewMaterialName returns before AddMaterial.
      /// </summary>
      private void ImportMaterials(CFlamingoNXtArDoc doc, string[] materials)
      {
         string materialXMLString;
         CFlamingoNXtArMaterials.CArMaterial newMaterial;
         foreach (string xmlURL in materials)
         {
            if (FlamingoNXt.FlamingoGoogleAppEngine.RequestResponseString(xmlURL, out materialXMLString) == true && string.IsNullOrEmpty(materialXMLString) == false)
            {
               newMaterial = new CFlamingoNXtArMaterials.CArMaterial();
               if (newMaterial.FromXMLString(materialXMLString) == true)
               {
                  newMaterial.Name = doc.Materials.NewMaterialName(newMaterial.Name);
                  doc.Materials.AddMaterial(newMaterial);
               }
            }
         }
      }
   }

   public class CCommandFlamingoNXtTestForm : FlamingoTestCommand
   {
      public CCommandFlamingoNXtTestForm()
      {}

      public override Guid CommandUUID()
      {
         return new Guid("{405A1878-E1FE-4AA3-8B29-C177B4771BC9}");
      }

      public override string EnglishCommandName()
      {
         return LOC.COMMANDNAME("FlamingoNXtTestForm");
      }

      public override IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context)
      {
         // Shown modeless, so the command returns success at once while the form stays open; the
         // form is not disposed here.
         TestNewTabForm form = new TestNewTabForm();
         form.Show(RhUtil.RhinoApp().MainWnd());
         return IRhinoCommand.result.success;
      }
   }

   public class CCommandFlamingoNXtClearBitmapCache : FlamingoCommand
   {
      public CCommandFlamingoNXtClearBitmapCache()
      {}

      public override Guid CommandUUID()
      {
         return new Guid("{AD264D5D-EA15-4c28-80F2-9BD7859BCA67}");
      }

      public override string EnglishCommandName()
      {
         return LOC.COMMANDNAME("FlamingoNXtClearBitmapCache");
      }

      public override IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context)
      {
         // If Util.Toolkit() is null, nothing is reloaded, yet the command still reports success.
         if (Util.Toolkit() != null)
         {
            Util.Toolkit().ReloadAllInternalImages();
         }
         return IRhinoCommand.result.success;
      }
   }

   public class CCommandFlamingoNXtWriteDebugModel : FlamingoTestCommand
   {
      public CCommandFlamingoNXtWriteDebugModel()
      {}

      public override Guid CommandUUID()
      {
         return new Guid("{977C01F6-A8A5-42a9-9D33-93106C324DB6}");
      }

      public override string EnglishCommandName()
      {
         return LOC.COMMANDNAME("FlamingoNXtWriteDebugModel");
      }

      public override IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context)
      {
         bool bSuccess = false;

         FlamingoRenderFarm rf = new FlamingoRenderFarm();
         if (rf != null)
         {
            // Only the return of WriteDebugFileToDesktop decides the result.
            bSuccess = rf.WriteDebugFileToDesktop(context.m_doc);
         }

         if (bSuccess == false)
         {
            return IRhinoCommand.result.failure;
         }

         return IRhinoCommand.result.success;
      }
   }
   
   public class CCommandFlamingoNXtFindZeroFaceMeshes : FlamingoCommand
   {
      public CCommandFlamingoNXtFindZeroFaceMeshes() {}

      public override System.Guid CommandUUID()
      {
         return new Guid("{AFC98F10-4CE2-4489-901F-5547232331B8}");
      }

      public override string EnglishCommandName()
      {
         return LOC.COMMANDNAME("FlamingoNXtFindZeroFaceMeshes");
      }

      public override MIROZO.Rhino.IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context)
      {
         MRhinoObjectIterator iter = new MRhinoObjectIterator(context.m_doc, IRhinoObjectIterator.object_state.normal_or_locked_objects, IRhinoObjectIterator.object_category.active_and_reference_objects);
         if (iter == null)
         {
            return IRhinoCommand.result.failure;
         }

         RhUtil.RhinoApp().Print(Localization.LocalizeString("Looking for renderable objects...\n", 849));
         RhUtil.RhinoApp().SetCommandPrompt(Localization.LocalizeString("Looking for renderable objects...", 850));
         RhUtil.RhinoApp().Wait();

         // Candidates are collected first: only visible objects that can produce a render mesh.
         List<MRhinoObject> rhObjects = new List<MRhinoObject>(100);
         foreach (MRhinoObject obj in iter)
         {
            if (obj.IsVisible() == true && obj.IsMeshable(IOn.mesh_type.render_mesh) == true)
            {
               rhObjects.Add(obj);
            }
         }

         // Clearing the selection before the search means the objects selected afterwards are
         // exactly the ones found here.
         context.m_doc.UnselectAll();
         context.m_doc.Redraw();


         RhUtil.RhinoApp().Print(Localization.LocalizeString("Generating Rhino render meshes...\n", 851));
         int i, count, iZeroFaceCount = 0;

         IOnMeshParameters mp = context.m_doc.Properties().RenderMeshSettings();
         for (i = 0, count = rhObjects.Count; i < count; i++)
         {
            // The counter shows the zero-based index, so the first of five objects reads "Meshing
            // object 0 of 5".
            RhUtil.RhinoApp().SetCommandPrompt(String.Format(Localization.LocalizeString("Meshing object {0} of {1}...", 852), i, count));
            RhUtil.RhinoApp().Wait();

            MRhinoObject rhObj = rhObjects[i];


            // Make sure this object can be meshed
            if (rhObj.IsMeshable(IOn.mesh_type.render_mesh) == false || rhObj.ObjectType() == IOn.object_type.instance_reference)
            {
               // Instance references are skipped here even though they passed the meshable test
               // when collected.
               continue;
            }


            // Make sure meshes are produced if they don't already exist
            int iMeshCount = rhObj.MeshCount(IOn.mesh_type.render_mesh, mp);
            if (iMeshCount < 1)
            {
               iMeshCount = rhObj.CreateMeshes(IOn.mesh_type.render_mesh, mp);
            }

            // Get array of render meshes
            IOnMesh[] renderMeshes = null;
            // A null array means no meshes came back, and the object is skipped without being
            // counted.
            Util.GetObjectRenderMeshes(rhObj, out renderMeshes);

            if (renderMeshes == null)
            {
               continue;
            }

            int vertexCount = 0;
            int faceCount = 0;
            // Counts are summed across all of the object's render meshes, so an object is flagged
            // only when a total is zero. Meshes with 0 and 12 faces total 12 and pass. An empty
            // array gives totals of 0 and is flagged.
            for (int j = 0; j < renderMeshes.Length; j++)
            {
               IOnMesh mesh = renderMeshes[j];

               vertexCount += mesh.m_V.Count();
               faceCount += mesh.m_F.Count();
            }

            if (vertexCount == 0 || faceCount == 0)
            {
               rhObj.Select(true, true, true, true, true, true);
               iZeroFaceCount++;
            }
         }

         // The view is redrawn only when something was selected.
         if (iZeroFaceCount > 0)
         {
            RhUtil.RhinoApp().Print(String.Format(Localization.LocalizeString("{0} objects found with zero faces\n", 853), iZeroFaceCount));
            context.m_doc.Redraw();
         }
         else
         {
            RhUtil.RhinoApp().Print(Localization.LocalizeString("No objects found with zero faces\n", 854));
         }

         return IRhinoCommand.result.success;
      }
   };

   public class CCommandFlamingoNXtCauseObjectPropertiesToUpdate : FlamingoTestCommand
   {
      /// <summary>
      /// Passes true, true to the base constructor. The run just returns success, and
      /// LocalCommandName returns the same untranslated name rather than going through LOC.
      /// </summary>
      public CCommandFlamingoNXtCauseObjectPropertiesToUpdate():base(true, true){
      }

      public override System.Guid CommandUUID()
      {
         return new Guid("{B2644ED8-EBE2-47b7-AFE1-8C2202A7C827}");
      }

      public override string EnglishCommandName()
      {
         return "FlamingoNXtCauseObjectPropertiesToUpdate";
      }

      public override string LocalCommandName()
      {
         return "FlamingoNXtCauseObjectPropertiesToUpdate";
      }

      public override MIROZO.Rhino.IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context)
      {
         return IRhinoCommand.result.success;
      }

   };
}
