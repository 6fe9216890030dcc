/*
 * Allocates a pixel buffer and a 40-byte bitmap info header in native memory, sizing rows from the
 * width and bit depth, and exposes both as raw pointers until Dispose or the finalizer frees them.
 */
using System;
using System.Runtime.InteropServices;

namespace ArNxtToolkit {
    
    /// <summary>
    /// A bottom-up device-independent bitmap in native memory: Type is the bits per pixel (24 or
    /// 32; -1 asks for 32), rows are Linelen bytes, pixels blue, green, red (, alpha).
    /// </summary>
    public class MArDibSection : IArDibSection, System.IDisposable
    {
        private IntPtr m_bits;
        private MAR_DIB_INFO m_info;
        private int m_iType;
        private int m_iWidth;
        private int m_iHeight;
        private int m_iLinelen;

        public unsafe MArDibSection(int iWidth, int iHeight, int iBits) {
            // Any request other than 24 bits, including -1, yields 32.
            m_iType = iBits == 24 ? 24 : 32;
            m_iWidth = Math.Max(0, iWidth);
            m_iHeight = Math.Max(0, iHeight);
            // Each row is padded up to a multiple of 4 bytes: width 5 at 24 bits gives 15 bytes,
            // plus 3 is 18, masked down to 16.
            m_iLinelen = (m_iWidth * (m_iType / 8) + 3) & ~3;
            // At least 1 byte is requested, so a zero width or height still gets a buffer.
            m_bits = (IntPtr)NativeMethods.OperatorNew((uint)Math.Max(1, m_iLinelen * m_iHeight));
            // BITMAPINFOHEADER: size, width, height (positive = bottom-up), planes, bit count.
            m_info.m_header = (IntPtr)NativeMethods.OperatorNew(40u);
            int* h = (int*)m_info.m_header;
            h[0] = 40;
            h[1] = m_iWidth;
            h[2] = m_iHeight;
            // Planes and bit count are two 16-bit fields sharing one int: planes 1 in the low
            // half, the bit depth in the high half.
            h[3] = 1 | (m_iType << 16);
        }

        public int Type { get { return m_iType; } }

        public int Width { get { return m_iWidth; } }

        public int Height { get { return m_iHeight; } }

        public int Linelen { get { return m_iLinelen; } }

        public IntPtr hDibSection { get { return m_bits; } }

        public IntPtr Bits { get { return m_bits; } }

        public MAR_DIB_INFO DibInfo { get { return m_info; } }

        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            NativeMethods.OperatorDelete((void*)m_bits);
            NativeMethods.OperatorDelete((void*)m_info.m_header);
            m_bits = IntPtr.Zero;
            m_info.m_header = IntPtr.Zero;
        }

        public void Dispose() {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        ~MArDibSection() {
            this.Dispose(false);
        }
    }
}
