using System;
using Com.HP.App.HPToolkit;
using Com.HP.App.HPTools;
using Com.HP.App.HPTools.Registry;
using Com.HP.App.HPTools.HPDebug;
using Com.HP.EVRARIA.InstanceFinderLib;
using Com.HP.App.Device.Discovery;

namespace Com.HP.EVRARIA.ToolboxProxy
{
    /// <summary>
    /// ToolboxProxy calls the old toolbox library to help launch toolbox appropriately.
    /// </summary>
    public class ToolboxProxy
    {
        /// <summary>
        /// Service instance shared across calls; it stays null until GetDevice or the property
        /// setter assigns it.
        /// </summary>
        private Com.HP.App.HPToolkit.IHPLaserJetService _hsc;

        /// <summary>
        /// Constructor for ToolboxProxy
        /// </summary>
        public ToolboxProxy()
            : base()
        {
         
        }

        /// <summary>
        /// Gets a device from the old toolbox library.
        /// </summary>
        /// <param name="driverName">Driver Name.</param>
        /// <param name="portName">Port Name.</param>
        /// <returns>DeviceList.</returns>
        public DeviceList GetDevice(string driverName, string portName, Com.HP.App.HPToolkit.HPDevice.IEnumerateClientDeviceList ecd)
        {
            DebugOutput.WriteLine("ToolboxProxy::GetDevice: called with driverName name {0} and portname {1}", DebugOutput.MediumVerbosity, driverName, portName);

            // An empty driver or port name returns null before any DeviceList is built.
            if (driverName.Length <= 0 || portName.Length <= 0)
            {
                DebugOutput.WriteLine("Missing arguments, need /prod <drivername> /port <portname>", DebugOutput.LowVerbosity);
                return null;
            }

            DeviceList deviceList = new DeviceList(driverName, portName, ecd);
            // Only the first DeviceList's service instance is kept; creating further device lists
            // does not replace it.
            if (_hsc == null)
            {
                _hsc = deviceList.HPLJServiceInstance;
            }            
            return deviceList;
        }

        /// <summary>
        /// Gets a device from the old toolbox library.
        /// </summary>
        /// <param name="friendlyName">Printer Friendly Name.</param>
        /// <returns>DeviceList.</returns>
        public DeviceList GetDevice(string friendlyName, Com.HP.App.HPToolkit.HPDevice.IEnumerateClientDeviceList ecd )
        {
            DebugOutput.WriteLine("ToolboxProxy::GetDevice: called with friendly name {0}", DebugOutput.HighVerbosity, friendlyName);            

            // The friendly-name overload follows the same rules: empty input returns null, and
            // _hsc is filled only while it is still unset.
            if (friendlyName.Length <= 0)
            {
                DebugOutput.WriteLine("Missing arguments, need /prfn <printerFriendlyname>", DebugOutput.LowVerbosity);
                return null;
            }

            DeviceList deviceList = new DeviceList(friendlyName, ecd);
            if (_hsc == null)
            {
                _hsc = deviceList.HPLJServiceInstance;
            }
            return deviceList;
        }

        /// <summary>
        /// Gets and sets the HPLaserJetService instance to use when launching toolbox
        /// </summary>
        public Com.HP.App.HPToolkit.IHPLaserJetService HPLaserJetServiceInstance
        {
            // Setting this replaces any instance GetDevice stored, and later GetDevice calls leave
            // it alone unless it is set back to null.
            get { return _hsc; }
            set { _hsc = value; }
        }

