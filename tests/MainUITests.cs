/*
 * Checks MainUI's launch with the printer picker answered in advance: usingMock with
 * setDialogResult and setSelectedDevice fixes the picker's reply, and Commandline is the line the
 * caller would be started with. The last test drives the real picker's list and OK button.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Com.HP.EVRARIA.InstanceFinderLib;
using Com.HP.EVRARIA.InstanceFinderUI;
using Xunit;

namespace Tests
{
    public class MainUITests
    {
        public MainUITests()
        {
            Printers.AddTwoLaserJetsAndAnOfficeJet();
        }

        private static string Launch(string driver, DialogResult result, string chosen)
        {
            MainUI main = new MainUI(null);
            main.usingMock = true;
            main.setDialogResult((int)result);
            main.setSelectedDevice(chosen);
            main.Launch(new[] { "caller.exe", "/prod", driver }, new TestDeviceList(), string.Empty);
            return main.Commandline;
        }

        [Fact]
        public void OnePrinterIsLaunchedWithoutThePicker()
        {
            // Only one printer uses this driver, so the picker is not shown and the Cancel result
            // is never read.
            Assert.Equal("/prod \"HP OfficeJet\" /prfn \"Other\" /port \"USB002\"", Launch("HP OfficeJet", DialogResult.Cancel, null));
        }

        [Fact]
        public void ThePrinterChosenInThePickerIsLaunched()
        {
            Assert.Equal("/prod \"HP LaserJet\" /prfn \"Hall LJ\" /port \"IP_10\"", Launch("HP LaserJet", DialogResult.OK, "Hall LJ"));
        }

        [Fact]
        public void NothingIsLaunchedWhenThePickerIsCancelledOrNoPrinterUsesTheDriver()
        {
            // A cancelled picker, or a driver no printer uses, leaves only the driver on the line.
            Assert.Equal("/prod \"HP LaserJet\" ", Launch("HP LaserJet", DialogResult.Cancel, "Hall LJ"));
            Assert.Equal("/prod \"HP DeskJet\" ", Launch("HP DeskJet", DialogResult.OK, null));
        }

        [Fact]
        public void ThePickersOkTakesASelectedPrinterOnly()
        {
            using (InstanceFinderUI picker = new InstanceFinderUI(string.Empty))
            {
                picker._displayList = new List<CListRow> { new CListRow("Office LJ", "HP LaserJet", false), new CListRow("Hall LJ", "HP LaserJet", true) };
                picker.Show();
                // Controls are found by name through all child controls; the test expects the rows
                // in the order given, so Items[1] is Hall LJ.
                ListView rows = (ListView)picker.Controls.Find("_DisplayListBox", true)[0];
                Button ok = (Button)picker.Controls.Find("_OkBtn", true)[0];

                // Selecting then deselecting the row is expected to disable OK, so the click does
                // nothing and no selection is made.
                rows.Items[1].Selected = true;
                rows.Items[1].Selected = false;
                ok.PerformClick();

                Assert.False(ok.Enabled);
                Assert.Null(picker._selection);
            }
        }
    }
}
