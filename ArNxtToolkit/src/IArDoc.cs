/*
 * Exposes a document's scene settings to COM as read-only values: lighting, sun, sky and
 * ground-plane switches and numbers, background data read per selector, scene counts, and XML
 * export. Nothing here sets a value. Callers read properties directly, and pass a selector such as
 * iWhich to each background Get method. Most members carry an explicit dispatch id, so late-bound
 * callers reach them by a fixed number. Every bool result, and the bool argument of ToXMLString,
 * is marshaled as a single byte.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ArNxtToolkit
{
    #region IArDoc
    /// <summary>
    /// ComVisible on the interface makes the type visible to COM. The per-member ComVisible
    /// attributes repeat this. Setting any one of them to false would hide only that member from
    /// COM callers.
    /// </summary>
    [ComVisibleAttribute(true)] 
    public interface IArDoc : IArBase
    {
        #region Properties
        /// <summary>property <c>Sun</c> exposes an MArSun object 
        /// that contains access to all the Sun settings.</summary>
        [ComVisibleAttribute(true)]  
        [System.Runtime.InteropServices.DispId(3001)]
        MArSun Sun
        {
            get;
        }
        /// <summary>
        /// DispId fixes the number a late-bound caller uses for this getter. Changing it breaks any
        /// client that bound to the old number. Dispatch ids only have to be unique within one
        /// interface, so other interfaces may reuse the 30xx range.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(3002)] 
        bool IndirectLightingOn
        {
            // MarshalAs U1 sends the bool across COM as one byte instead of the default interop
            // bool form. Both sides must agree on that width, so every bool getter added to this
            // interface needs the same attribute.
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        /// <summary>
        /// Returned as a plain int. This interface places no bound on it, so any limit on the
        /// bounce count is up to the implementer.
        /// </summary>
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(3003)]
        int NumIndirectBounces
        {
            get;
        }
        [ComVisibleAttribute(true)]
        [System.Runtime.InteropServices.DispId(3004)]
        bool SunOn
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [ComVisibleAttribute(true)] 
        [System.Runtime.InteropServices.DispId(3005)]
        bool SkyOn
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [ComVisibleAttribute(true)] 
        [System.Runtime.InteropServices.DispId(3006)]
        bool SkyStudioOn
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        /// <summary>
        /// Declared before SkyVisibilityOn even though its id, 3008, is higher. Dispatch callers go
        /// by the id. Callers bound through the interface's vtable go by declaration order, so
        /// swapping or inserting members here changes their slots.
        /// </summary>
        [ComVisibleAttribute(true)] 
        [System.Runtime.InteropServices.DispId(3008)]
        bool LuminairesOn
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [ComVisibleAttribute(true)] 
        [System.Runtime.InteropServices.DispId(3007)]
        bool SkyVisibilityOn
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [ComVisibleAttribute(true)] 
        [System.Runtime.InteropServices.DispId(3009)]
        bool SkyReflectedOn
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [ComVisibleAttribute(true)] 
        [System.Runtime.InteropServices.DispId(3010)]
        bool SoftShadowsOn
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [ComVisibleAttribute(true)] 
        [System.Runtime.InteropServices.DispId(3011)]
        bool BlurryReflectionsOn
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [ComVisibleAttribute(true)] 
        [System.Runtime.InteropServices.DispId(3012)]
        bool ShadowsOff
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [ComVisibleAttribute(true)] 
        [System.Runtime.InteropServices.DispId(3013)]
        bool CustomVisibleSkyOn
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [ComVisibleAttribute(true)] 
        [System.Runtime.InteropServices.DispId(3014)]
        bool CustomReflectedSkyOn
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [ComVisibleAttribute(true)] 
        [System.Runtime.InteropServices.DispId(3015)]
        bool CustomRefractedSkyOn
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        /// <summary>
        /// RefractiveBounces, ReflectiveBounces and LightsPerPass are separate int getters. None of
        /// them is derived from NumIndirectBounces.
        /// </summary>
        [ComVisibleAttribute(true)] 
        [System.Runtime.InteropServices.DispId(3016)]
        int RefractiveBounces
        {
            get;
        }
        [ComVisibleAttribute(true)] 
        [System.Runtime.InteropServices.DispId(3017)]
        int ReflectiveBounces
        {
            get;
        }
        [ComVisibleAttribute(true)] 
        [System.Runtime.InteropServices.DispId(3018)]
        int LightsPerPass
        {
            get;
        }
        /// <summary>
        /// A bare int code. No enum in this interface names its values, so callers compare against
        /// the implementer's numbers.
        /// </summary>
        [ComVisibleAttribute(true)] 
        [System.Runtime.InteropServices.DispId(3019)]
        int SkyType
        {
            get;
        }
        /// <summary>
        /// The HDR file name, rotation and intensity are read as three separate getters. The
        /// Bg-prefixed methods below return the per-background equivalents for a given iWhich.
        /// </summary>
        [ComVisibleAttribute(true)] 
        [System.Runtime.InteropServices.DispId(3020)]
        string HdrFilename
        {
            get;
        }
        [ComVisibleAttribute(true)] 
        [System.Runtime.InteropServices.DispId(3021)]
        float HdrRotation
        {
            get;
        }
        [ComVisibleAttribute(true)] 
        [System.Runtime.InteropServices.DispId(3022)]
        float SkyIntensity
        {
            get;
        }
        [ComVisibleAttribute(true)] 
        [System.Runtime.InteropServices.DispId(3023)]
        float HdrIntensity
        {
            get;
        }
        /// <summary>
        /// AmbientType is another bare int code. AmbientMultiplier, which follows, is a float that
        /// is read independently of it.
        /// </summary>
        [ComVisibleAttribute(true)] 
        [System.Runtime.InteropServices.DispId(3024)]
        int AmbientType
        {
            get;
        }
        [ComVisibleAttribute(true)] 
        [System.Runtime.InteropServices.DispId(3025)]
        float AmbientMultiplier
        {
            get;
        }
        /// <summary>
        /// Season is a bare int code with no named values declared here.
        /// </summary>
        [ComVisibleAttribute(true)] 
        [System.Runtime.InteropServices.DispId(3032)]
        int Season
        {
            get;
        }
        [ComVisibleAttribute(true)] 
        [System.Runtime.InteropServices.DispId(3036)]
        bool GroundPlaneEnabled
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        /// <summary>
        /// GroundPlaneMaterial is an int code, not a material object.
        /// </summary>
        [ComVisibleAttribute(true)] 
        [System.Runtime.InteropServices.DispId(3037)]
        int GroundPlaneMaterial
        {
            get;
        }
        [ComVisibleAttribute(true)] 
        [System.Runtime.InteropServices.DispId(3038)]
        float GroundPlaneElevation
        {
            get;
        }
        [ComVisibleAttribute(true)] 
        [System.Runtime.InteropServices.DispId(3039)]
        bool GroundPlaneAlpha
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        /// <summary>
        /// None of the background methods from here to GetBgHdrMirrored carries a DispId. Their
        /// dispatch ids are assigned automatically and can change when the interface's member list
        /// changes.
        /// </summary>
        [ComVisibleAttribute(true)] 
        int GetBackgroundType(int iWhich);
        [ComVisibleAttribute(true)] 
        float GetBgMultiplier(int iWhich);
        /// <summary>
        /// Returns its result through the ref color argument rather than as a return value. C#
        /// requires the caller's variable to be assigned before the call, and the implementation
        /// writes the result into it. Index selects an entry within the background chosen by
        /// iWhich.
        /// </summary>
        [ComVisibleAttribute(true)] 
        void GetBackgroundColor(ref ArNxtColor color, int Index, int iWhich);
        /// <summary>
        /// Takes its selector under the name kWhich. It sits in the same single int position as
        /// iWhich in the other background getters.
        /// </summary>
        [ComVisibleAttribute(true)] 
        int GetBackgroundColorType(int kWhich);
        /// <summary>
        /// Takes Index and iWhich in the same order as the last two parameters of
        /// GetBackgroundColor.
        /// </summary>
        [ComVisibleAttribute(true)] 
        float GetGradientAngle(int Index, int iWhich);
        [ComVisibleAttribute(true)] 
        string GetBackgroundImage(int iWhich);
        [ComVisibleAttribute(true)] 
        int GetBackgroundProjection(int kWhich);
        /// <summary>
        /// The only image getter that takes an extra index, iIndex, before iWhich. The rotation,
        /// scale and offset getters take iWhich alone.
        /// </summary>
        [ComVisibleAttribute(true)] 
        float GetBgImageAngle(int iIndex, int iWhich);
        [ComVisibleAttribute(true)] 
        float GetBgImageRotation(int iWhich);
        /// <summary>
        /// Scale and offset are read per axis, so a full image transform for one background takes
        /// four calls with the same iWhich.
        /// </summary>
        [ComVisibleAttribute(true)] 
        float GetBgImageXScale(int iWhich);
        [ComVisibleAttribute(true)] 
        float GetBgImageYScale(int iWhich);
        [ComVisibleAttribute(true)] 
        float GetBgImageXOffset(int iWhich);
        [ComVisibleAttribute(true)] 
        float GetBgImageYOffset(int iWhich);
        [ComVisibleAttribute(true)] 
        string GetBgHdrFilename(int iWhich);
        [ComVisibleAttribute(true)] 
        float GetBgHdrRotation(int iWhich);
        [ComVisibleAttribute(true)] 
        float GetBgHdrIntensity(int iWhich);
        /// <summary>
        /// Here U1 applies to the method's return value, because this bool is a method result
        /// rather than a property getter.
        /// </summary>
        [ComVisibleAttribute(true)] 
        [return: MarshalAs(UnmanagedType.U1)]
        bool GetBgHdrMirrored(int iWhich);
        /// <summary>
        /// A 64-bit count, unlike the int statistics that follow. Callers must store it in a 64-bit
        /// variable, because narrowing it to int goes wrong once the value passes 2,147,483,647.
        /// </summary>
        [ComVisibleAttribute(true)] 
        [System.Runtime.InteropServices.DispId(3065)]
        long RaysCast
        {
            get;
        }
        /// <summary>
        /// NumMeshes, NumPrims, NumFaces and NumApparentFaces are independent 32-bit counts. The
        /// interface does not relate them to one another.
        /// </summary>
        [ComVisibleAttribute(true)] 
        [System.Runtime.InteropServices.DispId(3066)]
        int NumMeshes
        {
            get;
        }
        [ComVisibleAttribute(true)] 
        [System.Runtime.InteropServices.DispId(3067)]
        int NumPrims
        {
            get;
        }
        [ComVisibleAttribute(true)] 
        [System.Runtime.InteropServices.DispId(3068)]
        int NumFaces
        {
            get;
        }
        [ComVisibleAttribute(true)] 
        [System.Runtime.InteropServices.DispId(3069)]
        int NumApparentFaces
        {
            get;
        }
        /// <summary>
        /// Presets is returned as an int. No constants for it are declared here.
        /// </summary>
        [ComVisibleAttribute(true)] 
        [System.Runtime.InteropServices.DispId(3070)]
        int Presets
        {
            get;
        }
        [ComVisibleAttribute(true)] 
        [System.Runtime.InteropServices.DispId(3071)]
        bool AutoDaylightPortalsOn
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        [ComVisibleAttribute(true)] 
        [System.Runtime.InteropServices.DispId(3100)]
        float ColorBleed
        {
            get;
        }
        /// <summary>
        /// A method that takes kWhich, even though it sits in the Properties region. Unlike the
        /// other background getters, it has a fixed dispatch id, 3101.
        /// </summary>
        [ComVisibleAttribute(true)] 
        [System.Runtime.InteropServices.DispId(3101)]
        float GetBgHdrSaturation(int kWhich);
        #endregion Properties
        #region Functions

        //-------------------------------
        /// <summary>
        /// Returns XML description for this Doc
        /// </summary>
        [ComVisibleAttribute(true)]
        string ToXMLString([MarshalAs(UnmanagedType.U1)] bool bIncludeHeader);
        /// <summary>
        /// Parameterless overload of the bool version above. COM has no overloading, so
        /// type-library export gives one of the two a decorated name, and late-bound callers must
        /// use that exported name. Neither overload carries a DispId.
        /// </summary>
        [ComVisibleAttribute(true)]
        string ToXMLString();
        #endregion Functions
    }
    #endregion IArDoc
}
