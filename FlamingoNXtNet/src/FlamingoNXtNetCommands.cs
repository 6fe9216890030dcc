using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.IO; // disk file access
using System.Xml; // testing

using MIROZO.Rhino;
using MIROZO.OpenNURBS;

using ArNxtToolkit;

namespace FlamingoNXtNet
{
  /// <summary>
  /// Edits a placed plant by copying its definition to a temporary file, opening the plant editor
  /// on that copy and regenerating the object from it.
  /// </summary>
  public class CCommandFlamingoNXtEditPlant : MIROZO.Rhino.MRhinoCommand
  {
    #region IRhinoCommand overrides
    /// <summary>
    /// Every plug-in command must override IRhinoCommand::CommandUUID()
    /// and return a unique id.
    /// </summary>
    public override System.Guid CommandUUID()
    {
      return new Guid("{085BE4C9-6F1B-459e-9953-F6E69CED43CD}");
    }

    /// <summary>
    /// Every plug-in command must override IRhinoCommand::EnglishCommandName()
    /// and return a unique name.
    /// </summary>
    public override string EnglishCommandName()
    {
      return "FlamingoNXtEditPlant";
    }
    public override string LocalCommandName()
    {
      return Rhino.UI.Localize.RMACOMMANDNAME("FlamingoNXtEditPlant");
    }

    /// <summary>
    /// <para>Every RhinoCommand must provide a RunCommand() override.  
    /// IRhinoCommand::RunCommand() is the point where the command is actually run.</para>
    /// <para>When commands are run from a script, scripting code expects command failures
    /// to be reported as exceptions - so if you have commands that are used from scripts
    /// involving failures or error conditions, throw an exception rather than just
    /// returning IRhinoCommand::failure.</para>
    /// </summary>
    public override MIROZO.Rhino.IRhinoCommand.result RunCommand(MIROZO.Rhino.IRhinoCommandContext context)
    {
      var go = new FlamingoNXtNet.FlamingoNXtGetPlantObject();

      go.SetCommandPrompt(Rhino.UI.Localize.MIROZOLocalizeString("Select plant to edit", 58));
      go.EnableReferenceObjectSelect(false);
      // Exactly one plant must be picked. Reference objects are excluded so that the object can be
      // replaced.
      go.GetObjects(1, 1);
      if (go.CommandResult() != MIROZO.Rhino.IRhinoCommand.result.success)
        return go.CommandResult();

      // This is declared outside the try block so the cleanup after it can delete the copy even
      // when an exception is thrown.
      string str_rep_temp_file = null;
      try
      {
        var go_ref = go.Object(0);
        if (null != go_ref)
        {
          var rhino_obj = go_ref.Object();
          if (null != rhino_obj)
          {
            var plant_attribute_data = FlamingoNXtOnUserData<CFlamingoNXtPlantOnUserData>.GetAttributeUserData(rhino_obj);
            if (null != plant_attribute_data)
            {
              var plant_file_name = plant_attribute_data.m_PlantFileName;
              var plant_file_name_found = Util.FindFile(plant_file_name);
              // The plant file is found again by name because the stored path may no longer point
              // to the file. If it cannot be found, nothing is edited and the command falls
              // through to failure.
              if (string.IsNullOrEmpty(plant_file_name_found))
              {
                MIROZO.Rhino.RhUtil.RhinoApp().Print(string.Format(Rhino.UI.Localize.MIROZOLocalizeString("Unable to find plant file \"{0}\"\n", 59), string.IsNullOrEmpty(plant_file_name) ? "":plant_file_name));
              }
              else
              {

                // create a temporary file with new precedural replacement file
                str_rep_temp_file = Path.GetTempFileName();
                bool b_created_temp_file = false;
                try
                {
                  // The temporary file already exists because GetTempFileName creates it empty, so
                  // the copy must be allowed to overwrite it.
                  System.IO.File.Copy(plant_file_name_found, str_rep_temp_file, true);
                  b_created_temp_file = true;
                }
                catch (System.Exception e)
                {
                  Util.PrintExceptionMessage(e, string.Format(Rhino.UI.Localize.MIROZOLocalizeString("Error generating temporary plant file \"{0}\"", 60), str_rep_temp_file));
                }

                // open up a procedural replacement file open dialog here
                if (b_created_temp_file)
                {
                  // The editor works on the temporary copy, so the plant file the object refers to
                  // is never changed. A negative result means an error, zero means the user
                  // cancelled, and anything from one up means continue.
                  int rc = FlamingoNXtPlants.PlantEditor(false, str_rep_temp_file);
                  if (rc < 0) // error creating plant
                    return MIROZO.Rhino.IRhinoCommand.result.failure;
                  else if (rc < 1) // cancelled
                    return MIROZO.Rhino.IRhinoCommand.result.cancel;

                  // user successfully selected a replacement file - go ahead and replace object with new procedural replacement
                  FlamingoNXtCreatePlant cp = new FlamingoNXtCreatePlant();
                  if (null != cp)
                  {
                    // Setting ReplaceObject makes CreatePlant replace the selected object instead
                    // of adding a second plant beside it.
                    cp.ReplaceObject = go_ref;
                    // The new plant reuses the stored location, x axis, normal and seed, so only
                    // the edited definition changes its shape.
                    var rhino_plant_obj = cp.CreatePlant(str_rep_temp_file, plant_attribute_data.m_Location, plant_attribute_data.m_Xaxis, plant_attribute_data.m_Normal, plant_attribute_data.m_Seed, true);
                    if (null == rhino_plant_obj)
                      MIROZO.Rhino.RhUtil.RhinoApp().Print(string.Format(Rhino.UI.Localize.MIROZOLocalizeString("Error generating plant from file \"{0}\"\n", 61), plant_file_name_found));
                    else
                    {
                      // retain original attribute data on this replacement object
                      var new_rhino_obj = context.m_doc.LookupObject(cp.RhinoMeshObject);
                      if (null != new_rhino_obj)
                      {
                        var new_plant_attribute_data = FlamingoNXtOnUserData<CFlamingoNXtPlantOnUserData>.GetAttributeUserData(new_rhino_obj);
                        if (null != new_plant_attribute_data)
                        {
                          // The replacement's user data is copied into a new instance and attached
                          // again. This keeps what CreatePlant stored while recording that the
                          // definition was modified.
                          var plant_data = new CFlamingoNXtPlantOnUserData();
                          plant_data.CopyFrom(new_plant_attribute_data);

                          plant_data.m_bModifiedPlantDefinition = true;
                          // The stored file name is set back to the original plant file rather
                          // than the temporary copy. This way the object still names the file it
                          // came from, and the temporary file can be deleted.
                          plant_data.m_PlantFileName = plant_file_name;
                          FlamingoNXtOnUserData<CFlamingoNXtPlantOnUserData>.AttachAttributeUserData(new_rhino_obj, plant_data);
                        }
                      }
                      // This is the only successful exit; the cleanup below still deletes the
                      // temporary copy once the plant has been regenerated from it.
                      return MIROZO.Rhino.IRhinoCommand.result.success; // only place we end up on successful completion
                    }
                  }



                }
              }
            }
          }
        }
      }
      catch (System.Exception e)
      {
        Util.PrintExceptionMessage(e, Rhino.UI.Localize.MIROZOLocalizeString("FlamingoNXtEditPlant general exception", 62));
      }
      finally
      {
        // cleanup temporary file, on every return above too
        try
        {
          if (!string.IsNullOrEmpty(str_rep_temp_file) && System.IO.File.Exists(str_rep_temp_file))
            System.IO.File.Delete(str_rep_temp_file);
        }
        catch { }
      }

      return MIROZO.Rhino.IRhinoCommand.result.failure;
    }
    #endregion
  }


