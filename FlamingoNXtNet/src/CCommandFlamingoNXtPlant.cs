/*
 * Places a plant at a picked point, or tags an object as ground cover, from a plant file chosen in
 * a dialog or handed over by drag and drop. RunCommand reads and clears the two static hand-off
 * fields, settles on a file name, stores it in m_sDefaultPlantFile and dispatches by extension.
 * Neither insert method takes the file name as a parameter; both read m_sDefaultPlantFile, so
 * RunCommand must set it before calling them. InsertStandardPlant builds the plant and asks for a
 * placement point. InsertGroundCover picks or looks up a meshable object, asks for a topiary
 * choice and attaches plant user data to the object.
 */
using System;
using System.IO;
using System.Runtime;
using System.Windows.Forms;
using MIROZO.OpenNURBS;
using MIROZO.Rhino;
using L = Rhino.UI.Localize;

namespace FlamingoNXtNet
{

  public class CCommandFlamingoNXtPlant : MIROZO.Rhino.MRhinoCommand
  {
    /// <summary>
    /// Last plant file used in this session. RunCommand passes it to the open dialog as the
    /// starting file, and both insert methods read the file to use from here.
    /// </summary>
    static protected string m_sDefaultPlantFile = null;
    //
    internal static string m_sDragDropFileName = null;
    /// <summary>
    /// Together with m_sDragDropFileName, this is a one-shot hand-off that is set before the
    /// command runs. RunCommand copies both values and resets them to null and Empty, so a later
    /// run from the menu does not reuse a stale drop.
    /// </summary>
    internal static System.Guid m_guidGroundCover = System.Guid.Empty;

    public override System.Guid CommandUUID()
    {
       return new System.Guid("{4F6BDF02-3441-4ed3-BB5C-C82D98C4BBBF}");
    }

    public override string EnglishCommandName()
    {
      return "FlamingoNXtPlant";
    }

    public override string LocalCommandName()
    {
      return L.RMACOMMANDNAME("FlamingoNXtPlant");
    }

