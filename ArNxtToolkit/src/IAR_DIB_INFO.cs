/*
 * Exposes two native pointers, one to a header and one to colors.
 */
using System;

namespace ArNxtToolkit
{
    public interface IAR_DIB_INFO
    {
        IntPtr Header { get; }

        IntPtr Colors { get; }
    }
}