  #region レンダリングテスト
  /// <summary>
  /// Reloads every image held inside the toolkit.
  /// </summary>
  public class CCommandFlamingoNXtClearBitmapCache : MIROZO.Rhino.MRhinoTestCommand
  {
    // my_command constructor
    public CCommandFlamingoNXtClearBitmapCache()
    {
    }

    // ID function allows Rhino to manage commands
    public override System.Guid CommandUUID() { return new System.Guid("{AD264D5D-EA15-4c28-80F2-9BD7859BCA67}"); }

    // English name of the command
    public override string EnglishCommandName() { return "FlamingoNXtClearBitmapCache"; }
    public override string LocalCommandName() { return Rhino.UI.Localize.RMACOMMANDNAME("FlamingoNXtClearBitmapCache"); }

    // my_command member functions  actually runs the command when called
    public override MIROZO.Rhino.IRhinoCommand.result RunCommand(MIROZO.Rhino.IRhinoCommandContext context)
    {   
      // With no toolkit loaded, the command does nothing and still reports success.
      if (null != Util.Toolkit())
        Util.Toolkit().ReloadAllInternalImages();

      return MIROZO.Rhino.IRhinoCommand.result.success;
    }
  }


  // debug model writing
  public class CCommandFlamingoNXtWriteDebugModel : MIROZO.Rhino.MRhinoTestCommand
  {
    // my_command constructor
    public CCommandFlamingoNXtWriteDebugModel()
    {
    }

    // ID function allows Rhino to manage commands
    public override System.Guid CommandUUID() { return new System.Guid("{977C01F6-A8A5-42a9-9D33-93106C324DB6}"); }

    // English name of the command
    public override string EnglishCommandName() { return "FlamingoNXtWriteDebugModel"; }
    public override string LocalCommandName() { return Rhino.UI.Localize.RMACOMMANDNAME("FlamingoNXtWriteDebugModel"); }

    // my_command member functions  actually runs the command when called
    public override MIROZO.Rhino.IRhinoCommand.result RunCommand(MIROZO.Rhino.IRhinoCommandContext context)
    {
      bool rc = false;
      var farm = new FlamingoRenderFarm();
      if (null != farm)
        rc = farm.WriteDebugFileToDesktop(context.m_doc);

      // Failure is reported only when the debug file could not be written.
      return (rc ? MIROZO.Rhino.IRhinoCommand.result.success : MIROZO.Rhino.IRhinoCommand.result.failure);
    }
  }


