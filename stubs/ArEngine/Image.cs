// Stand-in for the native render engine (001's wrappers): image maps loaded from files.
using System;
using System.Drawing;
using System.IO;

namespace ArNxtToolkit
{
    public static unsafe partial class NativeMethods
    {
        /// <summary>Loads the image file's size; the map keeps the path as Name and the file name as MapName.</summary>
        public static int ArImage_Init(CArObject* p, string path)
        {
            ArBag b = ArHeap.BagOf(p);
            b["Name"] = path ?? "";
            b["MapName"] = path == null ? "" : Path.GetFileName(path);
            b.Set("IsLoaded", 0);
            try
            {
                using (var bmp = new Bitmap(path))
                {
                    b.Set("Width", bmp.Width);
                    b.Set("Height", bmp.Height);
                }
            }
            catch (Exception) { return 0; }
            b.Set("IsLoaded", 1);
            return 1;
        }

        /// <summary>The brightness (0..1) of the map's pixel x, y; 0 outside it or when it cannot be read.</summary>
        public static float ArImage_PixelMask(CArObject* p, int x, int y)
        {
            try
            {
                using (var bmp = new Bitmap(ArHeap.BagOf(p).S("Name")))
                {
                    if (x < 0 || y < 0 || x >= bmp.Width || y >= bmp.Height) return 0f;
                    return bmp.GetPixel(x, y).GetBrightness();
                }
            }
            catch (Exception) { return 0f; }
        }
    }
}
