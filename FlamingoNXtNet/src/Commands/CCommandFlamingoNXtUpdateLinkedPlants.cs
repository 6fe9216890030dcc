/*
 * Finds plant objects whose plant definition file has changed and rebuilds them from that file. A
 * scan over normal active objects groups plant objects by definition file name in FindPlantHelper
 * records, resolves each file once and keeps only objects whose checksum differs. A second loop
 * then replaces each kept object through one shared FlamingoNXtCreatePlant. Counts from both loops
 * choose the closing message and the command result.
 */
using System;
using System.Collections.Generic;
using MIROZO.Rhino;
using ArNxtToolkit;
using FlamingoNXtSDK;
using MIROZO.OpenNURBS;

namespace FlamingoNXtNet.Commands
{
  /// <summary>
  /// Refreshes placed plants whose definition file checksum no longer matches, recreating each one
  /// in place from its stored location, axis, normal and seed (ground cover keeps its object).
  /// </summary>
  public class CCommandFlamingoNXtUpdateLinkedPlants : FlamingoCommand
  {
    public
    override System.Guid CommandUUID()
    {
      return new Guid("{BE9BBE44-F685-443d-B886-D70404EBEE78}");
    }

    public override string EnglishCommandName()
    { 
      return FlamingoNXtNet.UI.LOC.COMMANDNAME("FlamingoNXtUpdateLinkedPlants");
    }

    /// <summary>
    /// One record per distinct plant file name holds the name as stored on the first object, the
    /// path Util.FindFile resolved for it, and the objects that need updating. An empty found path
    /// marks a file that could not be located.
    /// </summary>
    internal class FindPlantHelper
    {
      public string m_PlantFileName;
      public string m_FoundFileName;
      public List<MRhinoObject> m_RhinoObjectList = new List<MRhinoObject>();

      public FindPlantHelper(string sPlant,string sFound )
      {
        m_PlantFileName = sPlant;
        m_FoundFileName = sFound;
      }
    }

