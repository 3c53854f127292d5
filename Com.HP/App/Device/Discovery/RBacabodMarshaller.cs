/*
 * Binds IRBacabod to exported functions of a native DLL through P/Invoke. Each public method
 * passes its arguments straight through and returns the native status unchanged as an SDIERR.
 * Strings go out as ANSI, buffers come back as ANSI text, and booleans cross as single bytes.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Com.HP.App.Device.Discovery
{
    public class RBacabodMarshaller : IRBacabod
    {

        /// <summary>
        /// UnmanagedType.U1 sends the flag as one byte instead of the default four-byte Win32 BOOL,
        /// matching a one-byte boolean parameter on the native side.
        /// </summary>
        [DllImport("hpzjcd01.dll", EntryPoint = "SDI_startup", CharSet = CharSet.Ansi)]
        private static extern SDIERR SDI_startup([MarshalAs(UnmanagedType.U1)]bool openFwApplicationException);

        [DllImport("hpzjcd01.dll", EntryPoint = "SDI_shutdown", CharSet = CharSet.Ansi)]
        private static extern SDIERR SDI_shutdown([MarshalAs(UnmanagedType.U1)]bool closeFwApplicationException);

        /// <summary>
        /// With no CharSet given, DllImport uses Ansi, so addr and modelFilter are passed as
        /// null-terminated ANSI strings; DeviceDiscovery passes null for modelFilter.
        /// </summary>
        [DllImport("hpzjcd01.dll", EntryPoint = "SDI_discoverMAC")]
        private static extern SDIERR SDI_discoverMAC(string addr, string modelFilter, IntPtr pDiscoveryCallback, IntPtr pPrivateData);

        [DllImport("hpzjcd01.dll", EntryPoint = "SDI_getNumDiscoveredDevices")]
        private static extern SDIERR SDI_getNumDiscoveredDevices(out int numDevices);

        /// <summary>
        /// For the buffer, the explicit LPStr marshaling overrides CharSet.Auto, so the
        /// StringBuilder is filled as ANSI text up to its capacity.
        /// </summary>
        [DllImport("hpzjcd01.dll", EntryPoint = "SDI_getIPAddress", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern SDIERR SDI_getIPAddress(int iDeviceIndex , [MarshalAs(UnmanagedType.LPStr)]System.Text.StringBuilder addr, uint bufSize, out uint sizeCopied);

        [DllImport("hpzjcd01.dll", EntryPoint = "SDI_getIPv6Addresses", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern SDIERR SDI_getIPv6Addresses(int iDeviceIndex, [MarshalAs(UnmanagedType.LPStr)]System.Text.StringBuilder addrList, uint bufSize, out uint numAddresses, out uint numCopied);

        public SDIERR Startup(bool openFwApplicationException)
        {
            return SDI_startup(openFwApplicationException);
        }

        public SDIERR Shutdown(bool closeFwApplicationException)
        {
            return SDI_shutdown(closeFwApplicationException);
        }

        public SDIERR DiscoverMAC(string addr, string modelFilter, IntPtr pDiscoveryCallback, IntPtr pPrivateData)
        {
            return SDI_discoverMAC(addr, modelFilter, pDiscoveryCallback, pPrivateData);
        }

        public SDIERR GetNumDiscoveredDevices(out int numDevices)
        {
            return SDI_getNumDiscoveredDevices(out numDevices);
        }

        public SDIERR GetIPAddress(int iDeviceIndex, System.Text.StringBuilder addr, uint bufSize, out uint sizeCopied)
        {
            return SDI_getIPAddress(iDeviceIndex, addr, bufSize, out sizeCopied);
        }

        public SDIERR GetIPv6Addresses(int iDeviceIndex, System.Text.StringBuilder addrList, uint bufSize, out uint numAddresses, out uint numCopied)
        {
            return SDI_getIPv6Addresses(iDeviceIndex, addrList, bufSize, out numAddresses, out numCopied);
        }
    }
}
