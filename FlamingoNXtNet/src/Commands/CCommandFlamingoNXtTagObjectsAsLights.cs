/*
 * Tags render-meshable objects as Flamingo lights by attaching light user data to each selected
 * object that has none. It reports how many were tagged and, when any were, marks the light and
 * render-mesh data and the Rhino document as modified. The same file holds three test commands.
 * One toggles a static flag through a Yes/No prompt. One does nothing and returns success. One
 * picks a material in a browser dialog and passes its XML to
 * FlamingoGoogleAppEngine.UploadMaterial, printing any reply.
 */
using System;
using MIROZO.Rhino;
using MIROZO.OpenNURBS;
using ArNxtToolkit;
using FlamingoNXtNet.Lighting;
using System.Windows.Forms;

namespace FlamingoNXtNet.Commands
{
    public class CCommandFlamingoNXtTagObjectsAsLights : FlamingoCommand
    {
        public override Guid CommandUUID()
        {
            // {5E4CB2D6-D8A6-4eed-811C-78E2C52E0DEF}
            return new Guid(0x5E4CB2D6, 0xD8A6, 0x4eed, 0x81, 0x1C, 0x78, 0xE2, 0xC5, 0x2E, 0x0D, 0xEF);
        }
        public override string EnglishCommandName()
        {
            return UI.LOC.COMMANDNAME("FlamingoNXtTagObjectsAsLights");
        }
        public override IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context)
        {
            MRhinoDoc rhinoDoc = context.m_doc;
            // The command fails when there is no Flamingo document for the Rhino document.
            CFlamingoNXtArDoc arDoc = Util.ActiveDoc(ref rhinoDoc);
            if(null == arDoc)
                return IRhinoCommand.result.failure;

            CFlamingonXtRhinoGetLightObject getObject = new CFlamingonXtRhinoGetLightObject();
            getObject.SetCommandPrompt(UI.Localization.LocalizeString("Select renderable object to tag as light", 116));
            // A minimum of one and a maximum of zero lets the user select any number of objects,
            // with at least one required.
            getObject.GetObjects(1, 0);
            if (getObject.CommandResult() != IRhinoCommand.result.success)
            {
                return getObject.CommandResult();
            }
            int nTagCount = 0;
            // Entries whose reference resolves to no object are skipped and not counted.
            for (int i = 0; i < getObject.ObjectCount(); ++i)
            {
                if (getObject.Object(i).Object() != null)
                {
                    // Check if object is already tagged as a light
                    CFlamingoNXtLightUserData arLightData = Util.GetLightUserData(getObject.Object(i));
                    // An object whose light user data already holds a light is left as is and not
                    // counted, so running the command again does not replace an existing light.
                    if (arLightData != null && arLightData.FlamingoNXtArLight != null)
                    {
                        RhUtil.RhinoApp().Print(UI.Localization.LocalizeString("Object already tagged as light\n", 117));
                    }
                    else
                    {
                        // Create light user data and attach it
                        arLightData = new CFlamingoNXtLightUserData();
                        if (null != arLightData)
                        {
                            arLightData.FlamingoNXtArLight = new CFlamingoNXtArLightOnRhinoObject();
                            // The light gets its default name before attaching, so each new tag
                            // starts with that name.
                            arLightData.FlamingoNXtArLight.Name = arLightData.FlamingoNXtArLight.DefaultLightName();
                            if (arLightData.FlamingoNXtArLight != null && Util.AttachUserData(getObject.Object(i), arLightData))
                            {
                                // Only an attach that succeeds is counted.
                                nTagCount++;
                            }
                        }
                    }
                }
            }

            // The singular message is used only for exactly one. Zero and larger counts use the
            // formatted form, for example "0 Objects tagged...".
            if (1 == nTagCount)
                RhUtil.RhinoApp().Print(UI.Localization.LocalizeString("One object tagged as a Flamingo nXt light\n", 118));
            else
                RhUtil.RhinoApp().Print(String.Format(UI.Localization.LocalizeString("{0} Objects tagged as a Flamingo nXt lights\n", 119), nTagCount));

            // When nothing was tagged, the documents are left unmodified, but the command still
            // returns success.
            if (nTagCount > 0)
            {
                arDoc.ModifiedFlags.SetLightFlags(true);
                arDoc.ModifiedFlags.SetRenderMeshFlags(true);
                context.m_doc.SetModifiedFlag(true);
            }
            return IRhinoCommand.result.success;
        }

