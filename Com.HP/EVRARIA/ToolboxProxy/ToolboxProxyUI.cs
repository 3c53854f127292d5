/*
 * Hosts a local printer's pages in a WebBrowser: the presenter fetches each page from the printer
 * and mirrors it to a local file, and the window navigates only to that file. Every click in the
 * shown page is cancelled and passed back to the presenter, whose returned file becomes the next
 * page. Errors reach the window through the _showError setter, which writes them to a label and,
 * for a 401, asks for a password and hands it to the presenter.
 */
using System;
using System.Net;
using System.Windows.Forms;
using Com.HP.App.HPToolkit;
using Com.HP.App.HPToolkit.HPDevice;
using Com.HP.App.HPTools.HPDebug;
using Com.HP.EVRARIA.ToolboxProxyLib;

namespace Com.HP.EVRARIA.ToolboxProxy
{
    /// <summary>
    /// The window of a local printer: shows the pages that ToolboxProxyPresenter mirrors from the
    /// printer, and the errors that it hands over.
    /// </summary>
    public class ToolboxProxyUI : Form, IToolboxProxyDataView
    {
        private readonly WebBrowser _browser = new WebBrowser { Dock = DockStyle.Fill };
        private readonly Label _errorLbl = new Label { Dock = DockStyle.Top, AutoSize = true };
        private readonly ToolboxProxyPresenter _presenter;
        private CErrorData _error = new CErrorData();

        public ToolboxProxyUI(ClientDevice device, IHPLaserJetService hsc)
        {
            Text = device.FriendlyName;
            // The label, added last, is docked first and takes the top strip; the browser then
            // fills what is left.
            Controls.Add(_browser);
            Controls.Add(_errorLbl);

            // _presenter must be set before the first page is requested, because an error raised
            // during that request calls back into _showError, which uses _presenter for a 401.
            _presenter = new ToolboxProxyPresenter(this, device, hsc);
            _presenter.InitializeObjectManager(device, hsc);
            ShowPage(_presenter.GetWebPageFromUrl(string.Empty, string.Empty, false));
            _browser.Navigating += _browser_Navigating;
        }

        public bool _connected { get; set; }
        public string _file { get; set; }
        public string _url { get; set; }

        public CErrorData _showError
        {
            get { return _error; }
            set
            {
                _error = value;
                _errorLbl.Text = "Error " + value.errCode + ": " + value.errUri;
                value.errDisplayed = true;
                // Each 401 opens another dialog; since the presenter retries at once, a wrong
                // password leads to a new 401 and a new dialog, until the right password or
                // Cancel.
                if (value.errCode == 401)
                {
                    // The presenter retries at once with the password handed here; an empty one stops it.
                    _presenter.SetUserData("Authorization=:" + AskPassword());
                }
            }
        }

        private string AskPassword()
        {
            // A modal dialog built in code, where Enter and Escape press OK and Cancel through
            // AcceptButton and CancelButton. Closing it any way but OK returns an empty string.
            // Typing "secret" and pressing OK makes the setter hand over "Authorization=:secret",
            // with an empty user name before the colon.
            using (Form dialog = new Form { Text = "Password", FormBorderStyle = FormBorderStyle.FixedDialog, ClientSize = new System.Drawing.Size(240, 50) })
            {
                TextBox passwordBox = new TextBox { UseSystemPasswordChar = true, Dock = DockStyle.Top };
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Left };
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
                dialog.Controls.AddRange(new Control[] { ok, cancel, passwordBox });
                dialog.AcceptButton = ok;
                dialog.CancelButton = cancel;
                return dialog.ShowDialog() == DialogResult.OK ? passwordBox.Text : string.Empty;
            }
        }

        public string SaveFile(string uri, string filename)
        {
            // Downloads synchronously, blocking the window until done; the WebClient is disposed
            // either way and the given file name is returned.
            using (WebClient client = new WebClient())
            {
                client.DownloadFile(uri, filename);
            }
            return filename;
        }

        public bool CloseUI()
        {
            Close();
            return true;
        }

        private void ShowPage(string file)
        {
            DebugOutput.WriteLine("ToolboxProxyUI: showing <{0}>", DebugOutput.MediumVerbosity, file);
            // An empty name is what the presenter returns when the request failed; the browser
            // then keeps its current page and _file keeps its value.
            if (file.Length > 0)
            {
                // Only a 401 message is cleared when a page arrives, since that page means the
                // password was accepted; text of any other error stays on the label.
                if (_error.errCode == 401)
                {
                    _errorLbl.Text = string.Empty;
                }
                // _file must be set before Navigate. The Navigating event that Navigate raises is
                // let through only when its path equals _file; otherwise it would be cancelled and
                // requested from the presenter again.
                _file = file;
                // _url keeps the printer address the presenter last fetched, beside the local file
                // that shows it.
                _url = _presenter._currentURLpage;
                _browser.Navigate(file);
            }
        }

        private void _browser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            // The page just shown goes through; every other address is asked of the presenter.
            if (e.Url.IsFile && e.Url.LocalPath == _file)
            {
                return;
            }
            // Cancelling first keeps the browser from loading the clicked address itself. The full
            // URL goes to the presenter, and a failed request leaves the page as it was.
            e.Cancel = true;
            ShowPage(_presenter.GetWebPageFromUrl(e.Url.ToString(), string.Empty, false));
        }
    }
}
