/*
 * Checks how a networked printer's toolbox is opened. The static constructor puts a shell script
 * named xdg-open first on the PATH, and the script writes the address it gets to a file. Each
 * instance installs three networked printers and a neighbour table that maps the MAC to 127.0.0.2.
 * A settings file holding the MAC under a port's name lets discovery run. A listener on port 80
 * answers for the printer, and once it stops the launch is expected to fail.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Soap;
using System.Threading;
using Com.HP.App.Device.Discovery;
using Com.HP.App.HPTools.Registry;
using Xunit;
using Proxy = Com.HP.EVRARIA.ToolboxProxy.ToolboxProxy;

namespace Tests
{
    public class NetworkedPrinterTests
    {
        private const string Mac = "00-00-5E-00-53-01";
        private static readonly string BrowserDir = Path.Combine(Path.GetTempPath(), "browser-" + Guid.NewGuid());
        private static readonly string Opened = Path.Combine(BrowserDir, "opened");

        static NetworkedPrinterTests()
        {
            // An xdg-open of the test's, first on the PATH, that notes the address it is given.
            Directory.CreateDirectory(BrowserDir);
            string browser = Path.Combine(BrowserDir, "xdg-open");
            // Writing to a .part file and then renaming it means Launch never reads a half-written
            // address.
            File.WriteAllText(browser, "#!/bin/sh\necho \"$1\" > \"" + Opened + ".part\" && mv \"" + Opened + ".part\" \"" + Opened + "\"\n");
            Process.Start("chmod", "+x " + browser).WaitForExit();
            Environment.SetEnvironmentVariable("PATH", BrowserDir + ":" + Environment.GetEnvironmentVariable("PATH"));
        }

        public NetworkedPrinterTests()
        {
            Printers.Clear();
            // Arguments are name, driver, port and network address; Lab LJ has no network address,
            // so only its port name is left to open.
            Printers.AddNetworked("Hall LJ", "HP LaserJet", "IP_10.1", "localhost");
            Printers.AddNetworked("Lab LJ", "HP LaserJet", "127.0.0.1", "");
            Printers.AddNetworked("Far LJ", "HP LaserJet", "IP_11", "::1%1");
            NeighbourTable.Write(Mac.Replace('-', ':'), "127.0.0.2");
        }

        /// <summary>Where GetLJServiceSettingsPath puts the device service's settings of a port.</summary>
        private static string SettingsDir
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Velvito-Calmelix\\HPLaserJetService\\Settings"; }
        }

        private static string WriteSettings(string port, string mac)
        {
            // Dots in the port become underscores: IP_10.1 gives a name ending
            // _IP_10_1_Storage.bin.
            string path = SettingsDir + "\\HPLaserJetService_" + port.Replace('.', '_') + "_Storage.bin";
            Directory.CreateDirectory(SettingsDir);
            using (Stream file = File.Create(path))
            {
                new SoapFormatter().Serialize(file, new Hashtable { { "MacAddress", mac } });
            }
            return path;
        }

        private static string Launch(string friendlyName, int expectedResult = 0)
        {
            // Deleting the file first keeps an address from an earlier launch from being read.
            File.Delete(Opened);
            Proxy proxy = new Proxy();
            Assert.Equal(expectedResult, proxy.LaunchNetworkedToolbox(proxy.GetDevice(friendlyName, null).SelectedDevice));
            // The script runs in another process, so a success waits up to 100 times 100 ms for
            // its file; an expected failure does not wait.
            for (int wait = 0; wait < 100 && expectedResult == 0 && !File.Exists(Opened); wait++)
            {
                Thread.Sleep(100);
            }
            // Trim removes the newline that echo appends.
            return File.Exists(Opened) ? File.ReadAllText(Opened).Trim() : null;
        }

        [Fact]
        public void TheMacComesFromThePrintersPortsSettingsFile()
        {
            MacAddressFromFriendlyName macs = new MacAddressFromFriendlyName(new RegistryImpl(null));

            string settings = WriteSettings("IP_10.1", Mac);
            Assert.Equal(Mac, macs.GetMacAddress("Hall LJ"));

            File.Delete(settings);
            Assert.Null(macs.GetMacAddress("Hall LJ"));
        }

        [Fact]
        public void OpensTheDiscoveredAddressElseTheNetworkAddressElseThePortName()
        {
            TcpListener printer = new TcpListener(IPAddress.Loopback, 80);
            printer.Start();
            try
            {
                string settings = WriteSettings("IP_10.1", Mac);
                // With the settings file the MAC is found and its neighbour-table address wins.
                // Without it, the network address is used, and for Lab LJ the port name.
                Assert.Equal("http://127.0.0.2", Launch("Hall LJ"));

                File.Delete(settings);
                Assert.Equal("http://localhost", Launch("Hall LJ"));
                Assert.Equal("http://127.0.0.1", Launch("Lab LJ"));
            }
            finally
            {
                printer.Stop();
            }

            // With the listener stopped, the launch is expected to return -1 and open nothing.
            Assert.Null(Launch("Hall LJ", -1));
        }

        [Fact]
        public void OpensAnIPv6AddressInBracketsWithItsZoneEscaped()
        {
            TcpListener printer = new TcpListener(IPAddress.IPv6Loopback, 80);
            printer.Start();
            try
            {
                Assert.Equal("http://[::1%251]", Launch("Far LJ"));
            }
            finally
            {
                printer.Stop();
            }
        }
    }
}