        /// <summary>
        /// Accepts any non-null object that can produce render meshes. This filter decides on its
        /// own without consulting the base filter.
        /// </summary>
        private class CFlamingonXtRhinoGetLightObject : MRhinoGetObject
        {
            public override bool CustomGeometryFilter(IRhinoObject rh_object, IOnGeometry geometry, OnCOMPONENT_INDEX component_index)
            {
                return (null != rh_object && rh_object.IsMeshable(IOn.mesh_type.render));
            }
        }
    }

    public class CCommandFlamingoNxtCreateRenderFileOnDesktop : FlamingoTestCommand
    {
        /// <summary>
        /// Static, so the choice is shared by every instance for as long as the class is loaded.
        /// Only this command sets it in the code here.
        /// </summary>
        public static bool m_bCreateFileOnDesktop;
        public CCommandFlamingoNxtCreateRenderFileOnDesktop() : base(true, true) { }

        public override Guid CommandUUID()
        {
            return new Guid(0x8AD5308F, 0xD5AB, 0x4e1f, 0xA6, 0xF5, 0xC0, 0x9C, 0x6E, 0x57, 0x00, 0xE8);
        }
        public override string EnglishCommandName()
        {
            return "FlamingoNxtCreateRenderFileOnDesktop";
        }
        public override string LocalCommandName()
        {
            return "FlamingoNxtCreateRenderFileOnDesktop";
        }
        public override IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context)
        {
            MRhinoGetOption getYesNoOption = new MRhinoGetOption();
            if (null == getYesNoOption)
                return IRhinoCommand.result.failure;
            getYesNoOption.AcceptNothing(true);
            getYesNoOption.SetCommandPrompt("Create render document on desktop when starting to render?");
            // The default shown matches the current flag. Pressing Enter is accepted and leaves
            // the flag unchanged.
            if(m_bCreateFileOnDesktop)
                getYesNoOption.SetDefaultString("Yes");
            else getYesNoOption.SetDefaultString("No");
            int optionYes = getYesNoOption.AddCommandOption("Yes");
            int optionNo = getYesNoOption.AddCommandOption("No");
            getYesNoOption.GetOption();
            if (getYesNoOption.CommandResult() != IRhinoCommand.result.success)
            {
                return getYesNoOption.CommandResult();
            }
            if (IRhinoGet.result.option == getYesNoOption.GetResult())
            {
                IRhinoCommandOption getOption = getYesNoOption.Option();
                // Only an explicit Yes or No option changes the flag.
                if (null != getOption && (getOption).m_option_index == optionYes)
                {
                    m_bCreateFileOnDesktop = true;
                }
                else if (null != getOption && (getOption).m_option_index == optionNo)
                {
                    m_bCreateFileOnDesktop = false;
                }
            }
            return IRhinoCommand.result.success;
        }
    }

    public class CCommandFlamingoNXtCausePropertiesToUpdate : FlamingoTestCommand
    {
        public CCommandFlamingoNXtCausePropertiesToUpdate() : base(false, true) { }

        public override Guid CommandUUID()
        {
            return new Guid(0x3300D6DF, 0xB9F8, 0x4038, 0xA7, 0xA6, 0x0B, 0x29, 0xA1, 0xF1, 0x31, 0x62);
        }
        public override string EnglishCommandName()
        {
            return "FlamingoNXtCausePropertiesToUpdate";
        }
        public override string LocalCommandName()
        {
            return EnglishCommandName();
        }
        /// <summary>
        /// Does no work of its own and always returns success.
        /// </summary>
        public override IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context)
        {
            return IRhinoCommand.result.success;
        }
    }

    public class CCommandFlamingoNXtTestUploadMaterial : FlamingoTestCommand
    {
        public CCommandFlamingoNXtTestUploadMaterial() : base() { }

        public override Guid CommandUUID()
        {
            return new Guid(0xFF9C47A2, 0x735C, 0x41C0, 0x8B, 0x57, 0xD6, 0xF7, 0xF6, 0xD8, 0xBE, 0xC5);
        }
        public override string EnglishCommandName()
        {
            return UI.LOC.COMMANDNAME("FlamingoNXtTestUploadMaterial");
        }
        /// <summary>
        /// Fails without an active Flamingo document. Returns cancel if the browser dialog is not
        /// closed with OK, and failure if the selected material is not found in the document.
        /// </summary>
        public override IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context)
        {
            CFlamingoNXtArDoc arDoc = Util.ActiveDoc();
            if (null == arDoc)
                return IRhinoCommand.result.failure;

            // The using block disposes of the dialog on every return path, including the early
            // cancel and failure returns.
            using (FlamingoNXtMaterialBrowserForm dialog = new FlamingoNXtMaterialBrowserForm())
            {
                if (DialogResult.OK != dialog.ShowDialog(RhUtil.RhinoApp().MainWnd()))
                    return IRhinoCommand.result.cancel;

                CFlamingoNXtArMaterials.ICArMaterial pickedMaterial = arDoc.Materials.Material(dialog.SelectedMaterial);
                if (pickedMaterial == null)
                    return IRhinoCommand.result.failure;

                String sResult;
                FlamingoNXt.FlamingoGoogleAppEngine.UploadMaterial((pickedMaterial as IArMaterial).ToXMLString(), out sResult);
                // The upload reply is printed only when it is non-empty. The command returns
                // success whatever the reply says.
                if (!String.IsNullOrEmpty(sResult))   
                {
                    RhUtil.RhinoApp().Print("Upload Material result:" + sResult + "\n");
                }
            }
            return IRhinoCommand.result.success;
        }
    }

}