  // find zero face mesh objects command
  public class CCommandFlamingoNXtFindZeroFaceMeshes : MIROZO.Rhino.MRhinoCommand
  {
    // my_command constructor
    public CCommandFlamingoNXtFindZeroFaceMeshes()
    {
    }

    // ID function allows Rhino to manage commands
    public override System.Guid CommandUUID() { return new System.Guid("{AFC98F10-4CE2-4489-901F-5547232331B8}"); }

    // English name of the command
    public override string EnglishCommandName() { return "FlamingoNXtFindZeroFaceMeshes"; }
    public override string LocalCommandName() { return Rhino.UI.Localize.RMACOMMANDNAME("FlamingoNXtFindZeroFaceMeshes"); }

    // my_command member functions  actually runs the command when called
    public override MIROZO.Rhino.IRhinoCommand.result RunCommand(MIROZO.Rhino.IRhinoCommandContext context)
    {
      // Locked objects and reference objects are included, but hidden objects are skipped in the
      // loop below.
      var it = new MIROZO.Rhino.MRhinoObjectIterator(context.m_doc, IRhinoObjectIterator.object_state.normal_or_locked_objects, IRhinoObjectIterator.object_category.active_and_reference_objects);
      if (null == it)
        return (MIROZO.Rhino.IRhinoCommand.result.failure);

      MIROZO.Rhino.RhUtil.RhinoApp().Print(Rhino.UI.Localize.MIROZOLocalizeString("Looking for renderable objects...\n", 849));
      MIROZO.Rhino.RhUtil.RhinoApp().SetCommandPrompt(Rhino.UI.Localize.MIROZOLocalizeString("Looking for renderable objects...", 850));
      // Waiting with zero lets Rhino process pending messages so the prompt is redrawn before the
      // long loop starts.
      MIROZO.Rhino.RhUtil.RhinoApp().Wait(0);

      var render_objs = new List<MIROZO.Rhino.MRhinoObject>(100); // objects to render
      foreach (MIROZO.Rhino.MRhinoObject rhino_obj in it)
      {
        if (!rhino_obj.IsVisible())
          continue;
        if( rhino_obj.IsMeshable(IOn.mesh_type.render_mesh))
          render_objs.Add(rhino_obj);
      }

      // deselect any objects
      context.m_doc.UnselectAll();
      context.m_doc.Redraw();

      // generate render meshes
      MIROZO.Rhino.RhUtil.RhinoApp().Print(Rhino.UI.Localize.MIROZOLocalizeString("Generating Rhino render meshes...\n", 851));
      int num_zero_face_objects = 0;
      var rhino_mesh_parameters = context.m_doc.Properties().RenderMeshSettings();

      #region zero face mesh check
      {
        for (int render_obj_index = 0; render_obj_index < render_objs.Count; render_obj_index++)
        {
          
          // The index shown here starts at zero, so the last object is shown as one less than the
          // total.
          MIROZO.Rhino.RhUtil.RhinoApp().SetCommandPrompt(string.Format(Rhino.UI.Localize.MIROZOLocalizeString("Meshing object {0} of {1}...", 852), render_obj_index, render_objs.Count));
          MIROZO.Rhino.RhUtil.RhinoApp().Wait(0);

          var RhinoObj = render_objs[render_obj_index];
          // Instance references are skipped, so blocks are never reported as zero-face objects
          // even when their render meshes are empty.
          if (RhinoObj.IsMeshable(IOn.mesh_type.render_mesh) && IOn.object_type.instance_reference != RhinoObj.ObjectType()) // don't count instance objects here
          {
            var mesh_count = RhinoObj.MeshCount(IOn.mesh_type.render_mesh, rhino_mesh_parameters);
            // Objects without cached render meshes are meshed here using the document's render
            // mesh settings, so objects that were never shaded can still be checked.
            if (mesh_count < 1)
              mesh_count = RhinoObj.CreateMeshes(IOn.mesh_type.render_mesh, rhino_mesh_parameters);
            IOnMesh[] meshes = null;
            RhinoObj.GetMeshes(IOn.mesh_type.render_mesh, out meshes);
            if (null != meshes)
            {
              int total_vertices = 0;
              int total_faces = 0;
              for (int i = 0; i < meshes.Length; ++i)
              {
                var m = meshes[i];
                total_vertices += m.m_V.Count();
                total_faces += m.m_F.Count();
              }

              // An object counts as zero-face when all of its meshes together have no vertices or
              // no faces. An object with no mesh array at all is not counted.
              if (0 == total_vertices || 0 == total_faces)
              {
                // Matching objects are left selected so that the user can find them after the
                // command ends. The selection is cleared beforehand so that only matches stay
                // selected.
                RhinoObj.Select(true, true, true, true, true, true);
                num_zero_face_objects++;
              }
            }
          }
        }

      
      
      
      }
      #endregion

      if (num_zero_face_objects > 0)
      {
        MIROZO.Rhino.RhUtil.RhinoApp().Print(string.Format(Rhino.UI.Localize.MIROZOLocalizeString("{0} objects found with zero faces\n", 853), num_zero_face_objects));
        context.m_doc.Redraw();
      }
      else
        MIROZO.Rhino.RhUtil.RhinoApp().Print(Rhino.UI.Localize.MIROZOLocalizeString("No objects found with zero faces\n", 854));

      return MIROZO.Rhino.IRhinoCommand.result.success;
    }
  }


