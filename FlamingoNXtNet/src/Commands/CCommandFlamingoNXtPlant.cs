/*
 * Runs the plant command, which gets a plant file name either from a file dialog or from the
 * static drag-and-drop fields below, and sends it to one of two paths. A ground-cover file tags a
 * render-meshable object with plant user data. A file ending in ".ArPlant" builds a plant and
 * places it at a picked point. The static drag-and-drop fields are read and cleared at the start
 * of every run, so a value set from outside affects exactly one run. The insert methods read the
 * file name from m_sDefaultPlantFile rather than taking a parameter, so FlamingoRunCommand must
 * store it before calling them.
 */
using System;
using MIROZO.OpenNURBS;
using MIROZO.Rhino;
using MIROZO.Render.Flamingo;
using ArNxtToolkit;
using System.IO;

//
// Flamingo plant userdata
//

namespace FlamingoNXtNet.Commands
{
    public class CCommandFlamingoNXtPlant : FlamingoCommand
    {
        /// <summary>
        /// Holds the last plant file used. It is shared by all instances, seeds the next file
        /// dialog, and is the input both insert paths read.
        /// </summary>
        static protected string m_sDefaultPlantFile = null;
        

        public override Guid CommandUUID()
        {
            // {4F6BDF02-3441-4ed3-BB5C-C82D98C4BBBF}
            return new Guid(0x4F6BDF02, 0x3441, 0x4ed3, 0xBB, 0x5C, 0xC8, 0x2D, 0x98, 0xC4, 0xBB, 0xBF);
        }

        public override string EnglishCommandName()
        {
            return UI.LOC.COMMANDNAME("FlamingoNXtPlant");
        }

        /// <summary>
        /// Returns failure for a missing dragged file and for a name with neither a ground-cover
        /// nor a plant suffix. Returns cancel when the dialog gives no name.
        /// </summary>
        public override IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context)
        {
            // Copying and clearing both statics before any early return means a failed or
            // cancelled run cannot leave them to be reused by the next run.
            string sFileName = m_sDragDropFileName;
            m_sDragDropFileName = null;
            Guid guidGroundCover = m_guidGroundCover;
            m_guidGroundCover = Guid.Empty;

            string sPlantFileName = null;
            if (String.IsNullOrEmpty(sFileName))
            {
                // Without a dragged file name, any stored ground-cover GUID is ignored, so the
                // user is always asked to pick the object.
                guidGroundCover = Guid.Empty;
                sPlantFileName = FlamingoNXtPlants.OpenFileDialog(null, m_sDefaultPlantFile);
            }
            else
            {
                // File name was dragged and script'ed into Rhino
                if (!File.Exists(sFileName))
                {
                    RhUtil.RhinoApp().Print(String.Format(UI.Localization.LocalizeString("Plant file \"{0}\" not found\n", 76), sFileName));
                    return IRhinoCommand.result.failure;
                }
                sPlantFileName = sFileName;
            }
            if (String.IsNullOrEmpty(sPlantFileName)) // No file name given. Cancel.
                return IRhinoCommand.result.cancel;
            // This is stored before the type is checked, so the name is remembered even when the
            // insert that follows fails or is cancelled.
            m_sDefaultPlantFile = sPlantFileName;

            // Check file suffix first
            string sFileSuffixPlant = ".ArPlant";

            // Ground cover is tested before the plant suffix, so a name matching both goes down
            // the ground-cover path.
            if (CFlamingoNXtPlantOnUserData.PlantFileNameIsGroundcover(sPlantFileName))
            {
                return InsertGroundCover(context, guidGroundCover);
            }
            else if (String.Compare(sFileSuffixPlant, sPlantFileName.Substring(sPlantFileName.Length - sFileSuffixPlant.Length), true) == 0)
            {
                // The suffix test compares the last eight characters without regard to case, so
                // "Oak.arplant" is taken as a standard plant, while "Oak.ArPlantX" falls through
                // to failure without a message.
                return InsertStandardPlant(context);
            }
            return IRhinoCommand.result.failure;
        }

