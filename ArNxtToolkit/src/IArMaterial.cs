/*
 * Exposes a material definition to COM as read-only values. These cover its name and leaf flag,
 * highlight and shininess settings, optical floats, and colors. They also include indexed
 * image-slot queries, five surface effects, node parameters, a blend image, a thumbnail buffer,
 * preview settings, and XML export. Bool getters and bool method results are marshaled as one
 * byte. Every member except the parameterless ToXMLString has a fixed dispatch id, so the ids, not
 * the declaration order, identify members to late-bound callers.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ArNxtToolkit
{
    #region IArMaterial
    [ComVisibleAttribute(true)] 
    public interface IArMaterial : IArBase
    {
        #region Properties
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(4001)]
        string Name
        {
            get;
        }
        /// <summary>
        /// The interface does not say which other members are meaningful for either value of
        /// IsLeaf. Every getter stays callable either way.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(4002)]
        bool IsLeaf
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        /// <summary>
        /// HighlightType is a bare int code. HighlightIntensity and HighlightColor are read
        /// separately from it.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(4003)]
        int HighlightType
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(4004)]
        float HighlightIntensity
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(4005)]
        float Shininess
        {
            get;
        }
        /// <summary>
        /// ShininessY is read apart from its switch ShininessYOn (id 4013). The float alone gives
        /// no sign of whether it is switched on.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(4006)]
        float ShininessY
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(4007)]
        float Fresnel
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(4008)]
        float Transparency
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(4009)]
        float Translucency
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(4010)]
        float Attenuation
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(4011)]
        float Dispersion
        {
            get;
        }
        /// <summary>
        /// Ids 4018 and 4019 are declared between 4011 and 4012. For vtable-bound callers the
        /// declaration order, not the id order, sets slot positions, so these members must stay
        /// where they are.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(4018)]
        float DispSaturation
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(4019)]
        float Brilliance
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(4012)]
        float IndexOfRefraction
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(4013)]
        bool ShininessYOn
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        /// <summary>
        /// Color and HighlightColor are returned by value as ArNxtColor.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(4014)]
        ArNxtColor Color
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(4015)]
        ArNxtColor HighlightColor
        {
            get;
        }

        /// <summary>
        /// The image-slot methods from here to MirrorTilesOn all take the same iIndex. None of them
        /// declares a valid range, so what an out-of-range index yields is left to the implementer.
        /// ImageExists answers for the same index the others take.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(4101)]
        MArMaterialImage GetImage(int iIndex);
        /// <summary>
        /// U1 is applied to the method's return value, because this bool is a method result rather
        /// than a property getter.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(4102)]
        [return: MarshalAs(UnmanagedType.U1)]
        bool ImageExists(int iIndex);
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(4103)]
        string ImageName(int iIndex);
        /// <summary>
        /// Tiling is read one axis at a time, so one slot's tile pair needs TileX and TileY called
        /// with the same iIndex.
        /// </summary>
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4104)]
        float TileX(int iIndex);
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4105)]
        float TileY(int iIndex);
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4106)]
        [return: MarshalAs(UnmanagedType.U1)]
        bool MirrorTilesOn(int iIndex);
        /// <summary>
        /// Starts five surface effects that share one layout: a one-byte On flag, then a Strength
        /// float, then scale values. Sandpaper, Rubble, Wrinkled and Marbled each end with a single
        /// Scale. Ids run consecutively from 4020 to 4036.
        /// </summary>
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4020)]
        bool SandpaperOn
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4021)]
        float SandpaperStrength
        {
            get;
        }
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4022)]
        float SandpaperScale
        {
            get;
        }
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4023)]
        bool RubbleOn
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4024)]
        float RubbleStrength
        {
            get;
        }
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4025)]
        float RubbleScale
        {
            get;
        }
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4026)]
        bool WrinkledOn
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4027)]
        float WrinkledStrength
        {
            get;
        }
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4028)]
        float WrinkledScale
        {
            get;
        }
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4029)]
        bool MarbledOn
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4030)]
        float MarbledStrength
        {
            get;
        }
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4031)]
        float MarbledScale
        {
            get;
        }
        /// <summary>
        /// Pyramid extends the shared pattern. After On and Strength it has a Rotation and separate
        /// X and Y scales instead of one Scale.
        /// </summary>
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4032)]
        bool PyramidOn
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4033)]
        float PyramidStrength
        {
            get;
        }
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4034)]
        float PyramidRotation
        {
            get;
        }
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4035)]
        float PyramidScaleX
        {
            get;
        }
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4036)]
        float PyramidScaleY
        {
            get;
        }
        /// <summary>
        /// NodeType is a bare int code with no enum declared here.
        /// </summary>
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4037)]
        int NodeType
        {
            get;
        }
        /// <summary>
        /// Weight and WeightY are separate floats, like Scale and ScaleY below. Nothing here makes
        /// the Y value fall back to the X value.
        /// </summary>
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4038)]
        float Weight
        {
            get;
        }
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4039)]
        float WeightY
        {
            get;
        }
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4040)]
        float Turbulence
        {
            get;
        }
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4041)]
        float Blend
        {
            get;
        }
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4042)]
        float Scale
        {
            get;
        }
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4043)]
        float ScaleY
        {
            get;
        }
        /// <summary>
        /// A method that takes n, unlike the surrounding property getters, so one call returns one
        /// angle. No range for n is declared. Its id, 4200, lies outside the 40xx run of its
        /// neighbours.
        /// </summary>
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4200)]
        float Angle(int n);
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4045)]
        float Offset
        {
            get;
        }
        /// <summary>
        /// VaryOrigin is a point and VaryColor an ArNxtColor. Both are returned by value.
        /// </summary>
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4046)]
        ArNxt3fPoint VaryOrigin
        {
            get;
        }
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4047)]
        ArNxtColor VaryColor
        {
            get;
        }
        /// <summary>
        /// Veneer is a bare int code.
        /// </summary>
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4048)]
        int Veneer
        {
            get;
        }
        /// <summary>
        /// A parameterless method rather than a property, and it returns an MArImageMap. The four
        /// Blend flags that follow are plain one-byte bool getters.
        /// </summary>
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4302)]
        MArImageMap BlendImage();
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4055)]
        bool BlendUseImage
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4056)]
        bool BlendUseAlpha
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4057)]
        bool BlendReverseImage
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4058)]
        bool BlendMirrorTiles
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        /// <summary>
        /// Returns a raw IntPtr and reports the buffer length through the ref iLength. A managed
        /// caller copies the bytes out, for example Marshal.Copy(ptr, buffer, 0, iLength), and must
        /// not read past iLength.
        /// </summary>
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4059)]
        IntPtr Thumbnail(ref int iLength);
        /// <summary>
        /// A separate int getter. This interface does not tie it to the iLength that Thumbnail
        /// reports.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(4151)]
        int ThumbnailSize
        {
            get;
        }
        /// <summary>
        /// PtrPath and PtrLevel are uint, which is 32 bits on every platform. A caller mapping them
        /// to signed ints must handle values above 2,147,483,647.
        /// </summary>
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4060)]
        uint PtrPath
        {
            get;
        }
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4061)]
        uint PtrLevel
        {
            get;
        }
        /// <summary>
        /// PreviewGeometry is an int code and PreviewScale a float. Both are read independently.
        /// </summary>
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4062)]
        int PreviewGeometry
        {
            get;
        }
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4063)]
        float PreviewScale
        {
            get;
        }
        /// <summary>
        /// Template is a bare int code.
        /// </summary>
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4064)]
        int Template
        {
            get;
        }
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(4065)]
        bool Glossy
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        /// <summary>
        /// Only this overload has a fixed dispatch id, 4111. bIncludeHeader crosses COM as one
        /// byte.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(4111)]
        string ToXMLString([MarshalAs(UnmanagedType.U1)] bool bIncludeHeader);
        /// <summary>
        /// COM has no overloading, so one of the two ToXMLString methods is exported under a
        /// decorated name. This one has no fixed dispatch id.
        /// </summary>
        [ComVisibleAttribute(true)]  
        string ToXMLString();
        #endregion Properties

    }
    #endregion IArMaterial
}
