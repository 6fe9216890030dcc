using System;
using System.Drawing;
using System.IO;

namespace MIROZO.WinForms.Properties
{
    /// <summary>
    /// The library's images, read once from the embedded PNG files under res/ (the maps are
    /// blank 2:1 placeholders).
    /// </summary>
    internal static class Resources
    {
        static Bitmap s_WorldMap, s_WorldMapNight, s_PanelUp, s_PanelDown;

        internal static Bitmap world_map { get { return Load(ref s_WorldMap, "world_map.png"); } }

        internal static Bitmap wold_map_night { get { return Load(ref s_WorldMapNight, "wold_map_night.png"); } }

        internal static Bitmap PanelUp { get { return Load(ref s_PanelUp, "PanelUp.png"); } }

        internal static Bitmap PanelDown { get { return Load(ref s_PanelDown, "PanelDown.png"); } }

        static Bitmap Load(ref Bitmap bitmap, string name)
        {
            if (bitmap == null)
            {
                using (Stream stream = RMAUI_Util.GetEmbeddedResourceStream("res." + name))
                {
                    // Copied, because a bitmap read from a stream needs the stream kept open.
                    if (stream != null)
                        using (Bitmap read = new Bitmap(stream))
                            bitmap = new Bitmap(read);
                }
            }
            return bitmap;
        }
    }
}
