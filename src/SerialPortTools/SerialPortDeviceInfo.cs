/*
 * Reads a device property through the Windows SetupAPI for a given PnP device ID, and
 * SerialPortMonitor uses it to fill PortInfo.BusReportedDeviceDescription.
 * GetBusReportedDescription opens a device information set for that ID, takes its first entry,
 * asks once for the buffer size, then reads the property into unmanaged memory and frees both the
 * buffer and the set. IsOSVistaOrHigher gates the call, since the device property API is not
 * available before that Windows version.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace SerialPortTools
{
    public sealed class SerialPortDeviceInfo
    {

        [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern bool SetupDiEnumDeviceInfo(IntPtr DeviceInfoSet, uint MemberIndex, ref SP_DEVINFO_DATA DeviceInfoData);

        [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern IntPtr SetupDiGetClassDevs(IntPtr ClassGuid, string Enumerator,
            IntPtr hwndParent, DIGCF Flags);

        [DllImport("setupapi.dll")]
        static extern bool SetupDiDestroyDeviceInfoList(IntPtr DeviceInfoSet);

        [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern bool SetupDiGetDeviceProperty(
        IntPtr DeviceInfoSet,
        [In] ref SP_DEVINFO_DATA DeviceInfoData,
        [In] ref DEVPROPKEY propertyKey,
        out int propertyType,
        IntPtr propertyBuffer,
        int propertyBufferSize,
        out int requiredSize,
        int flags);
        /// <summary>
        /// Built fresh on each read; the key pairs a property-set GUID with a property index and is
        /// passed by reference to SetupDiGetDeviceProperty.
        /// </summary>
        private static DEVPROPKEY DEVPKEY_Device_BusReportedDeviceDesc
        {
            get
            {
                return new DEVPROPKEY
                {
                    fmtid = new Guid(0x540B947E, 0x8B40, 0x45BC, 0xA8, 0xA2, 0x6A, 0x0B, 0x89, 0x4C, 0xBD, 0xA2),
                    pid = 4
                };
            }
        }

        /// <summary>
        /// Returns the bus reported description of a pnp device. Raturns NULL if the device couldn't be found and returns 
        /// an empty string if the device has no bus reported description
        /// </summary>
        /// <param name="pnpDeviceId"></param>
        /// <returns></returns>
        public static string GetBusReportedDescription(string pnpDeviceId)
        {
            string result = "";
            // The flags combine to 0x16 (0x2 | 0x4 | 0x10): present devices of any setup class,
            // with the ID passed as the enumerator.
            IntPtr deviceInfo = SetupDiGetClassDevs(IntPtr.Zero, pnpDeviceId, IntPtr.Zero, DIGCF.DIGCF_PRESENT | DIGCF.DIGCF_ALLCLASSES | DIGCF.DIGCF_DEVICEINTERFACE);

            //If GetClassDevs cannot find any devices matching the specified information, the function returns INVALID_HANDLE_VALUE.
            if (deviceInfo == (IntPtr)(-1))
            {
                return null;
            }

            SP_DEVINFO_DATA deviceInfoData = new SP_DEVINFO_DATA();
            // SetupAPI checks cbSize against the structure size it expects, so it must be set
            // before the enumerate call.
            deviceInfoData.cbSize = Marshal.SizeOf(deviceInfoData);

            //On error, the function returns false.
            if (SetupDiEnumDeviceInfo(deviceInfo, 0, ref deviceInfoData))
            {
                DEVPROPKEY key = DEVPKEY_Device_BusReportedDeviceDesc;
                int propertyType;
                int requiredSize = 0;
                // This first call passes no buffer and is expected to fail; it only fills
                // requiredSize, in bytes, for the allocation below.
                SetupDiGetDeviceProperty(deviceInfo, ref deviceInfoData, ref key, out propertyType, IntPtr.Zero, 0, out requiredSize, 0);
                IntPtr ptrBuff = Marshal.AllocHGlobal(requiredSize);
                try
                {
                    //On error, the function returns false.
                    if (SetupDiGetDeviceProperty(deviceInfo, ref deviceInfoData, ref key, out propertyType, ptrBuff, requiredSize, out requiredSize, 0))
                    {
                        // Reads UTF-16 text up to the first null character in the buffer.
                        result = Marshal.PtrToStringUni(ptrBuff);
                    }
                }
                finally
                {
                    //free the alocated memory after the operation is done
                    Marshal.FreeHGlobal(ptrBuff);
                }
            }

            //call this to release the allocated resources
            SetupDiDestroyDeviceInfoList(deviceInfo);

            // The result is null only for an invalid handle; it stays empty when no device is
            // enumerated or the property read fails.
            return result;
        }

        [Flags]
        private enum DIGCF : uint
        {
            DIGCF_DEFAULT = 0x00000001,
            DIGCF_PRESENT = 0x00000002,
            DIGCF_ALLCLASSES = 0x00000004,
            DIGCF_PROFILE = 0x00000008,
            DIGCF_DEVICEINTERFACE = 0x00000010
        }

        private struct SP_DEVINFO_DATA
        {
            public int cbSize;
            public Guid ClassGuid;
            public uint DevInst;
            public IntPtr Reserved;
        }

        private struct DEVPROPKEY
        {
            public Guid fmtid;
            public UInt32 pid;
        }

        public static bool IsOSVistaOrHigher
        {
            get
            {
                // Version 6.0 or above on an NT platform passes, so 5.1 gives false while 6.1 and
                // 10.0 give true.
                return ( (Environment.OSVersion.Platform == PlatformID.Win32NT) &&  (Environment.OSVersion.Version.CompareTo(new Version(6, 0)) >= 0));
            }
        }
    }
}