  /// <summary>
  /// This test command does nothing and always succeeds.
  /// </summary>
  public class CCommandFlamingoNXtCauseObjectPropertiesToUpdate : MIROZO.Rhino.MRhinoTestCommand
  {
    // my_command constructor
    public CCommandFlamingoNXtCauseObjectPropertiesToUpdate()
      : base(true, true)
    {
    }

    // ID function allows Rhino to manage commands
    public override System.Guid CommandUUID() { return new System.Guid("{B2644ED8-EBE2-47b7-AFE1-8C2202A7C827}"); }

    // English name of the command
    public override string EnglishCommandName() { return "FlamingoNXtCauseObjectPropertiesToUpdate"; }
    /// <summary>
    /// This name is not localized, so the local and English names are the same.
    /// </summary>
    public override string LocalCommandName() { return "FlamingoNXtCauseObjectPropertiesToUpdate"; }

    // my_command member functions  actually runs the command when called
    public override MIROZO.Rhino.IRhinoCommand.result RunCommand(MIROZO.Rhino.IRhinoCommandContext context)
    {
      return MIROZO.Rhino.IRhinoCommand.result.success;
    }
  }

  #endregion




  #region HELP,WEBサイトのアイテム
  // help
  public class CCommandFlamingoNXtHelp : MIROZO.Rhino.MRhinoCommand
  {
    #region IRhinoCommand overrides
    /// <summary>
    /// Every plug-in command must override IRhinoCommand::CommandUUID()
    /// and return a unique id.
    /// </summary>
    public override System.Guid CommandUUID()
    {
        return new Guid("{845EEC92-E7C9-44e0-807A-8FC99CA92F4C}");
    }

    /// <summary>
    /// Every plug-in command must override IRhinoCommand::EnglishCommandName()
    /// and return a unique name.
    /// </summary>
    public override string EnglishCommandName()
    {
      return "FlamingoNXtHelp";
    }
    public override string LocalCommandName()
    {
      return Rhino.UI.Localize.RMACOMMANDNAME("FlamingoNXtHelp");
    }

    /// <summary>
    /// <para>Every RhinoCommand must provide a RunCommand() override.  
    /// IRhinoCommand::RunCommand() is the point where the command is actually run.</para>
    /// <para>When commands are run from a script, scripting code expects command failures
    /// to be reported as exceptions - so if you have commands that are used from scripts
    /// involving failures or error conditions, throw an exception rather than just
    /// returning IRhinoCommand::failure.</para>
    /// </summary>
    public override MIROZO.Rhino.IRhinoCommand.result RunCommand(MIROZO.Rhino.IRhinoCommandContext context)
    {
      Util.DisplayHelp(null, 0);
      return MIROZO.Rhino.IRhinoCommand.result.success;
    }
    #endregion
  }
  // NXt web pages
  public class CCommandFlamingoNXtWebPage : MIROZO.Rhino.MRhinoCommand
  {
    #region IRhinoCommand overrides
    /// <summary>
    /// Every plug-in command must override IRhinoCommand::CommandUUID()
    /// and return a unique id.
    /// </summary>
    public override System.Guid CommandUUID()
    {
        return new Guid("{88179520-BB11-48bd-9DB5-8A5586369A57}");
    }

    /// <summary>
    /// Every plug-in command must override IRhinoCommand::EnglishCommandName()
    /// and return a unique name.
    /// </summary>
    public override string EnglishCommandName()
    {
      return "FlamingoNXtWebPage";
    }
    public override string LocalCommandName()
    {
      return Rhino.UI.Localize.RMACOMMANDNAME("FlamingoNXtWebPage");
    }

    /// <summary>
    /// <para>Every RhinoCommand must provide a RunCommand() override.  
    /// IRhinoCommand::RunCommand() is the point where the command is actually run.</para>
    /// <para>When commands are run from a script, scripting code expects command failures
    /// to be reported as exceptions - so if you have commands that are used from scripts
    /// involving failures or error conditions, throw an exception rather than just
    /// returning IRhinoCommand::failure.</para>
    /// </summary>
    public override MIROZO.Rhino.IRhinoCommand.result RunCommand(MIROZO.Rhino.IRhinoCommandContext context)
    {
      string str_url = @"http://nxt.product.example/"; // not guaranteed to be there on all builds but cool end result when the server is live...
      MIROZO.Rhino.RhUtil.RhinoApp().Print(string.Format(Rhino.UI.Localize.MIROZOLocalizeString("Loading URL {0}\n", 614), str_url));
      // Opens the address in the default browser. A failed page load is not detected, so the
      // command always reports success.
      System.Diagnostics.Process.Start(str_url);
      return MIROZO.Rhino.IRhinoCommand.result.success;
    }
    #endregion
  }

