using System.Linq;
using Com.HP.EVRARIA.InstanceFinderLib;
using Xunit;

namespace Tests
{
    public class DeviceListTests
    {
        public DeviceListTests()
        {
            Printers.AddTwoLaserJetsAndAnOfficeJet();
        }

        [Fact]
        public void ByDriverAndPortSelectsThatPortsPrinter()
        {
            DeviceList list = new DeviceList("HP LaserJet", "IP_10", null);

            Assert.Equal(new[] { "IP_10", "USB001" }, list.GetDeviceList().Keys.Cast<string>().OrderBy(k => k));
            Assert.Equal("Hall LJ", list.SelectedDevice.FriendlyName);
            Assert.NotNull(list.HPLJServiceInstance);
        }

        [Fact]
        public void ByDriverWithoutPortSelectsOnlyALonePrinter()
        {
            Assert.Equal("Other", new DeviceList("HP OfficeJet", "", null).SelectedDevice.FriendlyName);
            Assert.Null(new DeviceList("HP LaserJet", "", null).SelectedDevice);
        }

        [Fact]
        public void ByFriendlyNameMatchesInAnyCase()
        {
            DeviceList list = new DeviceList("office lj", null);

            Assert.Equal("USB001", list.SelectedDevice.PortName);
            Assert.Equal(3, list.GetDeviceList().Count);
        }

        [Fact]
        public void DisplayListHasARowForEachPrinterWithTheDriverAsModel()
        {
            DeviceList list = new DeviceList("HP LaserJet", "", null);

            var rows = list.CreateDisplayList(list.GetDeviceList()).OrderBy(r => r.getFriendlyName()).ToList();

            Assert.Equal(new[] { new CListRow("Hall LJ", "HP LaserJet", true), new CListRow("Office LJ", "HP LaserJet", false) }, rows);
        }
    }
}
