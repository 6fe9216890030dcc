/*
 * Extends IArBase with read-only bitmap data: type, width, height, line length, handle and bits
 * pointers, and DIB info.
 */
using System;

namespace ArNxtToolkit
{
    public interface IArDibSection : IArBase
    {
        int Type { get; }

        int Width { get; }

        int Height { get; }

        int Linelen { get; }

        IntPtr hDibSection { get; }

        IntPtr Bits { get; }

        MAR_DIB_INFO DibInfo { get; }
    }
}