        /// <summary>
        /// Creates the plant from m_sDefaultPlantFile, asks for a location starting at the world
        /// origin, then makes the Rhino object there. The result stays cancel if plant creation
        /// returns null (after an error is printed) or if an exception is thrown before a result is
        /// set.
        /// </summary>
        private IRhinoCommand.result InsertStandardPlant(IRhinoCommandContext context)
        {
            IRhinoCommand.result res = IRhinoCommand.result.cancel;
            try
            {
                FlamingoNXtCreatePlant plantCreate = new FlamingoNXtCreatePlant();
                if (null != plantCreate)
                {
                    if (null != plantCreate.CreatePlant(m_sDefaultPlantFile, false))
                    {
                        CFlamingoNXtGetPlantPoint getPlantLocation = new CFlamingoNXtGetPlantPoint();
                        if (null != getPlantLocation)
                        {
                            // A get that ends in no result, cancel or nothing becomes cancel. Any
                            // other outcome takes the getter's own command result, so only a
                            // successful pick goes on to create the object.
                            switch (getPlantLocation.GetPlantPoint(plantCreate, OnUtil.On_origin))
                            {
                                case IRhinoGet.result.no_result:
                                case IRhinoGet.result.cancel:
                                case IRhinoGet.result.nothing:
                                    res = IRhinoCommand.result.cancel;
                                    break;
                                default:
                                    res = getPlantLocation.CommandResult();
                                    break;
                            }
                            if (res == IRhinoCommand.result.success)
                            {
                                // A null from object creation turns an otherwise successful pick
                                // into failure.
                                if (null == plantCreate.CreateRhinoPlantObject(getPlantLocation.Point()))
                                    res = IRhinoCommand.result.failure;
                                else res = IRhinoCommand.result.success;
                            }
                        }
                    }
                    else
                    {
                        RhUtil.RhinoApp().Print(FlamingoNXtNet.UI.Localization.LocalizeString("Error generating plant\n", 77));
                    }
                }
            }
            catch(Exception e)
            {
                // The exception is printed and not rethrown. The method returns whatever result
                // was set before the throw.
                Util.PrintExceptionMessage(e, FlamingoNXtNet.UI.Localization.LocalizeString("Insert standard plant general exception", 78));
            }
            return res;
        }

        /// <summary>
        /// Limits selection to objects that pass the base filter and can produce render meshes. A
        /// message is printed for each candidate rejected only because it is not meshable.
        /// </summary>
        internal class GetGroundCoverObject : MRhinoGetObject
        {
            public override bool CustomGeometryFilter(IRhinoObject rh_object, IOnGeometry geometry, OnCOMPONENT_INDEX component_index)
            {
                if (base.CustomGeometryFilter(rh_object, geometry, component_index))
                {
                    if (rh_object.IsMeshable(IOn.mesh_type.render))
                    {
                        return true;
                    }
                    else RhUtil.RhinoApp().Print(FlamingoNXtNet.UI.Localization.LocalizeString("Object is not render meshable\n", 83));
                }
                return false;
            }
        }
                
        /// <summary>
        /// Filled from outside this class and consumed by the next run. A non-empty value skips the
        /// file dialog.
        /// </summary>
        internal static string m_sDragDropFileName = null;

        /// <summary>
        /// Used only when a dragged file name is also present. When it is not Guid.Empty, it names
        /// the object to tag instead of asking the user.
        /// </summary>
        internal static Guid m_guidGroundCover = Guid.Empty;

