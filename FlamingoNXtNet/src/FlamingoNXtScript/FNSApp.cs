using MIROZO.OpenNURBS;

namespace FlamingoNXtScript
{
    /// <summary>
    /// Helpers of the script objects: points and vectors are handed to scripts as x, y, z arrays.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public static class FNSApp
    {
        public static double[] ReturnPoint(IOn3dPoint pt)
        {
            return null == pt ? null : new double[] { pt.x, pt.y, pt.z };
        }

        public static double[] ReturnVector(IOn3dVector v)
        {
            return null == v ? null : new double[] { v.x, v.y, v.z };
        }
    }
}