        /// <summary>
        /// Launches Toolbox for a device in a networked configuration; generally the device will be connected to the default network
        /// and one or more additional networks.  This function tries to choose the default network if one is available otherwise
        /// tries other networks.  In some cases we may need to try every network until we are able to communicate with the device.
        /// </summary>
        /// <param name="device">ClientDevice to use in launching toolbox.</param>
        /// <returns></returns>
        public int LaunchNetworkedToolbox(Com.HP.App.HPToolkit.HPDevice.ClientDevice device)
        {
            DebugOutput.WriteLine("ToolboxProxy::LaunchNetworkedToolbox: called", DebugOutput.HighVerbosity);

            // 0 means the browser was launched; -1 means the device is not connected or no address
            // was found.
            int returnValue = 0;

            if (device.IsConnected == true)
            {
                DebugOutput.WriteLine("ToolboxProxy::LaunchNetworkedToolbox: device is connected", DebugOutput.HighVerbosity);

                bool okToLaunch = false;
                string networkStringToLaunch = "http://";
                // Every call repeats the registry lookup and network discovery rather than reusing
                // an earlier address.
                string tempNetworkAddress = GetDefaultNetworkAddress(device);
                if (tempNetworkAddress != null && tempNetworkAddress.Equals(string.Empty) == false)
                {
                    DebugOutput.WriteLine("ToolboxProxy::LaunchNetworkedToolbox: device.DefaultIpAddress is {0}", DebugOutput.MediumVerbosity, device.DefaultIpAddress);
                    DebugOutput.WriteLine("ToolboxProxy::LaunchNetworkedToolbox: device.DefaultNetworkAddress is {0}", DebugOutput.MediumVerbosity, tempNetworkAddress);
                    // A colon marks an IPv6 literal, which a URL host must carry inside square
                    // brackets; IPv4 addresses and host names are appended as they are.
                    if (tempNetworkAddress.Contains(":"))
                    {
                        DebugOutput.WriteLine("ToolboxProxy::LaunchNetworkedToolbox: contains : so ipv6", DebugOutput.HighVerbosity);

                        string ipv6 = string.Empty;
                        if (tempNetworkAddress.StartsWith("["))
                        {
                            ipv6 = tempNetworkAddress;
                        }
                        else
                        {
                            ipv6 = "[" + tempNetworkAddress + "]";
                        }
                        if (ipv6.Contains("%25") == false && ipv6.Contains("%"))
                        {
                            ipv6 = ipv6.Replace("%", "%25");
                        }
                        networkStringToLaunch += ipv6;
                    }
                    else
                    {
                        networkStringToLaunch += tempNetworkAddress;
                    }
                    DebugOutput.WriteLine("ToolboxProxy::LaunchNetworkedToolbox: final url to use is {0}", DebugOutput.MediumVerbosity, networkStringToLaunch);
                    okToLaunch = true;
                }
                else
                {
                    DebugOutput.WriteLine("ERROR: ToolboxProxy::LaunchNetworkedToolbox:portname and ipaddress is empty", DebugOutput.LowVerbosity);
                    // When discovery, the device's default network address and its port name all
                    // give nothing, there is no URL to open, so the browser is not launched.
                    returnValue = -1;
                }

                if (okToLaunch)
                {
                    DebugOutput.WriteLine("ToolboxProxy::LaunchNetworkedToolbox: okToLaunch DefaultBrowser with url {0}", DebugOutput.LowVerbosity, networkStringToLaunch);
                    OSUtils.LaunchDefaultBrowser(networkStringToLaunch);
                }
            }
            else
            {
                DebugOutput.WriteLine("ERROR: ToolboxProxy::LaunchNetworkedToolbox: device is not connected", DebugOutput.LowVerbosity);
                returnValue = -1;
            }
            return returnValue;
        }

        /// <summary>
        /// A MAC that is null or not found makes GetIPAddress return null, which moves the lookup
        /// on to the fallbacks below.
        /// </summary>
        private string GetDefaultNetworkAddress(Com.HP.App.HPToolkit.HPDevice.ClientDevice device)
        {
            RegistryImpl registry = new RegistryImpl(null);
            MacAddressFromFriendlyName gmac = new MacAddressFromFriendlyName(registry);
            string mac = gmac.GetMacAddress(device.FriendlyName);
            
            IRBacabod marshaller = new RBacabodMarshaller();
            IDeviceDiscovery dd = new DeviceDiscovery(marshaller);
            string ip = dd.GetIPAddress(mac);

            // Fallback order is the device's DefaultNetworkAddress first, then PortName; if both
            // are empty, the result stays null or empty and the caller reports -1.
            if (ip == null || ip == string.Empty)
            {
                if (device.DefaultNetworkAddress != null && device.DefaultNetworkAddress.Equals(string.Empty) == false)
                {
                    ip = device.DefaultNetworkAddress;
                }
                else if (device.PortName != null && device.PortName.Equals(string.Empty) == false)
                {
                    // The port name is put straight into the URL as the host.
                    ip = device.PortName;
                }
        
            }
            return ip;
        }
    }
}
