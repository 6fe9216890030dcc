/*
 * Exposes a plant mesh to COM. It gives counts of vertices, faces and nodes, an instance and an
 * order value, indexed readers for single vertices, faces and nodes, and a color and a texture
 * code. Each member has a fixed dispatch id in the 130xx range.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ArNxtToolkit
{
    #region IArPlantMesh
    [ComVisibleAttribute(true)] 
    public interface IArPlantMesh : IArBase
    {
        #region Properties
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(13001)]
        int Instance
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(13002)]
        int NumVerts
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(13003)]
        int NumFaces
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(13004)]
        int NumNodes
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(13005)]
        int Order
        {
            get;
        }
        /// <summary>
        /// Returns five values at once through ref parameters: position, normal, u and v. C#
        /// requires all five caller variables to be assigned before the call. No range for iIndex
        /// is declared, though NumVerts gives the vertex count.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(13006)]
        void Vert(int iIndex, ref ArNxt3fPoint pt, ref ArNxt3fVector n, ref float u, ref float v);
        /// <summary>
        /// Returns a face's three ints by value as an ArNxt3i, unlike Vert and Node, which return
        /// through ref. No range for iIndex is declared, though NumFaces gives the face count.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(13007)]
        ArNxt3i Face(int iIndex);
        /// <summary>
        /// Node iIndex reports its point, axes, radius and v through ref into the caller's
        /// variables.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(13008)]
        void Node(int iIndex, ref ArNxt3fPoint pt,
           ref ArNxt3fVector _X,
           ref ArNxt3fVector _Y,
           ref ArNxt3fVector _Z,
           ref float r, ref float v);
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(13009)]
        ArNxtColor Color
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(13010)]
        int Texture
        {
            get;
        }
        #endregion Properties
    }
    #endregion IArPlantMesh
}
