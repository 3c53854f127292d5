/*
 * Checks the command line InstanceFinder builds to launch its caller again. The constructor leaves
 * only Other, on USB002, installed; args[0] is the caller's path and never appears in the line.
 */
using Com.HP.App.HPToolkit.HPDevice;
using Com.HP.EVRARIA.InstanceFinderLib;
using Xunit;
using Finder = Com.HP.EVRARIA.InstanceFinder.InstanceFinder;

namespace Tests
{
    public class InstanceFinderTests
    {
        public InstanceFinderTests()
        {
            Printers.Clear();
            Printers.Add("Other", "HP OfficeJet", "USB002");
        }

        [Fact]
        public void RelaunchLineKeepsProdAndPortQuotedAndDropsTheGetFlags()
        {
            Finder finder = new Finder(new[] { "caller.exe", "/prod", "HP LaserJet", "/port", "/dev/usb", "/getPrfn", "/getPort" });

            // The driver is quoted and the port value kept as given, each followed by a space, and
            // both /get flags are dropped.
            Assert.Equal("/prod \"HP LaserJet\" /port /dev/usb ", finder._commandline);
        }

        [Theory]
        [InlineData(new[] { "caller.exe", "/prod", "HP OfficeJet" }, "/prod \"HP OfficeJet\" /prfn \"Other\" /port \"USB002\"")]
        [InlineData(new[] { "caller.exe", "/prod", "HP OfficeJet", "/getPort" }, "/prod \"HP OfficeJet\" /port \"USB002\"")]
        [InlineData(new[] { "caller.exe", "/port", "USB002" }, "/port \"USB002\" ")]
        public void LaunchAddsWhatIsAskedForAndNothingWithoutProd(string[] args, string expected)
        {
            Finder finder = new Finder(args);
            // Each case adds to the line only what its arguments ask for: no /get flag adds name
            // and port, /getPort adds only the port, and without /prod nothing is added.
            finder.GetDeviceList(new TestDeviceList());
            ClientDevice device = new DeviceList("HP OfficeJet", "", null).SelectedDevice;

            finder.LaunchCallingExe(device);

            Assert.Equal(expected, finder._commandline);
        }

        [Fact]
        public void NoOptionsGiveNoCommandLine()
        {
            Assert.Equal("", new Finder(new[] { "caller.exe" })._commandline);
            Assert.Equal("", new Finder(null)._commandline);
        }
    }
}
