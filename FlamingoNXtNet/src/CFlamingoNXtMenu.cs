/*
 * Builds the plug-in's Rhino menu, titled "Flamingo nXt", and routes each menu item to an action.
 * The constructor appends items, separators and submenus in display order. Each item pairs a
 * localized label with an EventHandler. Most handlers pass a fixed command macro to RunMenuScript,
 * which hands it to the running Rhino application. The image editor item instead calls Util
 * directly. The light-widget item has a second handler that sets its check mark from the
 * application settings.
 */
using System;
using MIROZO.UI;
using MIROZO.Rhino;
using FlamingoNXtNet.UI;

namespace FlamingoNXtNet
{
    class CFlamingoNXtMenu : MRhinoPlugInMenu
    {
        /// <summary>
        /// Items show in the order they are appended, so moving an Append call moves that entry in
        /// the menu.
        /// </summary>
        public CFlamingoNXtMenu() : base("Flamingo nXt")
        {
            // LocalizeString receives the English label together with a numeric string ID, and the
            // ampersand marks the menu access key.
            AppendString(Localization.LocalizeString("&Render", 563), new EventHandler(HandleRender));
            AppendString(Localization.LocalizeString("Render &Window", 564), new EventHandler(HandleRenderWindow));
            AppendString(Localization.LocalizeString("Render &Batch", 960), new EventHandler(HandleRenderBatch));
            AppendString(Localization.LocalizeString("Render &Farm", 863), new EventHandler(HandleRenderFarm));

            // AppendSubMenu can return null; the check then skips only this group's entries, and
            // the top-level items after it are still added.
            IRhinoPlugInMenu pConstraintsMenu = AppendSubMenu(Localization.LocalizeString("Constraints", 446));

            if (pConstraintsMenu != null)
            {
                pConstraintsMenu.AppendString(Localization.LocalizeString("Render Constraints", 571), new EventHandler(HandleRenderConstraints));
                pConstraintsMenu.AppendString(Localization.LocalizeString("Render Window Constraints", 575), new EventHandler(HandleRenderWindowConstraints));
                pConstraintsMenu.AppendString(Localization.LocalizeString("Render Script Constraints...", 670), new EventHandler(HandleScriptConstraints));
            }

            AppendSeparator();

            AppendString(Localization.LocalizeString("Render &Preview", 565), new EventHandler(HandleRenderPreview));
            AppendString(Localization.LocalizeString("Render Preview Win&dow", 566), new EventHandler(HandleRenderPreviewWindow));

            AppendSeparator();

            AppendString(Localization.LocalizeString("Control Panel", 277), new EventHandler(HandleControlPanel));

            AppendSeparator();

            IRhinoPlugInMenu pPlantMenu = AppendSubMenu(Localization.LocalizeString("Plants", 568));

            if (pPlantMenu != null)
            {
                pPlantMenu.AppendString(Localization.LocalizeString("&Insert Plant...", 569), new EventHandler(HandleInsertPlant));
                pPlantMenu.AppendString(Localization.LocalizeString("&Edit Plant...", 570), new EventHandler(HandleEditPlant));

                pPlantMenu.AppendSeparator();

                pPlantMenu.AppendString(Localization.LocalizeString("Insert Flamingo &2 Plant...", 1101), new EventHandler(HandleLegacyPlant));

                pPlantMenu.AppendSeparator();

                pPlantMenu.AppendString(Localization.LocalizeString("&Update Linked Plants", 671), new EventHandler(HandleUpdateLinkedPlants));

                pPlantMenu.AppendSeparator();

                pPlantMenu.AppendString(Localization.LocalizeString("&Plant Editor...", 572), new EventHandler(HandleInsertPlantEditor));
            }

            IRhinoPlugInMenu pLightMenu = AppendSubMenu(Localization.LocalizeString("Lights", 573));

            if (pLightMenu != null)
            {
                pLightMenu.AppendString(Localization.LocalizeString("&Tag objects as lights", 574), new EventHandler(HandleTagObjectsAsLights));

                // This overload takes a second handler, DrawLightGeomPopUpHandler, which sets the
                // item's check state instead of running a command.
                pLightMenu.AppendString(Localization.LocalizeString("Show light widgets on tagged objects", 672), new EventHandler(HandleDrawLightGeom), new EventHandler(DrawLightGeomPopUpHandler));
            }

            IRhinoPlugInMenu pExtrasMenu = AppendSubMenu(Localization.LocalizeString("Utilities", 983));

            if (null != pExtrasMenu)
            {
                pExtrasMenu.AppendString(Localization.LocalizeString("Flamingo nXt Image Editor...", 1065), new EventHandler(HandleImageEditor));

                pExtrasMenu.AppendString(Localization.LocalizeString("Farm Monitor...", 1112), new EventHandler(HandleFramMonitor));

                // Nested submenu inside Utilities that groups the three material commands below
                // it.
                IRhinoPlugInMenu pMtlMenu = pExtrasMenu.AppendSubMenu(Localization.LocalizeString("Materials", 1113));

                pMtlMenu.AppendString(Localization.LocalizeString("Convert Legacy Materials...", 1114), new EventHandler(HandlConverLegacyMaterials));
                pMtlMenu.AppendString(Localization.LocalizeString("Export All Materials...", 1115), new EventHandler(HandleExportAllMaterials));
                pMtlMenu.AppendString(Localization.LocalizeString("Create Material File Preview Images...", 1116), new EventHandler(HandleCreateMaterialPreviews));

                pExtrasMenu.AppendString(Localization.LocalizeString("Clear bitmap cache", 984), new EventHandler(HandleClearBitmapCache));
            }

            AppendSeparator();

            AppendString(Localization.LocalizeString("Flamingo nXt Web Site", 576), new EventHandler(HandleWebPage));
            AppendString(Localization.LocalizeString("Check for &Updates", 577), new EventHandler(HandleCheckForUpdates));

            AppendSeparator();

            AppendString(Localization.LocalizeString("Online Tutorials", 1117), new EventHandler(HandleToutorials));
            AppendString(Localization.LocalizeString("&Help Topics", 578), new EventHandler(HandleHelp));

            AppendSeparator();

            AppendString(Localization.LocalizeString("About", 579), new EventHandler(HandleAbout));

            AppendSeparator();

            AppendString(Localization.LocalizeString("Document Properties...", 447), new EventHandler(HandleProperties));
            AppendString(Localization.LocalizeString("Options...", 827), new EventHandler(HandleOptions));
        }

