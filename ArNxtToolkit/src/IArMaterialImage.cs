/*
 * Describes, as a COM-visible interface extending IArBase, the read-only settings of one material
 * image: its weights, tiling, rotation and offsets, and a set of bool flags for which material
 * channels it drives. Every member is a getter, so callers can read values but cannot change them
 * through this interface. Each DispId is the number that late-bound clients call the member by.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ArNxtToolkit
{
    #region IArMaterialImage
    /// <summary>
    /// Read-only settings for one image slot of a material.
    /// </summary>
    [ComVisibleAttribute(true)] 
    public interface IArMaterialImage : IArBase
    {
        #region Properties
        /// <summary>
        /// Strength and Bump are the weights the image applies.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(14001)]
        float Strength
        {
            // The interface declares no bound for Strength or Bump, so a client should not assume
            // a range such as 0 to 1.
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(14002)]
        float Bump
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(14003)]
        float TileX
        {
            // TileX and TileY are separate floats read one at a time, so a client that needs both
            // makes two calls, and each is a separate dispatch when bound late.
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(14004)]
        float TileY
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(14005)]
        bool MirrorTilesOn
        {
            // U1 marshals this flag as one byte, so the native getter must return a one-byte
            // boolean; the same attribute recurs on every bool getter below.
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(14006)]
        float Rotation
        {
            // The unit of Rotation is not fixed by this declaration, so check how the native side
            // stores it before converting.
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(14007)]
        float OffsetX
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(14008)]
        float OffsetY
        {
            get;
        }
        /// <summary>
        /// The Channel flags choose which material properties this image drives. Any combination
        /// may be on.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(14009)]
        bool BaseColorChannelOn
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(14010)]
        bool HighlightColorChannelOn
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(14011)]
        bool HighlightIntensityChannelOn
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(14012)]
        bool HighlightShininessChannelOn
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(14013)]
        bool HighlightShininessYChannelOn
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(14014)]
        bool TransparencyChannelOn
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(14015)]
        bool TranslucencyChannelOn
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(14016)]
        bool AttenuationChannelOn
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        /// <summary>
        /// TransparencyColorChannelOn has DispId 14019 though it is declared before
        /// InvertedChannels (14017) and LockAspectRatio (14018), so the IDs do not follow
        /// declaration order; a new member needs an unused number such as 14020, not the next one
        /// in file order.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(14019)]
        bool TransparencyColorChannelOn
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        /// <summary>
        /// InvertedChannels applies to the channels that are switched on.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(14017)]
        bool InvertedChannels
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        /// <summary>
        /// With LockAspectRatio set, TileX and TileY are expected to move together.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(14018)]
        bool LockAspectRatio
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        #endregion Properties
    }
    #endregion IArMaterialImage
}
