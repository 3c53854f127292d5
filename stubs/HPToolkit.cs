// Stand-in for the device service (Com.HP.App.HPToolkit, its HPDevice namespace and
// HPServiceCommunicator). The installed printers are read from the registry in Windows' own layout:
//   System\CurrentControlSet\Control\Print\Printers\<friendly name>: "Printer Driver", "Port"
//     (and "Name", read before the key's name, since Mono keeps key names in lower case);
//   ...\Print\Monitors\Standard TCP/IP Port\Ports\<port>: "HostName", the network address of a
//     networked port;
//   ...\Print\Monitors\USB Monitor\Ports\<port>: "HostName", this stand-in's own convention: the
//     host[:port] where it reaches a local printer's pages.
// A printer is connected when it answers at its address (port 80 where the address names none).
using System;
using System.Collections;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using Com.HP.App.HPToolkit;
using HPServiceCommunicator;
using Microsoft.Win32;

namespace Com.HP.App.HPToolkit
{
    public interface IHPLaserJetService
    {
    }
}

namespace HPServiceCommunicator
{
    public class ServiceCommunicator : IHPLaserJetService
    {
        public enum ConnectionState
        {
            CONNECTED,
            DISCONNECTED
        }
    }
}

namespace Com.HP.App.HPToolkit.HPDevice
{
    public delegate void DeviceConnectionStateEventHandler(string devGuid, ServiceCommunicator.ConnectionState state);

    public interface IEnumerateClientDeviceList
    {
        Hashtable DeviceList { get; }
    }

    public class EnumerateClientDeviceList : IEnumerateClientDeviceList
    {
        private const string PrintersPath = @"System\CurrentControlSet\Control\Print\Printers";
        private const string NetworkPortsPath = @"System\CurrentControlSet\Control\Print\Monitors\Standard TCP/IP Port\Ports\";
        private const string UsbPortsPath = @"System\CurrentControlSet\Control\Print\Monitors\USB Monitor\Ports\";

        private readonly Hashtable _deviceList = new Hashtable();
        private readonly IHPLaserJetService _service = new ServiceCommunicator();

        // The presenter subscribes; this stand-in does not watch connections, so it never raises it.
#pragma warning disable 67
        public event DeviceConnectionStateEventHandler DeviceConnectionStateEvent;
#pragma warning restore 67

        /// <param name="driverName">the driver the printers must use; "" for every printer</param>
        public EnumerateClientDeviceList(string driverName)
        {
            using (RegistryKey printers = Registry.LocalMachine.OpenSubKey(PrintersPath))
            {
                if (printers == null)
                {
                    return;
                }

                foreach (string keyName in printers.GetSubKeyNames())
                {
                    using (RegistryKey printer = printers.OpenSubKey(keyName))
                    {
                        string driver = printer.GetValue("Printer Driver") as string;
                        string port = printer.GetValue("Port") as string;
                        if (port == null || (driverName.Length > 0 && driverName != driver))
                        {
                            continue;
                        }

                        string networkAddress = ReadHostName(NetworkPortsPath + port);
                        string address = networkAddress ?? ReadHostName(UsbPortsPath + port) ?? string.Empty;
                        string name = printer.GetValue("Name", keyName) as string;
                        _deviceList[port] = new ClientDevice(this, name, driver, port, networkAddress != null, address);
                    }
                }
            }
        }

        public Hashtable DeviceList
        {
            get { return _deviceList; }
        }

        public IHPLaserJetService HPLJServiceInstance
        {
            get { return _service; }
        }

        private static string ReadHostName(string portPath)
        {
            using (RegistryKey port = Registry.LocalMachine.OpenSubKey(portPath))
            {
                return port == null ? null : (port.GetValue("HostName") as string ?? string.Empty);
            }
        }
    }

    public class ClientDevice
    {
        private const int DefaultHttpPort = 80;
        private const int ConnectTimeoutMilliseconds = 3000;

        internal ClientDevice(EnumerateClientDeviceList list, string friendlyName, string driverName, string portName, bool isNetworked, string address)
        {
            DeviceList = list;
            FriendlyName = friendlyName;
            DriverName = driverName;
            PortName = portName;
            IsNetworked = isNetworked;
            DefaultNetworkAddress = isNetworked ? address : string.Empty;
            using (MD5 md5 = MD5.Create())
            {
                DevGuid = new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(portName))).ToString();
            }

            // The pages are reached at the address, else at the port name; "host:port", "[v6]:port",
            // or a bare host or IPv6 address on port 80.
            string target = address.Length > 0 ? address : portName;
            int colon = target.LastIndexOf(':');
            bool hasPort = colon >= 0 && (target.IndexOf(':') == colon || (target.StartsWith("[") && target.LastIndexOf(']') < colon));
            Host = (hasPort ? target.Substring(0, colon) : target).Trim('[', ']');
            Port = hasPort ? int.Parse(target.Substring(colon + 1)) : DefaultHttpPort;
        }

        public EnumerateClientDeviceList DeviceList { get; private set; }
        public string FriendlyName { get; private set; }
        public string DriverName { get; private set; }
        public string PortName { get; private set; }
        public bool IsNetworked { get; private set; }
        public string DevGuid { get; private set; }
        public string DefaultNetworkAddress { get; private set; }

        public string DefaultIpAddress
        {
            get { return DefaultNetworkAddress; }
        }

        internal string Host { get; private set; }
        internal int Port { get; private set; }

        /// <summary>host:port for a URL, an IPv6 host in brackets.</summary>
        internal string Authority
        {
            get { return (Host.Contains(":") ? "[" + Host + "]" : Host) + ":" + Port; }
        }

        /// <summary>True when something answers at the printer's address.</summary>
        public bool IsConnected
        {
            get
            {
                using (TcpClient client = new TcpClient(Host.Contains(":") ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork))
                {
                    try
                    {
                        return client.ConnectAsync(Host, Port).Wait(ConnectTimeoutMilliseconds) && client.Connected;
                    }
                    catch (AggregateException)
                    {
                        return false;
                    }
                }
            }
        }
    }
}
