/*
 * Exposes a plant's age, its definition object and a topiary flag to COM. It also provides XML
 * export through two ToXMLString overloads, with bools marshaled as one byte.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ArNxtToolkit
{
    #region IArPlant
    [ComVisibleAttribute(true)] 
    public interface IArPlant : IArBase
    {
        #region Properties
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(10001)]
        int Age
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(10002)]
        MArPlantDef PlantDef
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(10003)]
        bool Topiary
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        /// <summary>
        /// Only this overload has a fixed dispatch id, 10109. COM has no overloading, so the
        /// parameterless one below is exported under a decorated name.
        /// </summary>
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(10109)]
        string ToXMLString([MarshalAs(UnmanagedType.U1)] bool bIncludeHeader);
        [ComVisibleAttribute(true)]
        string ToXMLString();
        #endregion Properties

    }
    #endregion IArPlant
}