  // NXt update website
  public class CCommandFlamingoNXtCheckForUpdates : MIROZO.Rhino.MRhinoCommand
  {
    #region IRhinoCommand overrides
    /// <summary>
    /// Every plug-in command must override IRhinoCommand::CommandUUID()
    /// and return a unique id.
    /// </summary>
    public override System.Guid CommandUUID()
    {
        return new Guid("{46A029BC-5A3E-4b2b-BC8A-EA1205748D57}");
    }

    /// <summary>
    /// Every plug-in command must override IRhinoCommand::EnglishCommandName()
    /// and return a unique name.
    /// </summary>
    public override string EnglishCommandName()
    {
      return "FlamingoNXtCheckForUpdates";
    }
    public override string LocalCommandName()
    {
      return Rhino.UI.Localize.RMACOMMANDNAME("FlamingoNXtCheckForUpdates");
    }

    /// <summary>
    /// <para>Every RhinoCommand must provide a RunCommand() override.  
    /// IRhinoCommand::RunCommand() is the point where the command is actually run.</para>
    /// <para>When commands are run from a script, scripting code expects command failures
    /// to be reported as exceptions - so if you have commands that are used from scripts
    /// involving failures or error conditions, throw an exception rather than just
    /// returning IRhinoCommand::failure.</para>
    /// </summary>
    public override MIROZO.Rhino.IRhinoCommand.result RunCommand(MIROZO.Rhino.IRhinoCommandContext context)
    {
      FlamingoNXtNet.FlamingoNXtUpdates.UpdateFlamingoVersion();
      return MIROZO.Rhino.IRhinoCommand.result.success;
    }
    #endregion
  }
  #endregion


  #region その他の試験項目
  public class FlamingoNXtNetTestCommand : MIROZO.Rhino.MRhinoTestCommand
  {
    #region IRhinoCommand overrides
    /// <summary>
    /// Every plug-in command must override IRhinoCommand::CommandUUID()
    /// and return a unique id.
    /// </summary>
    public override System.Guid CommandUUID()
    {
      return new Guid("{663C49CB-4381-43cc-B4C2-886C32E22CA8}");
    }

    /// <summary>
    /// Every plug-in command must override IRhinoCommand::EnglishCommandName()
    /// and return a unique name.
    /// </summary>
    public override string EnglishCommandName()
    {
      return "FlamingoNXtTest";
    }
    public override string LocalCommandName()
    {
      return Rhino.UI.Localize.RMACOMMANDNAME("FlamingoNXtTest");
    }