        /// <summary>
        /// Gets the target object by a single pick or by GUID lookup, asks for the Topiary flag,
        /// then attaches plant user data built from m_sDefaultPlantFile to the object's attributes.
        /// A GUID not found in the document gives failure.
        /// </summary>
        IRhinoCommand.result InsertGroundCover(IRhinoCommandContext context, Guid guidGroundCover)
        {
            MRhinoObjRef groundCoverObjectRef = null;

            if (Guid.Empty == guidGroundCover)
            {
                GetGroundCoverObject getObject = new GetGroundCoverObject();
                getObject.SetCommandPrompt(FlamingoNXtNet.UI.Localization.LocalizeString("Select meshable object to tag as ground cover", 79));
                getObject.GetObjects(1, 1);
                if (getObject.CommandResult() != IRhinoCommand.result.success)
                {
                    return getObject.CommandResult();
                }
                groundCoverObjectRef = getObject.Object(0);
            }
            else
            {
                MRhinoObject groundCoverObject = context.m_doc.LookupObject(guidGroundCover);
                if (null == groundCoverObject)
                    return IRhinoCommand.result.failure;
                groundCoverObjectRef = new MRhinoObjRef(groundCoverObject);
            }

            // topiary yes / no
            MRhinoGetOption getTopiaryFlag = new MRhinoGetOption();
            getTopiaryFlag.SetCommandPrompt(FlamingoNXtNet.UI.Localization.LocalizeString("Topiary", 80));
            getTopiaryFlag.SetDefaultString(FlamingoNXtNet.UI.Localization.LocalizeString("Off", 81));
            getTopiaryFlag.AcceptNothing(true);
            bool bTopiaryOn = false;
            int optionTopiaryOn = getTopiaryFlag.AddCommandOption(FlamingoNXtNet.UI.Localization.LocalizeCommandOptionName("On", 84));
            int optionTopiaryOff = getTopiaryFlag.AddCommandOption(FlamingoNXtNet.UI.Localization.LocalizeCommandOptionName("Off", 85));
            // Pressing Enter is accepted and leaves topiary off. Only choosing the On option sets
            // it.
            getTopiaryFlag.GetOption();
            if (getTopiaryFlag.CommandResult() != IRhinoCommand.result.success)
            {
                return getTopiaryFlag.CommandResult();
            }
            if (IRhinoGet.result.option == getTopiaryFlag.GetResult())
            {
                IRhinoCommandOption getTopiaryOption = getTopiaryFlag.Option();
                if (null != getTopiaryOption && (getTopiaryOption).m_option_index == optionTopiaryOn)
                {
                    bTopiaryOn = true;
                }
            }
            
            IRhinoCommand.result res = IRhinoCommand.result.failure;
            try
            {
                IRhinoObject rhObject = (null == groundCoverObjectRef) ? null : groundCoverObjectRef.Object();
                MArPlant plant = null;
                if (null != rhObject)
                    plant = new MArPlant();
                // If the plant file does not load with a positive result and a definition, res
                // stays failure and nothing is printed.
                if (null != plant && plant.Init(m_sDefaultPlantFile) > 0 && (null != plant.PlantDef))
                {
                    CFlamingoNXtPlantOnUserData plantUserData = new CFlamingoNXtPlantOnUserData();
                    plantUserData.m_PlantFileName = m_sDefaultPlantFile;
                    plantUserData.m_bTopiary = bTopiaryOn;
                    plantUserData.m_OnCheckSum = new OnCheckSum();
                    // The checksum is taken from the plant file on disk at tagging time.
                    plantUserData.m_OnCheckSum.SetFileCheckSum(plantUserData.m_PlantFileName);

                    MArXmlWriter writer = new MArXmlWriter();
                    // If writing the XML fails, m_PlantDefinition is left unset, but the user data
                    // is still attached.
                    if (null != writer && writer.Init("") > 0 && (plant.PlantDef).Write(writer) > 0)
                    {
                        plantUserData.m_PlantDefinition = writer.CloseToByteArray();
                    }

                    // Random.Next returns a non-negative int, so the cast to uint never wraps. A
                    // zero is drawn again, so the stored seed is always nonzero.
                    Random r = new Random();
                    plantUserData.m_Seed = (uint)r.Next();
                    while (plantUserData.m_Seed == 0)
                    {
                        plantUserData.m_Seed = (uint)r.Next();
                    }

                    if (FlamingoNXtOnUserData<CFlamingoNXtPlantOnUserData>.AttachAttributeUserData(rhObject, plantUserData))
                        res = IRhinoCommand.result.success;
                }
            }
            catch (Exception e)
            {
                Util.PrintExceptionMessage(e, FlamingoNXtNet.UI.Localization.LocalizeString("Flamingo ground cover creation general exception", 82));
                res = IRhinoCommand.result.failure;
            }
            // Only a successful attach marks the active document's render meshes as modified.
            if ((IRhinoCommand.result.success == res) && (null != Util.ActiveDoc()))
            {
                Util.ActiveDoc().ModifiedFlags.SetRenderMeshFlags(true);
            }
            return res;
        }
    }
}
