/*
 * Places a plant taken from a legacy library chosen in a dialog. The command gathers candidate
 * library folders from settings, the document's folder and the current directory. It loads them
 * into the form together with the previously chosen library, folder and item. After OK it
 * remembers those choices in static fields for the next run, builds the plant, asks for a
 * placement point starting at the origin, and creates the object there. Exceptions are printed and
 * return failure, and the using block disposes the form on every return path.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using MIROZO.OpenNURBS;
using MIROZO.Rhino;
using L = Rhino.UI.Localize;

namespace FlamingoNXtNet
{
  public class CCommandFlamingoNxtOldStylePlant : MIROZO.Rhino.MRhinoCommand
  {
      /// <summary>
      /// These three statics hold the last library, folder and item selected in this session. They
      /// start empty and are passed to the form as its initial selection.
      /// </summary>
      static string m_sDefaultLib = System.String.Empty;
      static string m_sDefaultFolder = System.String.Empty;
      static string m_sDefaultItem = System.String.Empty;
      
      public CCommandFlamingoNxtOldStylePlant()
    {
    }

    public override System.Guid CommandUUID()
    {
       return new System.Guid("{DEC8D5E4-FE1E-44d7-AFAF-354D8A007EAA}");
    }

    public override string EnglishCommandName()
    {
      return "FlamingoNxtOldStylePlant";
    }

    public override string LocalCommandName()
    {
      return L.RMACOMMANDNAME("FlamingoNxtOldStylePlant");
    }

    public override IRhinoCommand.result RunCommand(IRhinoCommandContext context)
    {
      IRhinoCommand.result rc = IRhinoCommand.result.nothing;

      try
      {
        using (FlamingoNXtNet.WinForms.LegacyPlantForm form = new FlamingoNXtNet.WinForms.LegacyPlantForm())
        {
          if (null == form)
            return IRhinoCommand.result.failure;
          // Without V2 path settings the command ends with nothing, before the dialog is shown.
          if (null == Util.AppSettings.V2Paths)
            return IRhinoCommand.result.nothing;
          // Folders are collected in a fixed order: V2 libraries folder, V2 search folders, nXt
          // libraries folder, document folder, then current directory. Null or empty single
          // entries are skipped. The search folder entries are added as they are, and duplicates
          // are not removed.
          List<string> lstLibDirs = new List<string>();
          // You would think that torching the settings file would revert to the default folders, but it doesn't
          // so I need to manually check to make sure that the directory isn't blank
          // If it is, it will just defult to the top folder
          if (!string.IsNullOrEmpty(Util.AppSettings.V2Paths.LibrariesFolder))
            lstLibDirs.Add(Util.AppSettings.V2Paths.LibrariesFolder);
          if (null != Util.AppSettings.V2Paths.SearchLibFolders)
          lstLibDirs.AddRange(Util.AppSettings.V2Paths.SearchLibFolders);

          if (null != Util.AppSettings.nXtPaths && !string.IsNullOrEmpty(Util.AppSettings.nXtPaths.LibrariesFolder))
              lstLibDirs.Add(Util.AppSettings.nXtPaths.LibrariesFolder);

          // A null or empty document path adds no folder.
          string sPath = context.m_doc.GetPathName();
          if (!string.IsNullOrEmpty(sPath))
              lstLibDirs.Add(System.IO.Path.GetDirectoryName(sPath));

          sPath = System.IO.Directory.GetCurrentDirectory();
          if (!string.IsNullOrEmpty(sPath))
              lstLibDirs.Add(sPath);

          form.LoadLibraries(lstLibDirs, m_sDefaultLib, m_sDefaultFolder, m_sDefaultItem);
          
          form.ShowDialog(RhUtil.RhinoApp().MainWnd());
          // Any result other than OK returns cancel and leaves the saved defaults unchanged.
          if (form.DialogResult != DialogResult.OK)
          {
              return IRhinoCommand.result.cancel;
          }
          //Save defaults

          m_sDefaultLib = form.Library;
          m_sDefaultFolder = form.Folder;
          m_sDefaultItem = form.NodeName;

          FlamingoNXtCreatePlant kFlamingoPlant = new FlamingoNXtCreatePlant();
          if (null != kFlamingoPlant)
          {
              // If the legacy plant cannot be built, the command prints an error and returns
              // failure. Otherwise the result of the point pick decides the outcome.
              if( null == kFlamingoPlant.CreateLegacyPlant( form.Library, form.Folder, form.NodeName, false ) )
              {
                  rc = IRhinoCommand.result.failure;
                  RhUtil.RhinoApp().Print(L.MIROZOLocalizeString("Error generating plant\n", 1250));
              }
              else
              {
                  CFlamingoNXtGetPlantPoint gp = new CFlamingoNXtGetPlantPoint();
                  if (null != gp)
                  {
                      gp.GetPlantPoint(kFlamingoPlant, OnUtil.On_origin);
                      // A non-success result from the pick, such as cancel, is returned as it is
                      // without creating an object.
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
      }
      catch (Exception ex)
      {
          Util.PrintExceptionMessage(ex);

          rc = IRhinoCommand.result.failure;
      }
      return rc;
    }
  }
}