    public
    override IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context)
    {
      int iUpdatedPlants = 0;
      int iPlantsFound = 0;

      // Preserve custom manual plant settings?
      MRhinoGetOption go = new MRhinoGetOption();
      go.SetCommandPrompt(FlamingoNXtNet.UI.Localization.LocalizeString("Update plants that have been modified in this model", 120));
      int opCustomPlantSettings = go.AddCommandOption(FlamingoNXtNet.UI.Localization.LocalizeCommandOptionName("Yes", 127));
      int opDiscardCustomPlantSettings = go.AddCommandOption(FlamingoNXtNet.UI.Localization.LocalizeCommandOptionName("No", 128));
      go.AcceptNothing(false);
      go.GetOption();
      if (go.CommandResult() != IRhinoCommand.result.success)
      {
        return go.CommandResult();
      }
      // Yes makes this true, so plants flagged as having a modified definition are updated as
      // well; No leaves it false, so those plants are skipped.
      bool bPreserveCustomManualPlantSettings = (go.GetResult() == IRhinoGet.result.option&&
                                                 go.Option() != null &&
                                                 go.Option().m_option_index == opCustomPlantSettings);


      MRhinoObjectIterator it = new MRhinoObjectIterator(context.m_doc, 
                                                         IRhinoObjectIterator.object_state.normal_objects,
                                                         IRhinoObjectIterator.object_category.active_objects);
      if (it != null)
      {
        List<FindPlantHelper> FindPlantHelperList = new List<FindPlantHelper>();
        foreach (MRhinoObject RhinoObject in it)
        {
          CFlamingoNXtPlantOnUserData PlantOnUserData = FlamingoNXtOnUserData<CFlamingoNXtPlantOnUserData>.GetAttributeUserData(RhinoObject);
          if (PlantOnUserData != null && !string.IsNullOrEmpty(PlantOnUserData.m_PlantFileName))
          {
            // iPlantsFound counts every object with plant data and a file name, whether or not it
            // is later updated.
            iPlantsFound++;
            int idx = -1;
            // File names match without regard to case, so Tree.xml and TREE.XML share one record
            // and Util.FindFile runs once per distinct name.
            for (int j = 0; idx < 0 && j < FindPlantHelperList.Count; j++)
            {
              if (0 == String.Compare(FindPlantHelperList[j].m_PlantFileName, PlantOnUserData.m_PlantFileName, true))
              {
                idx = j;
              }
            }
            if (idx<0)
            {
              FindPlantHelperList.Add(new FindPlantHelper(PlantOnUserData.m_PlantFileName, Util.FindFile(PlantOnUserData.m_PlantFileName)));
              idx = FindPlantHelperList.Count - 1;
            }
            // An object is added only when its file was found, the modified-definition rule allows
            // it, and its checksum against the found file has changed. Unchanged plants are
            // counted but left alone.
            if (idx >= 0 && !string.IsNullOrEmpty(FindPlantHelperList[idx].m_FoundFileName))
            {
              if (!PlantOnUserData.m_bModifiedPlantDefinition || bPreserveCustomManualPlantSettings)
              {
                if (PlantOnUserData.PlantFileCheckSumChanged(FindPlantHelperList[idx].m_FoundFileName))
                {
                  FindPlantHelperList[idx].m_RhinoObjectList.Add(RhinoObject);
                }
              }
            }
          }
        }

        // Replacement happens only after the scan has finished, so the document is not changed
        // while the iterator walks it.
        FlamingoNXtCreatePlant fnxp = new FlamingoNXtCreatePlant();
        if (fnxp != null)
        {
          foreach (FindPlantHelper FHlpr in FindPlantHelperList)
          {
            if (!string.IsNullOrEmpty(FHlpr.m_FoundFileName))
            {
              foreach (MRhinoObject RhObj in FHlpr.m_RhinoObjectList)
              {
                // Plant data is read again from the object so that the stored location, X axis,
                // normal and seed rebuild the plant where it was.
                CFlamingoNXtPlantOnUserData PlantOnUserData = FlamingoNXtOnUserData<CFlamingoNXtPlantOnUserData>.GetAttributeUserData(RhObj);
                if (PlantOnUserData != null)
                {
                    // Setting ReplaceObject makes CreatePlant replace this object rather than add
                    // a new one; an object tagged as a plant is kept and only gets new data.
                    fnxp.ReplaceObject = new MRhinoObjRef(RhObj);

                    if (fnxp.CreatePlant(FHlpr.m_FoundFileName,
                                         PlantOnUserData.m_Location,
                                         PlantOnUserData.m_Xaxis,
                                         PlantOnUserData.m_Normal,
                                         PlantOnUserData.m_Seed,
                                         true) != null)
                    {
                      // Only successful CreatePlant calls count; on a null result the object stays
                      // as it was and is counted only in iPlantsFound.
                      iUpdatedPlants++;
                    }
                }
              }
            }
          }
        }
      }
      // When nothing was updated the command returns nothing, even if plants were found. For
      // example, 3 found and 0 updated prints the message that 3 plants were found and no plant
      // objects were updated.
      if (iUpdatedPlants < 1)
      {
        if (iPlantsFound < 1)
        {
          RhUtil.RhinoApp().Print(FlamingoNXtNet.UI.Localization.LocalizeString("No plants found to update\n",121));
        }
        else if (1 == iPlantsFound)
        {
          RhUtil.RhinoApp().Print(FlamingoNXtNet.UI.Localization.LocalizeString("One plant found but not updated\n", 122));
        }
        else
        {
          RhUtil.RhinoApp().Print(string.Format(FlamingoNXtNet.UI.Localization.LocalizeString("{0} Plants found, no plant objects updated\n", 123), iPlantsFound));
        }
        return IRhinoCommand.result.nothing;
      }
      else
      {
        // The messages split on both counts. 4 found and 1 updated uses the one-object message
        // with 4, while 4 found and 2 updated uses the message with both numbers.
        if (1 == iUpdatedPlants)
        {
          if (1 == iPlantsFound)
          {
            RhUtil.RhinoApp().Print(FlamingoNXtNet.UI.Localization.LocalizeString("One plant found, one plant object updated\n", 124));
          }
          else
          {
            RhUtil.RhinoApp().Print(string.Format(FlamingoNXtNet.UI.Localization.LocalizeString("{0} Plants found, one plant object updated\n", 125), iPlantsFound));
          }
        }
        else
        {
          RhUtil.RhinoApp().Print(string.Format(FlamingoNXtNet.UI.Localization.LocalizeString("{0} Plants found, {1} plant objects updated\n", 126), iPlantsFound, iUpdatedPlants));
        }
      }
      return IRhinoCommand.result.success;
    }
  }
}
