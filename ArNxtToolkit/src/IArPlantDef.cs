/*
 * Exposes a plant definition to COM clients through read-only members: texture names, growth shape
 * values for trunks, branches, sub-branches and leaves, integer counts and codes, a thumbnail
 * buffer and XML export. Clients reach each member by its DispId in the 11000 range, with the
 * thumbnail members at 11101 and 11102 and the XML method with the header flag at 11151. Thumbnail
 * is the one member that hands back native memory, together with a length the caller must use with
 * that pointer.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;


namespace ArNxtToolkit
{
    #region IArPlantDef
    /// <summary>
    /// Read-only view of a plant definition's growth, texture and leaf parameters.
    /// </summary>
    [ComVisibleAttribute(true)] 
    public interface IArPlantDef : IArBase
    {
        #region Properties
        /// <summary>
        /// Type is declared as a method, not a property, so late-bound clients must invoke it with
        /// call syntax under DispId 11000 rather than read it as a property.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11000)]
        string Type();
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11001)]
        string LeafTexture
        {
            // The texture properties return names or paths as strings.
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11002)]
        string ShootTexture
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11003)]
        string BarkTexture
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11004)]
        string TrunkTexture
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11005)]
        int Age
        {
            // Age, NumTrunks and NumRoots are ints with no lower bound stated here, so a caller
            // that loops over a count should guard against zero or a negative value.
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11006)]
        int NumTrunks
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11007)]
        int NumRoots
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11008)]
        float TrunkAngle
        {
            // The trunk shape values are plain floats whose units and ranges are not set by this
            // interface.
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11009)]
        float TrunkBending
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11010)]
        float TrunkHorizontal
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11011)]
        float TrunkHeight
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11012)]
        float TrunkAngle0
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11013)]
        float TrunkSpread
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11014)]
        float Bending
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11015)]
        float HorzBending
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11016)]
        float Crookedness
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11017)]
        float Angle
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11018)]
        float FirstBranch
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11019)]
        float Spacing
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11020)]
        float Taper
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11021)]
        float Fullness
        {
            get;
        }
        /// <summary>
        /// Thickness uses DispId 11041 although it sits between 11021 and 11022, so a member's
        /// place in the file says nothing about its ID; keep the number unchanged if the member is
        /// moved.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11041)]
        float Thickness
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11022)]
        float Scale
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11023)]
        float BranchLength
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11024)]
        float Length
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11025)]
        float SubBending
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11026)]
        float SubHorizontal
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11027)]
        float SubSpacing
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11028)]
        float LeafWidth
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11029)]
        float LeafLength
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11030)]
        float LeafSpacing
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11031)]
        int Leaves
        {
            get;
        }
        /// <summary>
        /// Returns a pointer to the thumbnail bytes and writes their byte count into iLength. Copy
        /// the bytes and leave their release to the native side.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11101)]
        IntPtr Thumbnail(ref int iLength);
        /// <summary>
        /// ThumbnailSize is a separate getter, and nothing in these declarations ties its value to
        /// the iLength that Thumbnail writes, so size a copy from the iLength of the same call.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11102)]
        int ThumbnailSize
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11032)]
        int LeafWhorl
        {
            // LeafWhorl, LeafOrientation and Density return raw integer codes or counts whose
            // meanings are defined outside this interface.
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11033)]
        int LeafOrientation
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11034)]
        int Density
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11035)]
        float Neatness
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11036)]
        float ShootHorz
        {
            get;
        }
        /// <summary>
        /// The U1 attribute on bIncludeHeader marshals the flag as a single byte, so a native
        /// implementation must take a one-byte boolean parameter.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(11151)]
        string ToXMLString([MarshalAs(UnmanagedType.U1)] bool bIncludeHeader);
        /// <summary>
        /// This overload has no DispId of its own; because COM has no overloading, type library
        /// export gives it a decorated name such as ToXMLString_2, and late-bound clients reach it
        /// by that name.
        /// </summary>
        [ComVisibleAttribute(true)]
        string ToXMLString();
        #endregion Properties
    }
    #endregion IArPlantDef
}
