/*
 * Checks ToolboxProxyPresenter and the window against a small web server serving a printer's
 * pages. Start registers a local printer on a port unique to the test, at the server's address,
 * and builds the presenter as the window does, with InitializeObjectManager right after
 * construction. Pages are mirrored into _presenter._masterFolder. xUnit calls Dispose after each
 * test, stopping the server and deleting that folder, so every test calls Start. TestView records
 * what the presenter sets, downloads nothing and always agrees to close.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Com.HP.App.HPToolkit;
using Com.HP.App.HPToolkit.HPDevice;
using Com.HP.EVRARIA.ToolboxProxy;
using Com.HP.EVRARIA.ToolboxProxyLib;
using Xunit;

namespace Tests
{
    public class PresenterTests : IDisposable
    {
        private class TestView : IToolboxProxyDataView
        {
            public bool _connected { get; set; }
            public string _file { get; set; }
            public string _url { get; set; }
            public CErrorData _showError { get; set; }
            public string SaveFile(string uri, string filename) { return filename; }
            public bool CloseUI() { return true; }
        }

        /// <summary>
        /// The file name the status page is expected to be mirrored under; it is the page asked for
        /// when no address is given.
        /// </summary>
        private const string StatusPage = "info_deviceStatus.html_tab=Status-menu=DevStatus.html";
        private readonly string _port = "USB_" + Guid.NewGuid().ToString("N");
        /// <summary>
        /// Starts with a CErrorData whose errCode is 0, which the missing-resource test expects to
        /// remain after a failed resource fetch.
        /// </summary>
        private readonly TestView _view = new TestView { _showError = new CErrorData() };
        private PrinterWebServer _printer;
        private ClientDevice _device;
        private IHPLaserJetService _hsc;
        private ToolboxProxyPresenter _presenter;

        /// <summary>A local printer whose pages the web-server stand-in serves, as the window joins it.</summary>
        private void Start(string password = "")
        {
            _printer = new PrinterWebServer(password);
            Printers.Clear();
            Printers.AddLocal("Desk", "HP LaserJet", _port, _printer.Address);
            ToolboxProxy proxy = new ToolboxProxy();
            _device = proxy.GetDevice("Desk", null).SelectedDevice;
            _hsc = proxy.HPLaserJetServiceInstance;
            _presenter = new ToolboxProxyPresenter(_view, _device, _hsc);
            _presenter.InitializeObjectManager(_device, _hsc);
        }

        private string Mirrored(string name)
        {
            return Path.Combine(_presenter._masterFolder, name);
        }

        public void Dispose()
        {
            // StopPrinter may already have disposed the server and set it to null.
            if (_printer != null)
            {
                _printer.Dispose();
            }
            Directory.Delete(_presenter._masterFolder, true);
        }

        [Fact]
        public void MirrorsTheStatusPageAndAllItLinksWithLocalReferences()
        {
            Start();

            string file = _presenter.GetWebPageFromUrl(string.Empty, string.Empty, false);

            // An empty address asks for the status page. The result is a local file under
            // LocalApplicationData with device paths rewritten to local names, and every linked
            // page, stylesheet and image is fetched alongside it.
            Assert.Equal(Mirrored(StatusPage), file);
            Assert.StartsWith(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), file);
            string page = File.ReadAllText(file);
            Assert.DoesNotContain("/hp/device/", page);
            Assert.Contains("href=\"hp_style.css\"", page);
            Assert.True(File.Exists(Mirrored("info_supplies.html")));
            Assert.True(File.Exists(Mirrored("hp_style.css")));
            Assert.True(File.Exists(Mirrored("hp_logo.gif")));
        }

        [Fact]
        public void PostedDataFollowsThePrintersLocation()
        {
            Start();

            // The printer answers the post by pointing elsewhere, and the file returned is the
            // page it points to.
            Assert.Equal(Mirrored("info_supplies.html"), _presenter.GetWebPageFromUrl("/hp/device/info_supplies.html", "copies=2", false));
            Assert.Contains("Supplies", File.ReadAllText(Mirrored("info_supplies.html")));
        }

        [Fact]
        public void APasswordProtectedPrinterAsksForThePasswordThenServesItsPages()
        {
            Start("Secret");

            // Without a password the request fails: an empty name is returned and 401 is handed to
            // the view.
            Assert.Equal(string.Empty, _presenter.GetWebPageFromUrl(string.Empty, string.Empty, false));
            Assert.Equal(401, _view._showError.errCode);

            // A wrong password is tried once, for a post as for a page.
            _presenter.SetUserData("Authorization=admin:wrong");
            Assert.Equal(string.Empty, _presenter.GetWebPageFromUrl("/hp/device/info_supplies.html", "copies=2", false));
            Assert.Equal(string.Empty, _presenter.GetWebPageFromUrl(string.Empty, string.Empty, false));

            _presenter.SetUserData("Authorization=admin:Secret");
            Assert.Equal(Mirrored(StatusPage), _presenter.GetWebPageFromUrl(string.Empty, string.Empty, false));

            // The password form's password is kept as typed.
            Assert.Equal(Mirrored("info_supplies.html"), _presenter.GetWebPageFromUrl("/hp/device/info_supplies.html?password", "Password=Secret", false));
        }

        [Fact]
        public void APrinterThatStopsAnsweringIsDisconnected()
        {
            Start();
            StopPrinter();

            // When the server no longer answers, the request gives 904 and the view is marked
            // disconnected.
            Assert.Equal(string.Empty, _presenter.GetWebPageFromUrl(string.Empty, string.Empty, false));
            Assert.Equal(904, _view._showError.errCode);
            Assert.False(_view._connected);
        }

        private void StopPrinter()
        {
            _printer.Dispose();
            _printer = null;
        }

        [Fact]
        public void TheWindowShowsTheStatusPageElseTheError()
        {
            Start();
            // The window's constructor fetches the first page itself, so _file is already set;
            // after the printer stops, _file stays null and the error shown is 904.
            using (ToolboxProxyUI window = new ToolboxProxyUI(_device, _hsc))
            {
                Assert.Equal(Mirrored(StatusPage), window._file);
                Assert.Equal(0, window._showError.errCode);
            }

            StopPrinter();
            using (ToolboxProxyUI window = new ToolboxProxyUI(_device, _hsc))
            {
                Assert.Null(window._file);
                Assert.Equal(904, window._showError.errCode);
            }
        }

        /// <summary>Answers the window's password dialogs from their own message loop, in turn; then Cancel.</summary>
        private static Timer AnswerPasswordDialogs(Queue<string> answers)
        {
            // A Windows Forms timer ticks on the UI thread, including inside the message loop
            // ShowDialog runs, so it can answer a modal dialog that blocks the window's
            // constructor. Ticks with no modal form do nothing. Once the answers run out the
            // dialog is cancelled, which sends an empty password and ends the retries. Disposing
            // the returned timer stops it.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += delegate
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.Modal);
                if (dialog == null)
                {
                    return;
                }
                if (answers.Count == 0)
                {
                    dialog.CancelButton.PerformClick();
                    return;
                }
                dialog.Controls.OfType<TextBox>().Single().Text = answers.Dequeue();
                dialog.AcceptButton.PerformClick();
            };
            timer.Start();
            return timer;
        }

        [Fact]
        public void TheWindowAsksForThePasswordAgainUntilItIsRight()
        {
            Start("secret");
            // The first answer gives another 401 and another dialog; the second opens the status
            // page.
            using (AnswerPasswordDialogs(new Queue<string>(new[] { "wrong", "secret" })))
            using (ToolboxProxyUI window = new ToolboxProxyUI(_device, _hsc))
            {
                Assert.Equal(Mirrored(StatusPage), window._file);
            }
        }

        [Fact]
        public void CancellingThePasswordDialogLeavesTheWindowShowingError401()
        {
            Start("secret");
            Queue<string> answers = new Queue<string>(new[] { "wrong" });
            // The wrong answer is used up, and cancelling the next dialog leaves no page loaded
            // and 401 still showing.
            using (AnswerPasswordDialogs(answers))
            using (ToolboxProxyUI window = new ToolboxProxyUI(_device, _hsc))
            {
                Assert.Empty(answers);
                Assert.Null(window._file);
                Assert.Equal(401, window._showError.errCode);
            }
        }

        [Fact]
        public void AMissingPageIsShownOnlyWhenItIsTheCurrentPage()
        {
            Start();
            _presenter.GetWebPageFromUrl(string.Empty, string.Empty, false);

            // A resource that cannot be fetched leaves the error untouched; the same failure for
            // the page being asked for returns an empty name and 404.
            _presenter.GetRequest("/hp/device/missing.gif", Mirrored("missing.gif"));
            Assert.Equal(0, _view._showError.errCode);

            Assert.Equal(string.Empty, _presenter.GetWebPageFromUrl("/hp/device/missing.html", string.Empty, false));
            Assert.Equal(404, _view._showError.errCode);
        }

        [Fact]
        public void RefreshFetchesThePageAndWhatItLinksAgain()
        {
            Start();
            _presenter.GetWebPageFromUrl(string.Empty, string.Empty, false);
            File.Delete(Mirrored("hp_style.css"));

            // The address is written as it appears in a page, with &amp;. The DeviceRefreshClicked
            // flag makes the presenter fetch the page and its linked files again, so the deleted
            // stylesheet comes back.
            _presenter.GetWebPageFromUrl("/hp/device/info_deviceStatus.html?tab=Status&amp;menu=DevStatus&DeviceRefreshClicked", string.Empty, false);

            Assert.True(File.Exists(Mirrored("hp_style.css")));
        }
    }
}
