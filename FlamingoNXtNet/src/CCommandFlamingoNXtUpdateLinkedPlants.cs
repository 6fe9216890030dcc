/*
 * Rebuilds plant objects in the model whose source plant file has changed. It first asks whether
 * plants marked as modified should also be updated. It then groups the active objects carrying
 * plant user data by plant file name, resolving each file once. Objects whose file checksum
 * differs are recreated in place through FlamingoNXtCreatePlant, and a summary of found and
 * updated counts is printed.
 */
using System;
using System.Collections.Generic;
using MIROZO.Rhino;
using MIROZO.OpenNURBS;
using Rhino.UI;

namespace FlamingoNXtNet
{
  public class CCommandFlamingoNXtUpdateLinkedPlants : MRhinoCommand
  {
    public override Guid CommandUUID()
    {
      return new Guid("{BE9BBE44-F685-443d-B886-D70404EBEE78}");
    }
    public override string EnglishCommandName()
    {
      return "FlamingoNXtUpdateLinkedPlants";
    }
    public override string LocalCommandName()
    {
      return Rhino.UI.Localize.RMACOMMANDNAME("FlamingoNXtUpdateLinkedPlants");
    }

    /// <summary>
    /// Perform the work of executing the command
    /// </summary>
    /// <param name="context">Parameters that are passed into the command along with some useful references</param>
    /// <returns>success or failure of the command execution</returns>
    public override IRhinoCommand.result RunCommand(IRhinoCommandContext context)
    {
      int iUpdated = 0;
      int iFound = 0;

      MRhinoGetOption go = new MRhinoGetOption();
      go.SetCommandPrompt(Localize.MIROZOLocalizeString("Update plants that have been modified in this model", 120));
      int yesOption = go.AddCommandOption(Localize.MIROZOLocalizeCON("Yes", 127));
      go.AddCommandOption(Localize.MIROZOLocalizeCON("No", 128));
      go.AcceptNothing(false);
      go.GetOption();
      if (go.CommandResult() != IRhinoCommand.result.success)
        return go.CommandResult();

      // A choice other than Yes, including No, leaves plants with a modified definition untouched.
      bool bUpdateModified = go.GetResult() == IRhinoGet.result.option && null != go.Option() && go.Option().m_option_index == yesOption;

      MRhinoObjectIterator it = new MRhinoObjectIterator(context.m_doc, IRhinoObjectIterator.object_state.normal_objects, IRhinoObjectIterator.object_category.active_objects);
      if (null != it)
      {
        // Group the plant objects by plant file
        List<FindPlantHelper> plants = new List<FindPlantHelper>();
        // iFound counts plant objects, not distinct plant files; objects without user data or a
        // file name are ignored.
        foreach (MRhinoObject obj in it)
        {
          CFlamingoNXtPlantOnUserData data = FlamingoNXtOnUserData<CFlamingoNXtPlantOnUserData>.GetAttributeUserData(obj);
          if (null == data || String.IsNullOrEmpty(data.m_PlantFileName))
            continue;

          iFound++;
          int index = -1;
          // The lookup stops at the first match. Names are compared ignoring case, so "Tree.plant"
          // and "tree.plant" share one entry.
          for (int k = 0; index < 0 && k < plants.Count; k++)
          {
            if (String.Compare(plants[k].m_PlantFileName, data.m_PlantFileName, true) == 0)
              index = k;
          }
          if (index < 0)
          {
            // Util.FindFile is called once per distinct name, and the result is kept even when the
            // file is not found, so later objects with that name are not searched again.
            plants.Add(new FindPlantHelper(data.m_PlantFileName, Util.FindFile(data.m_PlantFileName)));
            index = plants.Count - 1;
          }
          if (index >= 0 && !String.IsNullOrEmpty(plants[index].m_FoundFileName))
          {
            // Objects flagged as a modified plant definition are only considered when the user
            // answered Yes.
            if (!data.m_bModifiedPlantDefinition || bUpdateModified)
            {
              // Only objects whose stored checksum no longer matches the found file are queued for
              // recreation.
              if (data.PlantFileCheckSumChanged(plants[index].m_FoundFileName))
                plants[index].m_RhinoObjectList.Add(obj);
            }
          }
        }

        // Recreate the plants whose file has changed
        FlamingoNXtCreatePlant creator = new FlamingoNXtCreatePlant();
        if (null != creator)
        {
          foreach (FindPlantHelper plant in plants)
          {
            if (String.IsNullOrEmpty(plant.m_FoundFileName))
              continue;
            foreach (MRhinoObject obj in plant.m_RhinoObjectList)
            {
              CFlamingoNXtPlantOnUserData data = FlamingoNXtOnUserData<CFlamingoNXtPlantOnUserData>.GetAttributeUserData(obj);
              if (null == data)
                continue;
              // Setting ReplaceObject before CreatePlant makes the new plant replace this object.
              // Its location, axes and seed come from the old object's user data.
              creator.ReplaceObject = new MRhinoObjRef(obj);
              if (null != creator.CreatePlant(plant.m_FoundFileName, data.m_Location, data.m_Xaxis, data.m_Normal, data.m_Seed, true))
                iUpdated++;
            }
          }
        }
      }

      // When nothing was updated, the message depends on how many plant objects were found, and
      // the command returns nothing instead of success.
      if (iUpdated < 1)
      {
        if (iFound < 1)
          RhUtil.RhinoApp().Print(Localize.MIROZOLocalizeString("No plants found to update\n", 121));
        else if (1 == iFound)
          RhUtil.RhinoApp().Print(Localize.MIROZOLocalizeString("One plant found but not updated\n", 122));
        else
          RhUtil.RhinoApp().Print(String.Format(Localize.MIROZOLocalizeString("{0} Plants found, no plant objects updated\n", 123), iFound));
        return IRhinoCommand.result.nothing;
      }

      if (1 == iUpdated)
      {
        if (1 == iFound)
          RhUtil.RhinoApp().Print(Localize.MIROZOLocalizeString("One plant found, one plant object updated\n", 124));
        else
          RhUtil.RhinoApp().Print(String.Format(Localize.MIROZOLocalizeString("{0} Plants found, one plant object updated\n", 125), iFound));
      }
      else
        RhUtil.RhinoApp().Print(String.Format(Localize.MIROZOLocalizeString("{0} Plants found, {1} plant objects updated\n", 126), iFound, iUpdated));

      return IRhinoCommand.result.success;
    }

    /// <summary>
    /// Holds one plant file name, the path found for it, and the objects that need rebuilding from
    /// it. An empty found path means the file could not be located.
    /// </summary>
    internal class FindPlantHelper
    {
      public string m_PlantFileName;
      public string m_FoundFileName;
      public List<MRhinoObject> m_RhinoObjectList = new List<MRhinoObject>();

      public FindPlantHelper(string sPlant, string sFound)
      {
        m_PlantFileName = sPlant;
        m_FoundFileName = sFound;
      }
    }
  }
}
