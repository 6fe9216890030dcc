/*
 * Edits one plant object. It reads the plant user data on the selected object, rebuilds a plant
 * definition from that data, writes it to a temporary file and opens the plant editor on that
 * file. When the editor accepts the edit, the next step depends on the object. An object tagged as
 * a plant gets a copy of its user data, with the definition re-read from the edited file,
 * reattached to it. Any other object is rebuilt by FlamingoNXtCreatePlant in place of the selected
 * one. Once its name is set, the temporary file is removed in the finally block whatever happens.
 */
using System;
using System.IO;
using System.Linq;
using MIROZO.OpenNURBS;
using MIROZO.Rhino;

namespace FlamingoNXtNet.Commands
{
  public class CCommandFlamingoNXtEditPlant : FlamingoCommand
  {
    public override Guid CommandUUID()
    {
      return new Guid("{085BE4C9-6F1B-459e-9953-F6E69CED43CD}");
    }

    public override string EnglishCommandName()
    { 
      return UI.LOC.COMMANDNAME("FlamingoNXtEditPlant");
    }

    public override IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context)
    {
      FlamingoNXtGetPlantObject go = new FlamingoNXtGetPlantObject();

      go.SetCommandPrompt(UI.Localization.LocalizeString("Select plant to edit",58));
      go.EnableReferenceObjectSelect(false);
      // Minimum and maximum are both one, so exactly one object is picked; any non-success result,
      // such as a cancel, is returned unchanged.
      go.GetObjects(1,1);
      if ( go.CommandResult() != IRhinoCommand.result.success )
        return go.CommandResult();

      string path = null;     
      // Starts as failure, so every early return below reports failure unless a later branch sets
      // another value.
      IRhinoCommand.result result = IRhinoCommand.result.failure;
      try
      {
        MRhinoObjRef objref = go.Object(0);
        if (null == objref)
          return result;

        IRhinoObject rhino_obj = objref.Object();
        if (null == rhino_obj)
          return result;

        CFlamingoNXtPlantOnUserData source = CFlamingoNXtPlantOnUserData.GetAttributeUserData(rhino_obj);
        if ( source == null )
          return result;

        string filename = source.m_PlantFileName;
        // filepath only feeds the error message when recreating the plant fails; filename itself
        // is copied into the new user data in the untagged branch.
        string filepath =  Util.FindFile(filename);  

        // Reconstruct a plant file from the data on the object
        ArNxtToolkit.MArPlant plant = source.PlantFromUserData(null);
        if (plant == null)
        {
          MIROZO.Rhino.RhUtil.RhinoApp().Print(UI.Localization.LocalizeString("Unable to extract plant definition from Rhino object\n", 59));
          return result;
        }

        // Path.GetTempFileName creates an empty file and returns its name; setting path here is
        // what lets the finally block delete it even when writing the definition throws.
        path = System.IO.Path.GetTempFileName();
        bool created = false;
        try
        {
          using (ArNxtToolkit.MArXmlWriter writer = new ArNxtToolkit.MArXmlWriter())
          {
            writer.Init(path);
            plant.PlantDef.Write(writer);
            writer.Close();
          }
          // Reached only if Init, Write and Close did not throw; otherwise the error is printed,
          // created stays false, the editor is never opened and the result stays failure.
          created = true;
        }
        catch ( Exception ex )
        {
          Util.PrintExceptionMessage(ex, String.Format(UI.Localization.LocalizeString("Error generating temporary plant file \"{0}\"", 60), path));
        }

        if ( created )
        {
          // The editor returns a negative value on error, zero on cancel and a positive value on
          // acceptance; the edited definition is read back from the same temporary path.
          int rc = FlamingoNXtNet.FlamingoNXtPlants.PlantEditor(false, path);
          if ( rc < 0 )
            result = IRhinoCommand.result.failure;
          else if ( rc == 0 ) // They hit cancel
            result = IRhinoCommand.result.cancel;
          else
          {
            if (source.m_bObjectTaggedAsPlant)
            {
              // The copy keeps the source fields, such as location, axes and file name; only the
              // modified flag and, if serialization succeeds, the definition bytes change.
              CFlamingoNXtPlantOnUserData newud = new CFlamingoNXtPlantOnUserData();
              newud.CopyFrom(source);
              newud.m_bModifiedPlantDefinition = true;

              ArNxtToolkit.MArPlant newPlant = new ArNxtToolkit.MArPlant();
              MIROZO.OpenNURBS.On3dPoint point = new On3dPoint( source.m_Location );
              newPlant.Location = Util.ArNxt3fPointFromOn3dPoint(point);
              // Location and axes come from the old user data so the re-read plant keeps the
              // object's placement; Init then loads the edited file into it.
              newPlant.SetAxes(Util.ArNxt3fVectorFromOn3dVector(source.m_Normal), Util.ArNxt3fVectorFromOn3dVector(source.m_Xaxis));
              // A return below one means the edited file could not be loaded, and nothing is
              // attached.
              if (newPlant.Init(path) < 1 )
              {
                result = IRhinoCommand.result.failure;
              }
              else
              {
                using (ArNxtToolkit.MArXmlWriter writer = new ArNxtToolkit.MArXmlWriter())
                {
                  if (writer.Init("") > 0)
                  {
                    if (newPlant.PlantDef.Write(writer) > 0)
                    {
                      // If Init or Write returns zero or less, m_PlantDefinition keeps the bytes
                      // copied from source; the user data is still attached and success is
                      // reported.
                      newud.m_PlantDefinition = writer.CloseToByteArray();
                    }
                  }
                }

                FlamingoNXtOnUserData<CFlamingoNXtPlantOnUserData>.AttachAttributeUserData(objref, newud);
                result = IRhinoCommand.result.success;
              }
            }
            else
            {
              FlamingoNXtCreatePlant cp = new FlamingoNXtCreatePlant();
              if ( cp != null )
              {
                // The selected reference is handed over as ReplaceObject before CreatePlant runs,
                // tying the new plant to the object being edited.
                cp.ReplaceObject = objref;
                if (cp.CreatePlant(path, source.m_Location, source.m_Xaxis, source.m_Normal, source.m_Seed, true) == null)
                {
                  MIROZO.Rhino.RhUtil.RhinoApp().Print(String.Format(UI.Localization.LocalizeString("Error generating plant from file \"{0}\"\n", 61), filepath));
                }
                else
                {                  
                  // The new object's user data is copied, flagged as modified and given the file
                  // name read from the selected object, then reattached.
                  MRhinoObject geomObj = context.m_doc.LookupObject(cp.RhinoMeshObject);
                  if (geomObj != null)
                  {
                    CFlamingoNXtPlantOnUserData od = CFlamingoNXtPlantOnUserData.GetAttributeUserData(geomObj);  
                    if (od != null)
                    {
                      CFlamingoNXtPlantOnUserData newod = new CFlamingoNXtPlantOnUserData();
                      newod.CopyFrom(od);

                      newod.m_bModifiedPlantDefinition = true;
                      newod.m_PlantFileName = filename;

                      CFlamingoNXtPlantOnUserData.AttachAttributeUserData(geomObj, newod);
                    }
                  }

                  result = IRhinoCommand.result.success;
                }
              }
            }
          }
        }
      }
      catch(System.Exception ex)
      {
        // The result keeps whatever value it held when the exception was thrown.
        Util.PrintExceptionMessage(ex, UI.Localization.LocalizeString("FlamingoNXtEditPlant general exception", 62));
      }
      finally
      {
        // path is still null when the command returns before the temporary file is made; delete
        // errors are swallowed so cleanup cannot change the returned result.
        if ( !String.IsNullOrEmpty(path) && File.Exists(path))
        {
          try
          {
            File.Delete(path);
          }
          catch
          {}
        }
      }

      return result;
    }

  };
}
