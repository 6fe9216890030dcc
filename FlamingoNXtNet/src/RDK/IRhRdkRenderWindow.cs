using System;
using System.Runtime.InteropServices;
namespace FlamingoNXtNet.RDK
{
    #region Flamingo nXt native IRhRdkRenderWindow class
    /// <summary>
    /// Holds channel GUIDs that RDKImage matches against when it resolves buffer types.
    /// </summary>
    public class IRhRdkRenderWindow
    {
        /// <summary>
        /// These GUIDs identify channels shared with the host renderer, so their values must stay
        /// exactly as they are. Each channel has its own GUID.
        /// </summary>
        public static class Channel
        {
            /// <summary>Red Pixel Channel.</summary>
            public static readonly Guid Red = new Guid("eaf004cd-3ca0-4be8-9cc1-725c68f71860");

            /// <summary>Green Pixel Channel.</summary>
            public static readonly Guid Green = new Guid("9b32be98-c5d7-4d52-bcd0-eb9d132749a1");

            /// <summary>Blue Pixel Channel.</summary>
            public static readonly Guid Blue = new Guid("426371e3-e9e0-4ae0-ad2a-9ce242f52176");

            /// <summary>Alpha Channel.</summary>
            public static readonly Guid Alpha = new Guid("e162ca0d-0910-4f87-aede-30881e817483");

            /// <summary>All color components.</summary>
            public static readonly Guid RGBA = new Guid("e626eda7-dcd3-4b95-8f14-8f2b44934217");

            /// <summary>Computed Red Luminance Channel.</summary>
            public static readonly Guid LuminanceRed = new Guid("5b79c5d2-aafe-4ef6-92c7-21cd8d423cd7");

            /// <summary>Computed Green Luminance Channel.</summary>
            public static readonly Guid LuminanceGreen = new Guid("40265210-8a80-41c5-bbf1-987fcee18f60");

            /// <summary>Computer Blue Luminance Channel.</summary>
            public static readonly Guid LuminanceBlue = new Guid("db0f49f9-ee0a-4dd0-93ee-616e77ad9d3f");

            /// <summary>Computed Red Background Luminance Channel.</summary>
            public static readonly Guid BackgroundLuminanceRed = new Guid("555dcd66-3a12-4fb4-92e8-63b1ba7aa5cf");

            /// <summary>Computed Green Background Luminance Channel.</summary>
            public static readonly Guid BackgroundLuminanceGreen = new Guid("79286af7-a4af-4185-91f1-875a54cd5ecc");

            /// <summary>Computed Blue Background Luminance Channel.</summary>
            public static readonly Guid BackgroundLuminanceBlue = new Guid("fc881b41-45ed-436d-a013-6790d9a75ea1");

            /// <summary>Distance from camera channel.</summary>
            public static readonly Guid DistanceFromCamera = new Guid("b752ce0b-c219-4bdd-b134-26425e1c4331");

            /// <summary>Material type and index IDs. Requires channel idx.</summary>
            public static readonly Guid MaterialIds = new Guid("4847b3f1-ec7c-4284-9a2a-b03b6598afe0");

            /// <summary>A unique object id per object instance.</summary>
            public static readonly Guid ObjectIds = new Guid("6c366b36-8e8f-4ca1-9794-6987bf4294a0");

            /// <summary>Wireframe.</summary>
            public static readonly Guid Wireframe = new Guid("f66a5794-b4d3-4b5d-a45c-983ba84e80f2");

            /// <summary>Normal X.</summary>
            public static readonly Guid NormalX = new Guid("d6c33bde-785a-46f7-8c67-b55091fe902a");

            /// <summary>Normal Y.</summary>
            public static readonly Guid NormalY = new Guid("53a2aa50-2308-4e20-b0dc-f1939e307782");

            /// <summary>Normal Z.</summary>
            public static readonly Guid NormalZ = new Guid("6092caef-8848-464f-a910-b2a9e2aaa7d8");
        }
    }
    #endregion


}
