/*
 * Checks DeviceDiscovery, which turns a MAC address into an IP address through an IRBacabod
 * library. FakeRBacabod reports one device with the addresses and statuses each test sets, so the
 * tests can fail each call in turn and check which address wins. The last test uses
 * RBacabodMarshaller with a neighbour table that NeighbourTable writes and names through an
 * environment variable.
 */
using System;
using System.IO;
using System.Text;
using Com.HP.App.Device.Discovery;
using Xunit;

namespace Tests
{
    public class DeviceDiscoveryTests
    {
        /// <summary>A discovery library of the test's: one device, whose addresses it is given.</summary>
        private class FakeRBacabod : IRBacabod
        {
            /// <summary>
            /// Each status left unset holds default(SDIERR); the first test leaves all of them
            /// unset and still expects an address, so that value counts as success.
            /// </summary>
            public SDIERR StartupStatus, DiscoverStatus, CountStatus, AddressStatus;
            public int Devices = 1;
            public string IPv4 = "", IPv6 = "";

            public SDIERR Startup(bool open) { return StartupStatus; }
            public SDIERR Shutdown(bool close) { return SDIERR.SDI_SUCCESS; }
            /// <summary>
            /// The callback and data pointers are ignored; results come only from the fields.
            /// </summary>
            public SDIERR DiscoverMAC(string addr, string filter, IntPtr callback, IntPtr data) { return DiscoverStatus; }

            public SDIERR GetNumDiscoveredDevices(out int numDevices)
            {
                numDevices = Devices;
                return CountStatus;
            }

            /// <summary>
            /// bufSize and index are ignored, and the value is appended to whatever the builder
            /// already holds.
            /// </summary>
            public SDIERR GetIPAddress(int index, StringBuilder addr, uint bufSize, out uint sizeCopied)
            {
                return Copy(IPv4, addr, out sizeCopied);
            }

            public SDIERR GetIPv6Addresses(int index, StringBuilder addrList, uint bufSize, out uint numAddresses, out uint numCopied)
            {
                // Counts space-separated entries: "::1 fe80::1" gives 2.
                numAddresses = (uint)IPv6.Split(' ').Length;
                return Copy(IPv6, addrList, out numCopied);
            }

            private SDIERR Copy(string value, StringBuilder to, out uint copied)
            {
                copied = (uint)value.Length + 1;
                if (to == null)
                {
                    return SDIERR.SDI_NOT_ENOUGH_CHAR_SPACE;
                }
                to.Append(value);
                return AddressStatus;
            }
        }

        private const string Mac = "00:00:5e:00:53:01";

        [Fact]
        public void GivesTheIPv4AddressElseTheFirstIPv6Address()
        {
            Assert.Equal("127.0.0.2", new DeviceDiscovery(new FakeRBacabod { IPv4 = "127.0.0.2" }).GetIPAddress(Mac));
            Assert.Equal("::1", new DeviceDiscovery(new FakeRBacabod { IPv4 = "0.0.0.0", IPv6 = "::1 fe80::1" }).GetIPAddress(Mac));
        }

        [Theory]
        [InlineData("startup")]
        [InlineData("discover")]
        [InlineData("count")]
        [InlineData("address")]
        [InlineData("no device")]
        public void EachFailureGivesNoAddress(string failure)
        {
            FakeRBacabod library = new FakeRBacabod { IPv4 = "127.0.0.2" };
            // Each case makes one step fail, or reports no device, while the IPv4 address stays
            // valid, so a null can only come from that failure.
            switch (failure)
            {
                case "startup": library.StartupStatus = SDIERR.SDI_GENERAL_ERROR; break;
                case "discover": library.DiscoverStatus = SDIERR.SDI_NETWORK_ERROR; break;
                case "count": library.CountStatus = SDIERR.SDI_GENERAL_ERROR; break;
                case "address": library.AddressStatus = SDIERR.SDI_INVALID_INDEX; break;
                default: library.Devices = 0; break;
            }

            Assert.Null(new DeviceDiscovery(library).GetIPAddress(Mac));
        }

        [Fact]
        public void AcceptsMacsWithDashesColonsOrBareDigits()
        {
            DeviceDiscovery discovery = new DeviceDiscovery(new FakeRBacabod());

            // IsValidMAC is expected to return the twelve digits with separators removed and
            // letter case kept, and "" for a MAC one octet short; an invalid MAC makes
            // GetIPAddress return null.
            Assert.Equal("00005E005301", discovery.IsValidMAC("00-00-5E-00-53-01"));
            Assert.Equal("00005e005301", discovery.IsValidMAC(Mac));
            Assert.Equal("00005E005301", discovery.IsValidMAC("00005E005301"));
            Assert.Equal("", discovery.IsValidMAC("00:00:5e:00:53"));
            Assert.Null(discovery.GetIPAddress("not a mac"));
        }

        [Fact]
        public void TheLibraryFindsTheMacInTheNeighbourTable()
        {
            // The table holds the colon form in lower case, yet the query uses dashes and upper
            // case, so matching is expected to ignore both; a MAC absent from the table gives
            // null.
            NeighbourTable.Write(Mac, "127.0.0.2");
            DeviceDiscovery discovery = new DeviceDiscovery(new RBacabodMarshaller());

            Assert.Equal("127.0.0.2", discovery.GetIPAddress("00-00-5E-00-53-01"));
            Assert.Null(discovery.GetIPAddress("00:00:5e:00:53:ff"));
        }
    }

    /// <summary>A neighbour table of the test's, in /proc/net/arp's format, for the discovery library.</summary>
    internal static class NeighbourTable
    {
        public static void Write(string mac, string ip)
        {
            // A new file per call, so tests never share one; the environment variable is
            // process-wide, so the most recent call decides which table is read.
            string path = Path.Combine(Path.GetTempPath(), "neighbours-" + Guid.NewGuid());
            File.WriteAllText(path, "IP address       HW type     Flags       HW address            Mask     Device\n" +
                ip + "        0x1         0x2         " + mac + "     *        eth0\n");
            Environment.SetEnvironmentVariable("HPZJCD01_NEIGHBOUR_TABLE", path);
        }
    }
}
