using System;
using System.Runtime.InteropServices;
using MIROZO;

// Native name   : ArSun
namespace ArNxtToolkit {
    
    /// <summary>
    /// Managed wrapper over a document's native sun. Date is the zero-based day of the year, Time
    /// the local clock minutes, Azimuth and Altitude radians. Bit 0 of Flags selects manual
    /// placement. Setters need m_ptr and throw MIROZO.ConstException without it.
    /// </summary>
    public class MArSun : MArEngineObject<CArObject>, IArSun
    {
        internal unsafe MArSun(CArObject* ptr, object owner) : base(ptr, owner) {
        }

        internal unsafe MArSun(CArObject* ptr, [MarshalAs(UnmanagedType.U1)] bool handleDelete, object owner)
            : base(ptr, handleDelete, owner) {
        }

        public unsafe IntPtr InternalPointer {
            get { return new System.IntPtr(m_cptr); }
        }

        public bool On { get { return GetB("On"); } set { SetB("On", value); } }
        public int Flags { get { return GetI("Flags"); } set { SetI("Flags", value); } }
        public float Latitude { get { return GetF("Latitude"); } set { SetF("Latitude", value); } }
        public float Longitude { get { return GetF("Longitude"); } set { SetF("Longitude", value); } }
        public int Date { get { return GetI("Date"); } set { SetI("Date", value); } }
        public int Time { get { return GetI("Time"); } set { SetI("Time", value); } }
        public float TimeZone { get { return GetF("TimeZone"); } set { SetF("TimeZone", value); } }
        public bool DaylightTime { get { return GetB("DaylightTime"); } set { SetB("DaylightTime", value); } }
        public float Azimuth { get { return GetF("Azimuth"); } set { SetF("Azimuth", value); } }
        public float Altitude { get { return GetF("Altitude"); } set { SetF("Altitude", value); } }
        public float Cloudiness { get { return GetF("Cloudiness"); } set { SetF("Cloudiness", value); } }
        public float North { get { return GetF("North"); } set { SetF("North", value); } }
        public float Intensity { get { return GetF("Intensity"); } set { SetF("Intensity", value); } }

        /// <summary>
        /// The lighting channel the sun belongs to.
        /// </summary>
        public int Channel { get { return GetI("Channel"); } set { SetI("Channel", value); } }

        /// <summary>
        /// Brings the sun up to date after its settings change: unless it is placed manually (bit 0
        /// of Flags), Azimuth and Altitude are computed from date, time and place.
        /// </summary>
        public unsafe void Init() {
            CArObject* local_ptr = WritePtr("Init");
            if ((Flags & 1) != 0) {
                return;
            }
            float az, alt;
            NativeMethods.ArToolkit_SolarAngles(Date + 1, Time, DaylightTime ? 1 : 0, Latitude, Longitude, TimeZone, &az, &alt);
            NativeMethods.ArObj_SetF(local_ptr, "Azimuth", az);
            NativeMethods.ArObj_SetF(local_ptr, "Altitude", alt);
        }
    }
}
