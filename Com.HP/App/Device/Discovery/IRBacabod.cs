/*
 * Declares the discovery library's status codes and the calls DeviceDiscovery makes through
 * IRBacabod, so the native binding can be replaced by another implementation.
 */
using System;
using System.Text;

namespace Com.HP.App.Device.Discovery
{
    /// <summary>
    /// Members are numbered from 0 in declaration order, and these values come back from the native
    /// calls, so inserting or reordering members changes which status each number maps to.
    /// </summary>
    public enum SDIERR
    {
        SDI_SUCCESS = 0,
        SDI_FALSE,
        SDI_SYNTAX_ERROR,
        SDI_GENERAL_ERROR,
        SDI_NETWORK_ERROR,
        SDI_INVALID_INDEX,
        SDI_INVALID_FILE_PATH,
        SDI_INVALID_LANGUAGE,
        SDI_INVALID_FILTER,
        SDI_INVALID_PRINT_PATH,
        SDI_INVALID_JETDIRECT_COMMUNITY_NAME,
        SDI_INVALID_JETDIRECT_PASSWORD,
        SDI_NOT_CONFIGURED_IP,
        SDI_NOT_CONFIGURED_IPX,
        SDI_NOT_CONFIGURED_BINDERY,
        SDI_NOT_CONFIGURED_NDS,
        SDI_NOT_LOGGED_IN,
        SDI_NOT_ENOUGH_CHAR_SPACE,
        SDI_DISCOVERY_IN_PROGRESS,
        SDI_NO_DISCOVERY_IN_PROGRESS,
        SDI_NO_PRINT_PATH_FOUND,
        SDI_BINDERY_NOT_SUPPORTED,
        SDI_NDS_NOT_SUPPORTED,
        SDI_IPX_NOT_SUPPORTED,
        SDI_IP_NOT_SUPPORTED,
        SDI_NDS_ILLEGAL_CONTEXT,
        SDI_NDS_DUPLICATE_OBJECT,
        SDI_NDS_INSUFFICIENT_RIGHTS,
        SDI_PORT_MONITOR_ERROR,
        SDI_DUPLICATE_PORT_NAME,
        SDI_FUNCTION_NOT_SUPPORTED,
        SDI_INVALID_IP,
        SDI_INVALID_TICKET,
        SDI_NO_V6_ADDRESSES
    }

    public interface IRBacabod
    {
        SDIERR Startup(bool openFWApplicationException);
        SDIERR Shutdown(bool closeFwApplicationException);
        SDIERR DiscoverMAC(string addr, string modelFilter, IntPtr pDiscoveryCallback, IntPtr pPrivateData);
        SDIERR GetNumDiscoveredDevices(out int numDevices);
        /// <summary>
        /// Passing a null buffer with bufSize 0 is how callers learn the needed length through
        /// sizeCopied before allocating a buffer.
        /// </summary>
        SDIERR GetIPAddress(int iDeviceIndex, System.Text.StringBuilder addr, uint bufSize, out uint sizeCopied);
        /// <summary>
        /// numCopied reports the length of the space-separated address list; DeviceDiscovery
        /// receives numAddresses but never reads it.
        /// </summary>
        SDIERR GetIPv6Addresses(int iDeviceIndex, System.Text.StringBuilder addrList, uint bufSize, out uint numAddresses, out uint numCopied);
    }
}