    /// <summary>
    /// Writes an image file into an XML element as Base64 text, then reads it back into a second
    /// image file.
    /// </summary>
    public void WriteBitmapToXMLFile()
    {
      XmlWriter w = null;
      BinaryReader b = null;
      bool bWritten = false;

      String strFilename = "C:\\Users\\testuser\\Desktop\\test.xml";
      String strRenderFilename = "C:\\Users\\testuser\\Desktop\\2001-07-02 022.jpg";

      String strDecodedBitmapFilename = "C:\\Users\\testuser\\Desktop\\BitmapFromXML.jpg";

      if (System.IO.File.Exists(strDecodedBitmapFilename))
        System.IO.File.Delete(strDecodedBitmapFilename);

      try
      {
        // create the binary image file first
        var buffer = new byte[100]; // test with small buffers
        int read = 0;

        // write binary data to XML file
        XmlWriterSettings ws = new XmlWriterSettings();
        ws.Encoding = System.Text.Encoding.UTF8;
        ws.Indent = true;
        ws.OmitXmlDeclaration = false;
        ws.NewLineOnAttributes = true;
        ws.CloseOutput = false;

        if (System.IO.File.Exists(strFilename))
          System.IO.File.Delete(strFilename);
        w = XmlWriter.Create(strFilename, ws);
        w.WriteStartDocument();

        char[] endline = new char[] { '\r', '\n', '\t' }; // line end for Base64

        System.IO.FileStream fsSrc = new System.IO.FileStream(strRenderFilename, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Read, System.IO.FileShare.Read);

        // write element and attributes
        w.WriteStartElement("images");
        w.WriteStartElement("image");
        b = new System.IO.BinaryReader(fsSrc);
        // The size attribute holds the source file length in bytes, and reading it back depends on
        // this value being greater than zero.
        w.WriteAttributeString("size", b.BaseStream.Length.ToString());
        do
        {
          read = b.Read(buffer, 0, 100);
          w.WriteBase64(buffer, 0, read);
          w.WriteChars(endline, 0, endline.Length - 1); // debug

        } while (read >= 100);

        w.WriteChars(endline, 0, endline.Length);

        b.Close();

        // end the element
        w.WriteEndElement();

        w.WriteEndElement();
        bWritten = true;
      }
      catch (System.Exception e)
      {
        Util.PrintExceptionMessage(e);
      }

      if (null != b)
        b.Close();

      if (null != w)
      {
        w.WriteEndDocument();
        w.Flush();
        w.Close();
      }

      // see what happened - test reading back...
      XmlReader r = null;
      if (bWritten && System.IO.File.Exists(strFilename))
      {
        try
        {
          // read it back again
          r = XmlReader.Create(strFilename);
          if (null != r)
          {
            bool isImageTag = false;
            r.MoveToContent();
            while (r.Read())
            {
              var node_type = r.NodeType;
              switch (node_type)
              {
                case XmlNodeType.Element:
                  isImageTag = (0 == System.String.Compare(r.Name, "image", true));
                  if (isImageTag)
                  {
                    if (r.AttributeCount > 0)
                    {
                      var chars_string = r["size"];
                      int num_bytes = 0;
                      if (Int32.TryParse(chars_string, out num_bytes))
                      {
                        if (num_bytes > 0)
                        {
                          // create the decoded bitmap file for writing
                          System.IO.FileStream fs = new System.IO.FileStream(strDecodedBitmapFilename, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write, System.IO.FileShare.Write);
                          var bw = new System.IO.BinaryWriter(fs);
                          var read_buffer = new byte[100]; // test with small buffers
                          int read_count = 0;
                          // The Base64 content is decoded in blocks of up to 100 bytes until
                          // ReadElementContentAsBase64 returns zero.
                          while ((read_count = r.ReadElementContentAsBase64(read_buffer, 0, 100)) > 0)
                          {
                            bw.Write(read_buffer, 0, read_count);
                          }
                          fs.Close();
                        }
                      }
                    }
                  }
                  break;

                case XmlNodeType.EndElement:
                  isImageTag = false;
                  break;

                case XmlNodeType.Attribute:
                  break;

                case XmlNodeType.Text:
                  break;
              }
            }

            r.Close();
          }
        }
        catch { }
      }

      return;
    }


    /// <summary>
    /// <para>Every RhinoCommand must provide a RunCommand() override.  
    /// IRhinoCommand::RunCommand() is the point where the command is actually run.</para>
    /// <para>When commands are run from a script, scripting code expects command failures
    /// to be reported as exceptions - so if you have commands that are used from scripts
    /// involving failures or error conditions, throw an exception rather than just
    /// returning IRhinoCommand::failure.</para>
    /// </summary>
    public override MIROZO.Rhino.IRhinoCommand.result RunCommand(MIROZO.Rhino.IRhinoCommandContext context)
    {
      // The test form is modal and owned by the Rhino main window.
      var frm = new TestNewTabForm();
      frm.ShowDialog(MIROZO.Rhino.RhUtil.RhinoApp().MainWnd());
      return MIROZO.Rhino.IRhinoCommand.result.success;
    }



    #endregion
  }
  #endregion


  #region AboutとCrashの試験項目
  public class FlamingoNXtAboutCommand : MIROZO.Rhino.MRhinoCommand
  {
    #region IRhinoCommand overrides
    /// <summary>
    /// Every plug-in command must override IRhinoCommand::CommandUUID()
    /// and return a unique id.
    /// </summary>
    public override System.Guid CommandUUID()
    {
      return new Guid("{9D5C2907-D9A9-465d-93F6-46F3CEE59A67}");
    }

    /// <summary>
    /// Every plug-in command must override IRhinoCommand::EnglishCommandName()
    /// and return a unique name.
    /// </summary>
    public override string EnglishCommandName()
    {
      return "FlamingoNXtAbout";
    }
    public override string LocalCommandName()
    {
      return Rhino.UI.Localize.RMACOMMANDNAME("FlamingoNXtAbout");
    }

    /// <summary>
    /// <para>Every RhinoCommand must provide a RunCommand() override.  
    /// IRhinoCommand::RunCommand() is the point where the command is actually run.</para>
    /// <para>When commands are run from a script, scripting code expects command failures
    /// to be reported as exceptions - so if you have commands that are used from scripts
    /// involving failures or error conditions, throw an exception rather than just
    /// returning IRhinoCommand::failure.</para>
    /// </summary>
    public override MIROZO.Rhino.IRhinoCommand.result RunCommand(MIROZO.Rhino.IRhinoCommandContext context)
    {
      Util.FlamingoNXt().About();

      return MIROZO.Rhino.IRhinoCommand.result.success;
    }
    #endregion
  }



  /// <summary>
  /// This test command deliberately triggers a crash in the toolkit.
  /// </summary>
  public class FlamingoNXtNetTestCrashCommand : MIROZO.Rhino.MRhinoTestCommand
  {
    public FlamingoNXtNetTestCrashCommand()
    {
      // Exception handling is turned off so that the crash triggered below reaches the native
      // crash handling instead of being caught as a command failure.
      UseExceptionHandling = false;
    }