    public override IRhinoCommand.result RunCommand(IRhinoCommandContext context)
    {
      string PlantFile = m_sDragDropFileName;
      m_sDragDropFileName = null;

      // The ground cover id is copied before it is cleared. It only matters on the drag-and-drop
      // path, because the dialog path sets it back to Empty below.
      System.Guid guidGroundCover = m_guidGroundCover;
      m_guidGroundCover = System.Guid.Empty;

      string fn_plant = null;
      if(string.IsNullOrEmpty(PlantFile))
      {
          // most most common case here, called from menu or tool bar by user and not drag and drop
          guidGroundCover = System.Guid.Empty;
          // The dialog opens on the previously used file. A null or empty return is treated as a
          // cancel by the check below.
          fn_plant = FlamingoNXtPlants.OpenFileDialog(null, m_sDefaultPlantFile);
      }
      else
      {// dragged and dropped from the plant editor
          // A dropped path that no longer exists prints a message and fails before the stored
          // default is changed.
          if(!File.Exists(PlantFile))
          {
              RhUtil.RhinoApp().Print(string.Format(L.MIROZOLocalizeString("Plant file \"{0}\" not found\n", 76), PlantFile));
              return IRhinoCommand.result.failure;
          }
          fn_plant = PlantFile;
      }

      // user hit cancel from the open dialog
      if (string.IsNullOrEmpty(fn_plant))
      {
        return IRhinoCommand.result.cancel;
      }

      // we have a file name, so whether we get info from the dialog, micro-macro or Rhino, we
      // still want to save it as our default.
      m_sDefaultPlantFile = fn_plant;

      // The match is case-insensitive on the end of the name. For example, "Oak.arplant" has its
      // last 8 characters compared with ".ArPlant" and takes the plant branch. A name ending in
      // ".ArGroundCover" (14 characters) takes the ground cover branch, and any other ending
      // returns failure.
      string sPlantExtension = ".ArPlant";
      string sGroundCoverExtension = ".ArGroundCover";

      if (string.Compare(sPlantExtension, fn_plant.Substring(fn_plant.Length - sPlantExtension.Length), true) == 0)
      {
          return InsertStandardPlant(context);
      }
      else if (string.Compare(sGroundCoverExtension, fn_plant.Substring(fn_plant.Length - sGroundCoverExtension.Length), true) == 0)
      {
          // On the dialog path this id is Empty, which makes InsertGroundCover prompt for an
          // object instead of looking one up.
          return InsertGroundCover(context, guidGroundCover);
      }
      return IRhinoCommand.result.failure;
    }
    /// <summary>
    /// Builds the plant from m_sDefaultPlantFile, runs an interactive point pick starting at the
    /// origin, and creates the document object at the picked point. rc starts as cancel, so a
    /// generation error or a caught exception returns cancel rather than failure.
    /// </summary>
    IRhinoCommand.result InsertStandardPlant(IRhinoCommandContext context)
    {
       IRhinoCommand.result rc = IRhinoCommand.result.cancel;

      try
      {
          FlamingoNXtCreatePlant kFlamingoPlant = new FlamingoNXtCreatePlant();
          if (null != kFlamingoPlant)
          {
              if (null == kFlamingoPlant.CreatePlant(m_sDefaultPlantFile, false))
              {
                  RhUtil.RhinoApp().Print(L.MIROZOLocalizeString("Error generating plant\n", 77));
              }
              else
              {
                  CFlamingoNXtGetPlantPoint gp = new CFlamingoNXtGetPlantPoint();
                  if (null != gp)
                  {
                      gp.GetPlantPoint(kFlamingoPlant, OnUtil.On_origin);
                      // A non-success result from the pick, such as cancel, is returned as it is
                      // and no object is created.
                      rc = gp.CommandResult();
                      if (rc == IRhinoCommand.result.success)
                      {
                          if (null == kFlamingoPlant.CreateRhinoPlantObject(gp.Point()))
                              rc = IRhinoCommand.result.failure;
                          else
                              rc = IRhinoCommand.result.success;
                      }
                  }
              }
          }
      }
      catch (Exception ex)
      {
          Util.PrintExceptionMessage(ex, L.MIROZOLocalizeString("Insert standard plant general exception", 78));
      }
      return rc;
    }
    /// <summary>
    /// Object getter that accepts only objects that pass the base filter and can produce a render
    /// mesh. A message is printed for each object that passes the base filter but is rejected as
    /// not meshable.
    /// </summary>
    internal class GetGroundCoverObject : MIROZO.Rhino.MRhinoGetObject
    {
      public override bool CustomGeometryFilter(IRhinoObject rh_object, IOnGeometry geometry, OnCOMPONENT_INDEX component_index)
      {
          if (base.CustomGeometryFilter(rh_object, geometry, component_index))
          {
              if (rh_object.IsMeshable(IOn.mesh_type.render_mesh))
                  return true;
              RhUtil.RhinoApp().Print(L.MIROZOLocalizeString("Object is not render meshable\n", 83));

          }
          return false;
      }
    }

