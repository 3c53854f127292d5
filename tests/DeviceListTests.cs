/*
 * Checks how DeviceList picks a printer from the installed ones, by driver and port or by friendly
 * name, and how it builds display rows. xUnit builds a new instance per test, so the constructor
 * installs the same three printers before each one: Hall LJ on IP_10 and Office LJ on USB001
 * sharing one driver, and Other with another driver.
 */
using System.Collections;
using System.Linq;
using Com.HP.App.HPToolkit.HPDevice;
using Com.HP.EVRARIA.InstanceFinderLib;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    public class DeviceListTests
    {
        private class NoDevices : IEnumerateClientDeviceList
        {
            public Hashtable DeviceList
            {
                get { return null; }
            }
        }

        public DeviceListTests()
        {
            Printers.AddTwoLaserJetsAndAnOfficeJet();
        }

        [Fact]
        public void ByDriverAndPortSelectsThatPortsPrinter()
        {
            DeviceList list = new DeviceList("HP LaserJet", "IP_10", null);

            // Keys are sorted because the Hashtable gives no order; the list holds every port
            // using the driver, and the given port decides the selection.
            Assert.Equal(new[] { "IP_10", "USB001" }, list.GetDeviceList().Keys.Cast<string>().OrderBy(k => k));
            Assert.Equal("Hall LJ", list.SelectedDevice.FriendlyName);
            Assert.NotNull(list.HPLJServiceInstance);
        }

        [Fact]
        public void ByDriverWithoutPortSelectsOnlyALonePrinter()
        {
            Assert.Equal("Other", new DeviceList("HP OfficeJet", "", null).SelectedDevice.FriendlyName);
            // Two printers share this driver, so with no port none is selected.
            Assert.Null(new DeviceList("HP LaserJet", "", null).SelectedDevice);
        }

        [Fact]
        public void ByFriendlyNameMatchesInAnyCase()
        {
            DeviceList list = new DeviceList("office lj", null);

            Assert.Equal("USB001", list.SelectedDevice.PortName);
            Assert.Equal(3, list.GetDeviceList().Count);

            // A printer whose name is no string has no friendly name, and matches none.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Control\Print\Printers\Other", true))
            {
                // An int is stored as a DWORD, so Name is no longer a string value.
                key.SetValue("Name", 0);
            }
            Assert.Equal("USB001", new DeviceList("office lj", null).SelectedDevice.PortName);
        }

        [Fact]
        public void AnInjectedListWithoutDevicesSelectsNone()
        {
            // The injected list returns null for its devices, and neither lookup is expected to
            // select anything.
            Assert.Null(new DeviceList("HP LaserJet", "", new NoDevices()).SelectedDevice);
            Assert.Null(new DeviceList("Office LJ", new NoDevices()).SelectedDevice);
        }

        [Fact]
        public void DisplayListHasARowForEachPrinterWithTheDriverAsModel()
        {
            DeviceList list = new DeviceList("HP LaserJet", "", null);

            // Sorted by friendly name so the comparison does not depend on the list's order.
            var rows = list.CreateDisplayList(list.GetDeviceList()).OrderBy(r => r.getFriendlyName()).ToList();

            Assert.Equal(new[] { new CListRow("Hall LJ", "HP LaserJet", true), new CListRow("Office LJ", "HP LaserJet", false) }, rows);
        }
    }
}