    #region IRhinoCommand overrides
    /// <summary>
    /// Every plug-in command must override IRhinoCommand::CommandUUID()
    /// and return a unique id.
    /// </summary>
    public override System.Guid CommandUUID()
    {
      return new Guid("{4EE250E1-D9A4-47cf-95C3-BFE82B1F03D0}");
    }

    /// <summary>
    /// Every plug-in command must override IRhinoCommand::EnglishCommandName()
    /// and return a unique name.
    /// </summary>
    public override string EnglishCommandName()
    {
      return "FlamingoNXtNetTestCrash";
    }

    /// <summary>
    /// <para>Every RhinoCommand must provide a RunCommand() override.  
    /// IRhinoCommand::RunCommand() is the point where the command is actually run.</para>
    /// <para>When commands are run from a script, scripting code expects command failures
    /// to be reported as exceptions - so if you have commands that are used from scripts
    /// involving failures or error conditions, throw an exception rather than just
    /// returning IRhinoCommand::failure.</para>
    /// </summary>
    public override MIROZO.Rhino.IRhinoCommand.result RunCommand(MIROZO.Rhino.IRhinoCommandContext context)
    {
      ArNxtUtil.TEST_CRASH_AR_TOOLKIT();
      return MIROZO.Rhino.IRhinoCommand.result.success;
    }
    #endregion
  }

  #endregion

  #region デバッグのオプション

  // FlamingoNXt debug options dialog
  public class CCommandFlamingoNXtDebugOptions : MIROZO.Rhino.MRhinoCommand
  {
    #region IRhinoCommand overrides
    /// <summary>
    /// Every plug-in command must override IRhinoCommand::CommandUUID()
    /// and return a unique id.
    /// </summary>
    public override System.Guid CommandUUID()
    {
        return new Guid("{4EA1C1BA-73CA-459a-A046-5073519CAD12}");
    }

    /// <summary>
    /// Every plug-in command must override IRhinoCommand::EnglishCommandName()
    /// and return a unique name.
    /// </summary>
    public override string EnglishCommandName()
    {
      return "FlamingoNXtDebugOptions";
    }
    public override string LocalCommandName()
    {
      return Rhino.UI.Localize.RMACOMMANDNAME("FlamingoNXtDebugOptions");
    }

    /// <summary>
    /// <para>Every RhinoCommand must provide a RunCommand() override.  
    /// IRhinoCommand::RunCommand() is the point where the command is actually run.</para>
    /// <para>When commands are run from a script, scripting code expects command failures
    /// to be reported as exceptions - so if you have commands that are used from scripts
    /// involving failures or error conditions, throw an exception rather than just
    /// returning IRhinoCommand::failure.</para>
    /// </summary>
    public override MIROZO.Rhino.IRhinoCommand.result RunCommand(MIROZO.Rhino.IRhinoCommandContext context)
    {
      FlamingoNXtDebugOptionsForm form = new FlamingoNXtDebugOptionsForm();
      // The command reports success only when the dialog is closed with OK, and anything else
      // counts as a cancel.
      if (DialogResult.OK == form.ShowDialog(MIROZO.Rhino.RhUtil.RhinoApp().MainWnd()))
        return MIROZO.Rhino.IRhinoCommand.result.success;
      return MIROZO.Rhino.IRhinoCommand.result.cancel;
    }
    #endregion
  }
  #endregion

  #region save render window include alpha

  /// <summary>
  /// Sets whether saved render images include the alpha channel.
  /// </summary>
  public class CCommandFlamingoNXtSaveRenderWindowAsIncludeAlpha : MIROZO.Rhino.MRhinoCommand
  {
    #region IRhinoCommand overrides
    /// <summary>
    /// Every plug-in command must override IRhinoCommand::CommandUUID()
    /// and return a unique id.
    /// </summary>
    public override System.Guid CommandUUID()
    {
        return new Guid("{8C72AE64-FE22-44d3-AF04-A0C89FAA80C5}");
    }

    /// <summary>
    /// Every plug-in command must override IRhinoCommand::EnglishCommandName()
    /// and return a unique name.
    /// </summary>
    public override string EnglishCommandName()
    {
      return "FlamingoNXtSaveRenderWindowAsIncludeAlpha";
    }
    public override string LocalCommandName()
    {
      return Rhino.UI.Localize.RMACOMMANDNAME("FlamingoNXtSaveRenderWindowAsIncludeAlpha");
    }

