/*
 * Gives COM scripting read-only access to plant user data. The constructor keeps its own instance,
 * filled by CopyFrom from the given data, or null when no data is given. Each accessor first calls
 * OkayToRun, which prints an error when no data is held; the accessor then returns null. Location
 * and axes come back as double arrays through FNSApp. XMLString and PlantDef rebuild the plant
 * from the data and return XML text.
 */
using MIROZO.OpenNURBS;
using MIROZO.Rhino;
using L = Rhino.UI.Localize;

namespace FlamingoNXtScript
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class FNSPlant
    {
        FlamingoNXtNet.CFlamingoNXtPlantOnUserData m_ud;
        public FNSPlant(FlamingoNXtNet.CFlamingoNXtPlantOnUserData udOnPlant)
        {
            m_ud = null;
            if (null != udOnPlant)
            {
                m_ud = new FlamingoNXtNet.CFlamingoNXtPlantOnUserData();
                m_ud.CopyFrom(udOnPlant);
            }
        }
        /// <summary>
        /// bDisplayError only controls printing. Every accessor here passes true.
        /// </summary>
        bool OkayToRun(bool bDisplayError)
        {
            if (null == m_ud)
            {
                if (bDisplayError)
                {
                    MIROZO.Rhino.RhUtil.RhinoApp().Print(L.MIROZOLocalizeString("*FNSPlant ERROR* NULL User data\n", 739));
                }
                return false;
            }
            return true;
        }

        public double[] Location()
        {
            if (OkayToRun(true))
            {
                return FNSApp.ReturnPoint(m_ud.m_Location);
            }
            return null;
        }
        public double[] XAxis()
        {
            if (OkayToRun(true))
            {
                return FNSApp.ReturnVector(m_ud.m_Xaxis);
            }
            return null;
        }
        public double[] Normal()
        {
            if (OkayToRun(true))
            {
                return FNSApp.ReturnVector(m_ud.m_Normal);
            }
            return null;
        }
        public string PlantFile()
        {
            // An empty or null file name returns null, the same as missing data.
            if (OkayToRun(true) && !string.IsNullOrEmpty(m_ud.m_PlantFileName))
            {
                return m_ud.m_PlantFileName;
            }
            return null;
        }
        public string XMLString()
        {
            string sRetVal = null;
            if (OkayToRun(true))
            {
                // If the plant cannot be rebuilt from the data, the result stays null.
                ArNxtToolkit.MArPlant plant = m_ud.PlantFromUserData(null);
                if (null != plant)
                {
                    sRetVal = plant.ToXMLString(false);
                }
            }
            return sRetVal;
        }
        public string PlantDef()
        {
            string sRetVal = null;
            if (OkayToRun(true))
            {
                ArNxtToolkit.MArPlant plant = m_ud.PlantFromUserData(null);
                // If the plant is missing, or it has no definition, null is returned.
                if (null != plant && null != plant.PlantDef)
                {
                    sRetVal = plant.PlantDef.ToXMLString(false);
                }
            }
            return sRetVal;
        }
    }
}
