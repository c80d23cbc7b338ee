/*
 * Reads and changes the screen rotation by calling ChangeDisplaySettingsEx in coredll.dll with a
 * DEVMODE in which only the orientation field is marked as used. GetOrientation and
 * GetSupportedOrientation run a test call and read back the value the system filled in.
 * SetOrientation applies a new rotation. All three go through DisplaySettings and throw when the
 * call does not return zero.
 */
using System;
using System.Runtime.InteropServices;

namespace JalnoNia
{
    public static class DisplayOrientation
    {
        /// <summary>
        /// Passed by reference to native code, so the field order, sizes and fixed 32-character
        /// strings must match the native layout. The system writes dmDisplayOrientation back into
        /// it.
        /// </summary>
        internal struct DEVMODE
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmDeviceName;
            public short dmSpecVersion;
            public short dmDriverVersion;
            public short dmSize;
            public short dmDriverExtra;
            public int dmFields;
            public short dmOrientation;
            public short dmPaperSize;
            public short dmPaperLength;
            public short dmPaperWidth;
            public short dmScale;
            public short dmCopies;
            public short dmDefaultSource;
            public short dmPrintQuality;
            public short dmColor;
            public short dmDuplex;
            public short dmYResolution;
            public short dmTTOption;
            public short dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmFormName;
            public short dmLogPixels;
            public int dmBitsPerPel;
            public int dmPelsWidth;
            public int dmPelsHeight;
            public int dmDisplayFlags;
            public int dmDisplayFrequency;
            public int dmDisplayOrientation;
        }
        [DllImport("coredll.dll", SetLastError = true)]
        private static extern int ChangeDisplaySettingsEx(string deviceName, ref DEVMODE deviceMode, IntPtr hwnd, int flags, IntPtr param);
        private const int DM_DISPLAYQUERYORIENTATION = 0x01000000;
        private const int DM_DISPLAYORIENTATION = 0x00800000;
        private const int CDS_TEST = 0x00000002;
        private const int CDS_RESET = 0x40000000;
        /// <summary>
        /// Marked Flags because the supported-orientation query returns a combination. Example: 7
        /// means DO90, DO180 and DO270 together. DO0 is zero and can never show up as a bit.
        /// </summary>
        [Flags]
        public enum Orientation
        {
            DO0 = 0,
            DO90 = 1,
            DO180 = 2,
            DO270 = 4
        }
        public static Orientation GetOrientation()
        {
            int displayOrientation = 0;
            if (!DisplaySettings(DM_DISPLAYORIENTATION, CDS_TEST, ref displayOrientation))
            {
                throw new Exception("Unexpected exception");
            }
            return (Orientation)displayOrientation;
        }
        public static void SetOrientation(Orientation displayOrientation)
        {
            int orientation = (int)displayOrientation;
            if (!DisplaySettings(DM_DISPLAYORIENTATION, CDS_RESET, ref orientation))
            {
                throw new Exception("Rotation not supported");
            }
        }
        public static Orientation GetSupportedOrientation()
        {
            int displayOrientation = 0;
            if (!DisplaySettings(DM_DISPLAYQUERYORIENTATION, CDS_TEST, ref displayOrientation))
            {
                throw new Exception("Unexpected exception");
            }
            return (Orientation)displayOrientation;
        }
        private static bool DisplaySettings(int devModeFields, int cdsFlags, ref int displayOrientation)
        {
            DEVMODE deviceMode = new DEVMODE();
            // Tells the system how large the structure passed in is.
            deviceMode.dmSize = (short)Marshal.SizeOf(deviceMode);
            deviceMode.dmFields = devModeFields;
            deviceMode.dmDisplayOrientation = displayOrientation;
            // A null device name targets the primary display.
            int retVal = ChangeDisplaySettingsEx(null, ref deviceMode, IntPtr.Zero, cdsFlags, IntPtr.Zero);
            // Copied back so the query methods return what the system filled in.
            displayOrientation = deviceMode.dmDisplayOrientation;
            // A return value of zero means the call succeeded.
            return (0 == retVal);
        }
    }
}