        /// <summary>
        /// In Rhino macros a leading "!" cancels any running command first, and an underscore
        /// before a name selects the English command name whatever the interface language is.
        /// </summary>
        void RunMenuScript(string script)
        {
            RhUtil.RhinoApp().RunMenuScript(script);
        }

        #region Event Handlers

        void HandleClearBitmapCache(object sender, EventArgs e) { RunMenuScript("! _FlamingoNXtClearBitmapCache"); }
        /// <summary>
        /// Opens the image editor through Util rather than through a command macro, so nothing is
        /// sent to Rhino's command line.
        /// </summary>
        void HandleImageEditor(object sender, EventArgs e) { Util.RunNXtImageEditor(false, ""); }
        void HandleFramMonitor(object sender, EventArgs e) { RunMenuScript("! _FlamingoNXtFarmMonitor"); }

        void HandlConverLegacyMaterials(object sender, EventArgs e) { RunMenuScript("! _FlamingoNXtConvertLegacyMaterialLibrary"); }
        void HandleExportAllMaterials(object sender, EventArgs e) { RunMenuScript("! _FlamingoNXtExportAllMaterials"); }
        void HandleCreateMaterialPreviews(object sender, EventArgs e) { RunMenuScript("! _FlamingoNXtCreateThumbNails"); }

        void HandleRender(object sender, EventArgs e) { RunMenuScript("! _Render"); }
        void HandleRenderWindow(object sender, EventArgs e) { RunMenuScript("! _RenderWindow"); }
        void HandleRenderBatch(object sender, EventArgs e) { RunMenuScript("! _FlamingoNXtBatchRender"); }
        void HandleRenderFarm(object sender, EventArgs e) { RunMenuScript("! _FlamingoNXtRenderFarm"); }

