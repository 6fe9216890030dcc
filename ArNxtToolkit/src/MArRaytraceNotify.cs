/*
 * Holds the four values of one raytrace notification. MArView builds one per callback and hands
 * the same instance to each subscribed handler, and only CopyFrom changes it after construction.
 */
using System;

namespace ArNxtToolkit {
    
    /// <summary>
    /// One raytrace notification: what happened (Action, an EActionType value), the milliseconds
    /// since the raytrace started, the pass and the last finished scanline.
    /// </summary>
    public class MArRaytraceNotify : IArRaytraceNotify
    {
        /// <summary>
        /// The members take the native notification constants, so casting Action to EActionType
        /// matches what the engine reported.
        /// </summary>
        public enum EActionType {
            eProgress = NativeMethods.kNotifyProgress,
            eCompletedPass = NativeMethods.kNotifyCompletedPass
        }

        private int m_iAction;
        private uint m_uElapsed;
        private int m_iPass;
        private int m_iScanline;

        public MArRaytraceNotify() {
        }

        internal MArRaytraceNotify(int iAction, uint uElapsed, int iPass, int iScanline) {
            m_iAction = iAction;
            m_uElapsed = uElapsed;
            m_iPass = iPass;
            m_iScanline = iScanline;
        }

        /// <summary>
        /// A null source is ignored and leaves every field unchanged.
        /// </summary>
        public void CopyFrom(MArRaytraceNotify src) {
            if (src == null) {
                return;
            }
            m_iAction = src.m_iAction;
            m_uElapsed = src.m_uElapsed;
            m_iPass = src.m_iPass;
            m_iScanline = src.m_iScanline;
        }

        public int Action { get { return m_iAction; } }

        public uint Elapsed { get { return m_uElapsed; } }

        public int Pass { get { return m_iPass; } }

        public int Scanline { get { return m_iScanline; } }
    }
}
