/*
 * Lazily reads four 32x32 bitmaps from the assembly's embedded resources, caching each in its own
 * static field the first time its property is read.
 */
using System.Drawing;
using System.IO;

namespace FlamingoNXtNet.Properties
{
  /// <summary>
  /// The plug-in's images, read once from the embedded PNG files under res/ (the lock icons are
  /// blank placeholders).
  /// </summary>
  internal static class Resources
  {
    static Bitmap s_Locked, s_LockedDisabled, s_UnLocked, s_UnLockedDisabled;

    internal static Bitmap Locked32x32 { get { return Load(ref s_Locked, "Locked32x32.png"); } }
    internal static Bitmap LockedDisabled32x32 { get { return Load(ref s_LockedDisabled, "LockedDisabled32x32.png"); } }
    internal static Bitmap UnLocked32x32 { get { return Load(ref s_UnLocked, "UnLocked32x32.png"); } }
    internal static Bitmap UnLockedDisabled32x32 { get { return Load(ref s_UnLockedDisabled, "UnLockedDisabled32x32.png"); } }

    /// <summary>
    /// The cache field is passed by ref, so this one helper fills whichever field the calling
    /// property names; later calls return that same Bitmap.
    /// </summary>
    static Bitmap Load(ref Bitmap bitmap, string name)
    {
      // The bitmap is copied so the stream can be disposed, since a bitmap read from a stream
      // needs that stream to stay open.
      if (bitmap == null)
        using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("FlamingoNXtNet.res." + name))
        using (Bitmap read = new Bitmap(stream))
          bitmap = new Bitmap(read);
      return bitmap;
    }
  }
}
