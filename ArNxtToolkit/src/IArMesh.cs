/*
 * Exposes a mesh's render switches, its smoothing break angle, a vertex and a face count, and
 * identifiers to COM as read-only getters. Every bool is marshaled as one byte, and every member
 * has a fixed dispatch id in the 80xx range. The interface declares no methods.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ArNxtToolkit
{
    #region IArMesh
    [ComVisibleAttribute(true)] 
    public interface IArMesh :IArBase
    {
        #region Properties
        /// <summary>
        /// Thin, Caustics, Visible, CastsShadows, AlphaChannelOn and CullBackfaces are independent
        /// flags. Nothing here makes one imply another.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(8001)]
        bool Thin
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(8002)]
        bool Caustics
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(8003)]
        bool Visible
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(8004)]
        bool CastsShadows
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(8005)]
        bool AlphaChannelOn
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(8006)]
        bool CullBackfaces
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        /// <summary>
        /// A float. The unit of the angle is not declared in this interface.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(8007)]
        float BreakAngle
        {
            get;
        }
        /// <summary>
        /// The ids jump from 8008 here to 8021 for CastsSkyShadows. A new member may take any id
        /// not already used within this interface, but must not reuse one.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(8008)]
        int NumVerts
        {
            get;
        }
        /// <summary>
        /// CastsSkyShadows and CastsIndirectSunShadows are read separately from CastsShadows. The
        /// interface does not combine them.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(8021)]
        bool CastsSkyShadows
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(8022)]
        bool CastsIndirectSunShadows
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(8023)]
        bool DontReflectSunOrSky
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(8024)]
        int MeshId
        {
            get;
        }
        /// <summary>
        /// FaceCount is read separately from NumVerts. Nothing here guarantees a relation between
        /// the two counts.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(8025)]
        int FaceCount
        {
            get;
        }
        /// <summary>
        /// A raw int. The interface does not cross-check it against the individual bool getters
        /// above.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(8026)]
        int Flags
        {
            get;
        }
        /// <summary>
        /// MeshId and GroupId are both plain ints. No uniqueness is declared for either.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(8027)]
        int GroupId
        {
            get;
        }
        #endregion Properties
        #region Functions
        #endregion
    }
    #endregion IArMesh
}