    /// <summary>
    /// <para>Every RhinoCommand must provide a RunCommand() override.  
    /// IRhinoCommand::RunCommand() is the point where the command is actually run.</para>
    /// <para>When commands are run from a script, scripting code expects command failures
    /// to be reported as exceptions - so if you have commands that are used from scripts
    /// involving failures or error conditions, throw an exception rather than just
    /// returning IRhinoCommand::failure.</para>
    /// </summary>
    public override MIROZO.Rhino.IRhinoCommand.result RunCommand(MIROZO.Rhino.IRhinoCommandContext context)
    {
      var go = new MIROZO.Rhino.MRhinoGetOption();
      if (null == go)
        return MIROZO.Rhino.IRhinoCommand.result.failure;

      go.SetCommandPrompt(Rhino.UI.Localize.MIROZOLocalizeString("Include alpha channel when saving render bitmap", 1268));
      // The default shown in the prompt reflects the current static setting, which is kept for the
      // whole session and is not saved with the document.
      if (CFlamingoNXtRenderFrame.m_bSaveRenderImageAsIncludeAlpha)
        go.SetDefaultString(Rhino.UI.Localize.MIROZOLocalizeString("Yes", 1269));
      else
        go.SetDefaultString(Rhino.UI.Localize.MIROZOLocalizeString("No", 1270));

      int option_index_on = go.AddCommandOption(Rhino.UI.Localize.MIROZOLocalizeCON("Yes", 1271));
      int option_index_off = go.AddCommandOption(Rhino.UI.Localize.MIROZOLocalizeCON("No", 1272));

      go.GetOption();

      MIROZO.Rhino.IRhinoCommand.result rc = go.CommandResult();
      if (MIROZO.Rhino.IRhinoCommand.result.success == rc)
      {
        // if they returned with anything but the default and 'accept' (single enter key press), set the value
        if ((MIROZO.Rhino.IRhinoGet.result.option == go.GetResult()) && (null != go.Option()))
        {
          if (go.Option().m_option_index == option_index_on)
            CFlamingoNXtRenderFrame.m_bSaveRenderImageAsIncludeAlpha = true;
          else if (go.Option().m_option_index == option_index_off)
            CFlamingoNXtRenderFrame.m_bSaveRenderImageAsIncludeAlpha = false;
        }
      }
      go.Dispose();
      go = null;

      return rc;
    }
    #endregion
  }
  #endregion

  #region ファイルにレンダリングCreateRenderのデスクトップ上を切り替えます

  /// <summary>
  /// Toggles whether starting a render also writes a render document to the desktop.
  /// </summary>
  public class CCommandFlamingoNxtCreateRenderFileOnDesktop : MIROZO.Rhino.MRhinoTestCommand
  {
    /// <summary>
    /// This static flag lasts for the session and is changed only by this command.
    /// </summary>
    public static bool m_bCreateFileOnDesktop = false;
    public CCommandFlamingoNxtCreateRenderFileOnDesktop()
      : base(true, true)
    {

    }

    #region IRhinoCommand overrides
    /// <summary>
    /// Every plug-in command must override IRhinoCommand::CommandUUID()
    /// and return a unique id.
    /// </summary>
    public override System.Guid CommandUUID()
    {
        return new Guid("{8AD5308F-D5AB-4e1f-A6F5-C09C6E5700E8}");
    }

    /// <summary>
    /// Every plug-in command must override IRhinoCommand::EnglishCommandName()
    /// and return a unique name.
    /// </summary>
    public override string EnglishCommandName()
    {
      return "FlamingoNxtCreateRenderFileOnDesktop";
    }
    public override string LocalCommandName()
    {
      return "FlamingoNxtCreateRenderFileOnDesktop";
    }

    /// <summary>
    /// <para>Every RhinoCommand must provide a RunCommand() override.  
    /// IRhinoCommand::RunCommand() is the point where the command is actually run.</para>
    /// <para>When commands are run from a script, scripting code expects command failures
    /// to be reported as exceptions - so if you have commands that are used from scripts
    /// involving failures or error conditions, throw an exception rather than just
    /// returning IRhinoCommand::failure.</para>
    /// </summary>
    public override MIROZO.Rhino.IRhinoCommand.result RunCommand(MIROZO.Rhino.IRhinoCommandContext context)
    {
      var go = new MIROZO.Rhino.MRhinoGetOption();
      if (null == go)
        return MIROZO.Rhino.IRhinoCommand.result.failure;

      go.AcceptNothing(true);

      go.SetCommandPrompt("Create render document on desktop when starting to render?");
      if (m_bCreateFileOnDesktop)
        go.SetDefaultString("Yes");
      else
        go.SetDefaultString("No");

      int option_index_on = go.AddCommandOption("Yes");
      int option_index_off = go.AddCommandOption("No");

      go.GetOption();

      MIROZO.Rhino.IRhinoCommand.result rc = go.CommandResult();
      if (MIROZO.Rhino.IRhinoCommand.result.success == rc)
      {
        // if they returned with anything but the default and 'accept' (single enter key press), set the value
        if (MIROZO.Rhino.IRhinoGet.result.option == go.GetResult())
        {
          var option = go.Option();
          if (null != option && option.m_option_index == option_index_on)
            m_bCreateFileOnDesktop = true;
          else if (null != option && option.m_option_index == option_index_off)
            m_bCreateFileOnDesktop = false;
        }
      }
      return rc;
    }
    #endregion
  }
  #endregion
}