    /// <summary>
    /// With an Empty id, prompts for exactly one meshable object; otherwise looks the id up in the
    /// document and fails if it is not found. It then asks Topiary On or Off, where pressing Enter
    /// accepts Off. Finally it loads the plant and attaches user data carrying the file name,
    /// checksum, topiary flag, serialized definition and seed.
    /// </summary>
    IRhinoCommand.result InsertGroundCover(IRhinoCommandContext context, System.Guid guidGroundCover )
    {
      MRhinoObjRef objref = null;

      if (System.Guid.Empty == guidGroundCover)
      {
          GetGroundCoverObject go = new GetGroundCoverObject();
          go.SetCommandPrompt(L.MIROZOLocalizeString("Select meshable object to tag as ground cover", 79));
          go.GetObjects(1, 1);
          if (go.CommandResult() != IRhinoCommand.result.success)
              return go.CommandResult();

          objref = go.Object(0);
      }
      else
      {
          MRhinoObject rhino_object;
          rhino_object = context.m_doc.LookupObject(guidGroundCover);
          if (null == rhino_object)
              return IRhinoCommand.result.failure;
          objref = new MRhinoObjRef(rhino_object);
      }

      MRhinoGetOption go1 = new MRhinoGetOption();

      go1.SetCommandPrompt(L.MIROZOLocalizeString("Topiary", 80));
      go1.SetDefaultString(L.MIROZOLocalizeString("Off", 81));
      go1.AcceptNothing(true);
      int on_option;
      bool bOption = false;

      // Only the index of On is kept. Choosing Off, or accepting with nothing, leaves bOption
      // false.
      on_option = go1.AddCommandOption(L.MIROZOLocalizeCON("On", 84));
      go1.AddCommandOption(L.MIROZOLocalizeCON("Off", 85));
        go1.GetOption();
      if (go1.CommandResult() != IRhinoCommand.result.success)
          return go1.CommandResult();
      if (IRhinoGet.result.option == go1.GetResult())
      {
          IRhinoCommandOption gcOption = go1.Option();
          if (null != gcOption && gcOption.m_option_index == on_option)
          {
              bOption = true;
          }
      }
      IRhinoCommand.result rc = IRhinoCommand.result.failure;
      try
      {
          IRhinoObject rh_object = null == objref ? null : objref.Object();

          ArNxtToolkit.MArPlant plant = null;
          if (null != rh_object)
              plant = new ArNxtToolkit.MArPlant();
          // Init must return a positive value and yield a plant definition; otherwise rc stays
          // failure and nothing is attached.
          if (null != plant && plant.Init(m_sDefaultPlantFile) > 0 && null != plant.PlantDef)
          {
              CFlamingoNXtPlantOnUserData pudNew = new CFlamingoNXtPlantOnUserData();
              pudNew.m_PlantFileName = m_sDefaultPlantFile;
              pudNew.m_bTopiary = bOption;
              pudNew.m_OnCheckSum = new OnCheckSum();
              pudNew.m_OnCheckSum.SetFileCheckSum(pudNew.m_PlantFileName);

              //Set the Plant Definition Onto the UserData so that the renderer doesn't need to figure it out.

              ArNxtToolkit.MArXmlWriter xmlwrite = new ArNxtToolkit.MArXmlWriter();
              // The definition is stored on the user data as XML bytes. If writing fails, that
              // field is left unset, but the attachment still goes ahead.
              if (null != xmlwrite && xmlwrite.Init("") > 0)
              {
                  if (plant.PlantDef.Write(xmlwrite) > 0)
                  {
                      pudNew.m_PlantDefinition = xmlwrite.CloseToByteArray();
                  }
              }

              // Random.Next returns a value from 0 up to int.MaxValue - 1. The loop draws again on
              // 0, so the stored seed is always positive.
              System.Random rand = new System.Random();
              pudNew.m_Seed = rand.Next();
              while (pudNew.m_Seed == 0)
                  pudNew.m_Seed = rand.Next();

              // Success depends only on whether the user data attaches to the object.
              if (FlamingoNXtOnUserData<CFlamingoNXtPlantOnUserData>.AttachAttributeUserData(rh_object, pudNew))
              {
                  rc = IRhinoCommand.result.success;
              }
          }
      }
      catch (Exception ex)
      {
          Util.PrintExceptionMessage(ex, L.MIROZOLocalizeString("Flamingo ground cover creation general exception", 82));
          rc = IRhinoCommand.result.failure;
      }
      // set the modified flags here
      if (rc == IRhinoCommand.result.success && Util.ActiveDoc() != null)
      {
          Util.ActiveDoc().ModifiedFlags.SetRenderMeshFlags(true);
      }
      return rc;
    }
  }
}