        void HandleRenderConstraints(object sender, EventArgs e) { RunMenuScript("! _FlamingoNXtRenderConstraints"); }
        void HandleRenderWindowConstraints(object sender, EventArgs e) { RunMenuScript("! _FlamingoNXtRenderWindowConstraints"); }
        void HandleScriptConstraints(object sender, EventArgs e) { RunMenuScript("! _FlamingoNXtAutomateRender"); }

        void HandleRenderPreview(object sender, EventArgs e) { RunMenuScript("! _RenderPreview"); }
        void HandleRenderPreviewWindow(object sender, EventArgs e) { RunMenuScript("! _RenderPreviewWindow"); }

        /// <summary>
        /// "_Show" is passed as an option to the control panel command so that the panel is shown.
        /// </summary>
        void HandleControlPanel(object sender, EventArgs e) { RunMenuScript("! _FlamingoNXtControlPanel _Show"); }

        void HandleInsertPlant(object sender, EventArgs e) { RunMenuScript("! _FlamingoNXtPlant"); }
        void HandleEditPlant(object sender, EventArgs e) { RunMenuScript("! _FlamingoNXtEditPlant"); }
        void HandleLegacyPlant(object sender, EventArgs e) { RunMenuScript("! _FlamingoNxtOldStylePlant"); }
        void HandleUpdateLinkedPlants(object sender, EventArgs e) { RunMenuScript("! _FlamingoNXtUpdateLinkedPlants"); }
        void HandleInsertPlantEditor(object sender, EventArgs e) { RunMenuScript("! _FlamingoNXtPlantEditor"); }

        void HandleWebPage(object sender, EventArgs e) { RunMenuScript("! _FlamingoNXtWebPage"); }
        void HandleCheckForUpdates(object sender, EventArgs e) { RunMenuScript("! _FlamingoNXtCheckForUpdates"); }

        void HandleToutorials(object sender, EventArgs e) { RunMenuScript("! _FlamingoNXtTutorials"); }
        void HandleHelp(object sender, EventArgs e) { RunMenuScript("! _FlamingoNXtHelp"); }
        void HandleAbout(object sender, EventArgs e) { RunMenuScript("! _FlamingoNXtAbout"); }

        /// <summary>
        /// The "_Toggle" option flips the setting. The check mark shown for this item is read
        /// separately from AppSettings in DrawLightGeomPopUpHandler.
        /// </summary>
        void HandleDrawLightGeom(object sender, EventArgs e) { RunMenuScript("! _FlamingoNXtDrawLightsForObjectsTaggedAsLights _Toggle"); }
        void DrawLightGeomPopUpHandler(object sender, EventArgs e)
        {
            // The sender is cast with "as", so a sender that is not an MRhinoMenuItem is ignored.
            MRhinoMenuItem mi = sender as MRhinoMenuItem;

            if (mi != null)
            {
                // The check mark mirrors DrawLightsOnTaggedLightObject, so it stays right however
                // the setting was changed.
                mi.Checked = CFlamingoNXtNetApp.App.AppSettings.DrawLightsOnTaggedLightObject;
            }
        }

        void HandleShowLightMeshes(object sender, EventArgs e) { RunMenuScript("! _FlamingoNXtLightMeshes"); }
        void HandleTagObjectsAsLights(object sender, EventArgs e) { RunMenuScript("! _FlamingoNXtTagObjectsAsLights"); }

        void HandleProperties(object sender, EventArgs e)
        {
            // "_NoEcho" keeps the macro from being echoed on the command line. The command opens
            // the Render page of Document Properties.
            RunMenuScript("_NoEcho ! _DocumentPropertiesPage _Render");
        }

        void HandleOptions(object sender, EventArgs e)
        {
            // Opens the FlamingoNXt page of Rhino's Options dialog, suppressing the macro echo in
            // the same way.
            RunMenuScript("_NoEcho ! _OptionsPage _FlamingoNXt");
        }
        #endregion
    }
}
