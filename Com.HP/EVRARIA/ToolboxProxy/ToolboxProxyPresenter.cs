/*
 * Serves a device's embedded web pages to a browser view from local files. GetWebPageFromUrl maps
 * each URI to a file in a per-port cache folder. It fetches the page through LedmXmlObjectManager
 * with a raw GET, or PostRequest for form data, then strips device paths so links resolve on disk.
 * ParseWebPages then fetches linked pages depth first, and Convert2FinalReferences swaps known
 * URIs for their saved names. The methods share the retrieved and parsed caches, the URI-to-file
 * map, an error table, the password and the connection flag, which events and timeouts update.
 * Initialize must run first to set the cache folder; ForceRefresh empties the fetch caches.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Runtime.Serialization.Formatters.Soap;

using Com.HP.EVRARIA.ToolboxProxyLib;
using Com.HP.App.HPTools;
using Com.HP.App.HPTools.HPDebug;
using Com.HP.App.HPToolkit;
using Com.HP.App.HPToolkit.HPDevice;

using HPServiceCommunicator;
using DeviceInformation;
using DeviceInformation.LEDM;
using System.Windows.Forms;
namespace Com.HP.EVRARIA.ToolboxProxy
{
    public class ToolboxProxyPresenter : IToolboxProxyExeSide
    {
        /// <summary>
        /// Relative folder under the user's local application data folder; GetTempFolderPath
        /// appends the device port name to it to form one cache folder per device.
        /// </summary>
        private const string PROXYDIR = "HP\\HPEWSProxy\\";
        private const string HTTP = "http:";
        private const string HTTPS = "https:";
        private const string HPDEVICE = "/hp/device/";
        /// <summary>
        /// Default page, used when an empty URI arrives; it also yields _masterFile. Its query
        /// holds a literal "&amp;amp;", which GetFileNameFromURI turns into "-".
        /// </summary>
        private const string INITIAL_PAGE_REQUEST = "info_deviceStatus.html?tab=Status&amp;menu=DevStatus";
        /// <summary>
        /// Convert2LocalReferences appends this to the refresh icon's link, so a click returns as
        /// the initial page plus this suffix, which GetWebPageFromUrl and ForceRefresh recognise.
        /// </summary>
        private const string REFRESH_REQUEST = "&DeviceRefreshClicked";
        /// <summary>
        /// Prefix SetUserData requires before the user:password pair.
        /// </summary>
        private const string AUTHORIZATION = "Authorization=";
        /// <summary>
        /// SILENTERRORHANDLER through ONERROR are joined in AddSilentErrorToWirelessJs into a
        /// script prefix that installs a window.onerror handler showing an alert;
        /// SILENTERRORHANDLER also marks the prefix as already present.
        /// </summary>
        private const string SILENTERRORHANDLER = "function silentErrorHandler() {\n";
        private const string ALERTSTART = "alert (\n";
        private const string QUOTES = "\"";
        private const string ALERTEND = ")\n";
        private const string RETURNTRUE = "return true;}\n";
        private const string ONERROR = "window.onerror=silentErrorHandler; \n";
        /// <summary>
        /// NEWLINERETURN splits an error text into lines; ESCAPESLASHNPLUSQUOTE rejoins them so
        /// each break becomes an escaped \n, a closing quote, a plus and an opening quote in the
        /// generated script.
        /// </summary>
        private const string NEWLINERETURN = "\r\n";
        private const string ESCAPESLASHNPLUSQUOTE = "\\n\" + \"";
        /// <summary>
        /// Receives the connection state through _connected and the error to show through
        /// _showError.
        /// </summary>
        private IToolboxProxyDataView _view;

        /// <summary>
        /// Sends the raw HTTP GET and POST requests to the device and holds the password sent with
        /// them; it is created in InitializeObjectManager, which GetRequest calls while this is
        /// null.
        /// </summary>
        private LedmXmlObjectManager _xmlObjects;

        /// <summary>
        /// Local folder where every retrieved file is written; Initialize sets it, and
        /// GetURIfromFilename may add a trailing separator to it.
        /// </summary>
        public string _masterFolder = string.Empty;
        public string _errorFile = string.Empty;
        /// <summary>
        /// Local file for the initial status page, computed in Initialize.
        /// </summary>
        private string _masterFile = string.Empty;

        /// <summary>
        /// URI of the page last requested through GetWebPageFromUrl; DisplayError only shows an
        /// error whose URI equals this.
        /// </summary>
        public string _currentURLpage;
        /// <summary>
        /// Full local paths of non-HTML files already fetched; GetRequest skips the fetch for a
        /// path listed here. GetRequest never adds HTML names, so pages are fetched again on every
        /// request.
        /// </summary>
        private StringCollection _filesRetrieved;
        /// <summary>
        /// Local HTML files ParseWebPages has already scanned; it stops repeat parsing and endless
        /// recursion when pages link to each other.
        /// </summary>
        private StringCollection _filesParsed;
        private StringCollection _filesToParse;
        /// <summary>
        /// _pwd is the last password from SetUserData or from a password form post, copied into
        /// _xmlObjects before requests; _pwdRetried is the password already retried after a 401, so
        /// each distinct value is retried once.
        /// </summary>
        private string _user = string.Empty;
        private string _pwd = string.Empty;
        private string _pwdRetried = string.Empty;

        /// <summary>
        /// Maps a URI, exactly as passed to GetFileNameFromURI, to its local file name, for .html
        /// names only; the first mapping for a URI is kept. GetURIfromFilename and
        /// Convert2FinalReferences read it.
        /// </summary>
        private Hashtable _uriFileHash;
        /// <summary>
        /// Maps a request string to its CErrorData for failed responses other than 904 and 401;
        /// nothing here removes entries, so a cached page re-shows its error on later requests.
        /// </summary>
        private Hashtable _errorList;

        private bool _isNetworked;
        /// <summary>
        /// Set in the constructor, by connection events and by a 904 response; while false,
        /// GetRequest fails at once and reports a 904 error.
        /// </summary>
        private bool _isConnected;
        private bool _displayingOldPages;
        private bool _displayingWebProxy;

        private ArrayList _devicePtrList;
        private ClientDevice _device;
        /// <summary>
        /// Service handle passed on when LedmXmlObjectManager is created.
        /// </summary>
        private IHPLaserJetService _hsc;

        #region Public Methods

        //************************
        // PUBLIC METHODS
        //************************

        /// <summary>
        /// Constructor
        /// </summary>
        public ToolboxProxyPresenter(IToolboxProxyDataView view, ClientDevice device, IHPLaserJetService hsc)
        {
            _view = view;
            _device = device;

            // With a null device _isConnected stays false, so InitializeObjectManager and
            // GetRequest will not contact a device.
            if (_device != null)
            {
                _isConnected = _device.IsConnected;
            }

            _hsc = hsc;

            _masterFile = string.Empty;
            // The collections must exist before Initialize runs, because Initialize calls
            // GetFileNameFromURI, which writes to _uriFileHash.
            _filesRetrieved = new StringCollection();
            _filesParsed = new StringCollection();
            _filesToParse = new StringCollection();
            _devicePtrList = new ArrayList();
            _errorList = new Hashtable();
            _uriFileHash = new Hashtable();

            // Subscribes to connection events and sets _masterFolder; with a null device it
            // returns early and _masterFolder stays empty.
            Initialize(device);
        }

        /// <summary>
        /// Initializer for the XML objects
        /// </summary>
        /// <param name="device"></param>
        /// <param name="hsc"></param>
        /// <returns></returns>
        public bool InitializeObjectManager(ClientDevice device, IHPLaserJetService hsc)
        {
            // Returns true only when a connected device produced a manager; on an exception it
            // logs and returns false, leaving _xmlObjects unchanged.
            bool bRetVal = false;

            // Tests the cached _isConnected rather than the device's own flag, so a disconnect
            // reported through events blocks creation.
            if (device != null && _isConnected)
            {
                try
                {
                    _xmlObjects = new LedmXmlObjectManager(device, device.DevGuid, hsc, _isConnected);

                    if (_xmlObjects != null)
                    {
                        bRetVal = true;
                    }
                }
                catch (Exception e)
                {
                    DebugOutput.WriteLine("Exception caught in GetWebPages: {0} {1}", (int)TraceLevel.Trace3, e.Message, e.StackTrace);
                }

            }
            else
            {
                DebugOutput.WriteLine("Device is not connected -- exitting", (int)TraceLevel.Trace1);
            }

            return bRetVal;

        }

        /// <summary>
        /// Handle POST requests to determine if the POST data is requesting
        /// a new master file
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="data"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        private string PostRequest(string uri, string data, string filename)
        {
            // Posts form data. If the reply body mentions .html, the page at the reply's Location
            // is fetched, rewritten and parsed, and its local path returned. A failure returns an
            // empty name; any other outcome returns filename unchanged.
            bool isError = false;
            bool bResetPassword = false;

            if (data.Length > 0)
            {
                DeviceResponse devResponse = null;
                string workingURI = MassageURI(uri);

                DebugOutput.WriteLine("PostRequest : {0} : data length : {1}", (int)TraceLevel.Trace3, workingURI, data.Length);

                // _xmlObjects must already exist here, because this path does not create it the
                // way GetRequest does.
                devResponse = _xmlObjects.RawHttpPostRequest(workingURI, data);

                if (devResponse.ResponseBuffer != null)
                {
                    string rspBuffer = Encoding.ASCII.GetString(devResponse.ResponseBuffer);

                    DebugOutput.WriteLine("PostRequest: Response recvd : Loc: {0}, Code : {1},  Buffer : {2}", (int)TraceLevel.Trace3, devResponse.Location, devResponse.ResponseCode, rspBuffer);

                    // Only a body naming an HTML page leads to following the Location; any other
                    // successful body leaves filename as passed in.
                    if (rspBuffer.Contains(".html"))
                    {
                        string locationUri = GetURIFromResponse(devResponse.Location);

                        string newFilename = System.IO.Path.Combine(_masterFolder, GetFileNameFromURI(locationUri, ""));

                        // Dropping the target from both caches forces a new fetch and parse, since
                        // the post may have changed the page.
                        if (_filesRetrieved.Contains(newFilename))
                        {
                            _filesRetrieved.Remove(newFilename);
                        }

                        if (_filesParsed.Contains(newFilename))
                        {
                            _filesParsed.Remove(newFilename);
                        }

                        string uriLc = workingURI.ToLower();
                        string dataLc = data.ToLower();

                        // For a post to a password page, each token equal to "password" (any case)
                        // takes the following token as _pwd, and the last match wins. For example
                        // "Password=abc&Confirm=abc" splits into Password, abc, Confirm, abc and
                        // sets _pwd to abc.
                        if (uriLc.Contains("password") && dataLc.Contains("password="))
                        {
                            char[] cSplit = { '=', '&' };
                            string[] sSplit = data.Split(cSplit);

                            int nSplit = sSplit.Count();

                            if (nSplit > 0)
                            {
                                for (int i = 0; i < nSplit; i++)
                                {
                                    if (sSplit[i].ToLower() == "password" && i + 1 < nSplit)
                                    {
                                        _pwd = sSplit[i + 1];
                                    }
                                }
                            }
                        }

                        // The manager gets the password before the follow-up GET, so that GET goes
                        // out with the newly posted value.
                        if (_pwd != string.Empty)
                        {
                            _xmlObjects.Password = _pwd;
                        }

                        if (!GetRequest(locationUri, newFilename))
                        {
                            DebugOutput.WriteLine("PostRequest: Error getting web page : {0}", (int)TraceLevel.Trace3, locationUri);
                            isError = true;
                        }
                        else
                        {
                            // Same order as GetWebPageFromUrl: strip device paths, fetch and
                            // rewrite linked pages, then replace known URIs with local names.
                            Convert2LocalReferences(newFilename);

                            if (!_filesParsed.Contains(newFilename))
                            {
                                ParseWebPages(newFilename);

                                if (_filesToParse.Contains(newFilename))
                                {
                                    DebugOutput.WriteLine("PostRequest: _filesToParse --> Removing {0}", (int)TraceLevel.Trace3, newFilename);
                                    _filesToParse.Remove(newFilename);
                                }

                                Convert2FinalReferences(newFilename);
                            }
                            else
                            {
                                DebugOutput.WriteLine("PostRequest: Already Parsed file *n* : {0}", (int)TraceLevel.Trace3, newFilename);
                            }

                            return newFilename;
                        }

                    }
                }
                else
                {
                    DebugOutput.WriteLine("PostRequest: RawHttpPostRequest RESPONSE error code : {0}", (int)TraceLevel.Trace3, devResponse.ResponseCode);
                    isError = true;

                    // HandleError records the failure and returns true only for a 401 while
                    // connected.
                    bResetPassword = HandleError(uri, filename, workingURI, devResponse);
                }


            }


            if (isError)
            {
                DebugOutput.WriteLine("PostRequest: ERROR posting data, try to get webpage", (int)TraceLevel.Trace1);
                filename = string.Empty;
            }

            // Retries the same post once per distinct password. _pwdRetried is set before the
            // recursive call, so a second 401 with the same password ends the recursion.
            if (bResetPassword == true && _pwd != string.Empty && _pwd != _pwdRetried)
            {
                _pwdRetried = _pwd;
                _xmlObjects.Password = _pwd;
                filename = PostRequest(uri, data, filename);
            }

            return filename;
        }

        /// <summary>
        /// Main entry point to display a new web page : 
        /// 1. query the device via web server
        /// 2. replace host references with local file references 
        /// 3. parse embedded html links in the HTML page 
        /// retrieve those referenced html pages 
        /// replace host references with local references in those pages
        /// return the HTML page referenced by the URI
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public string GetWebPageFromUrl(string uri, string data, bool forceRefresh)
        {
            // data may be null when this line logs, but it must be non-null once the early returns
            // are passed, because its Length chooses POST over GET; an empty string means GET.
            DebugOutput.WriteLine("GetWebPageFromUrl: uri : {0} data length: {1} forceRefresh: {2}", (int)TraceLevel.Trace3, uri, (data == null ? 0 : data.Length), forceRefresh);
            // An empty URI falls back to the initial status page.
            if (uri == string.Empty)
            {
                DebugOutput.WriteLine("Cannot display empty url assuming initial url", (int)TraceLevel.Trace3);
                uri = HPDEVICE + INITIAL_PAGE_REQUEST;
            }

            string filename = "";
            string workingURI = "";

            // A URI that does not contain the cache folder is a device path, so its local name is
            // derived from it. Otherwise the URI is already a local file, such as a saved page the
            // browser opened, and the device URI is looked up in reverse. With an empty
            // _masterFolder every URI takes the second branch.
            if (!uri.Contains(_masterFolder))
            {
                filename = System.IO.Path.Combine(_masterFolder, GetFileNameFromURI(uri, ""));
                workingURI = MassageURI(uri);
            }
            else // in case read data from file
            {
                filename = uri;
                workingURI = GetURIfromFilename(uri);
            }

            // Recorded before any early return, so later errors are compared against this page.
            _currentURLpage = workingURI;

            bool refreshFlagged = false;

            ///
            /// This is a patch for the refresh function. We now know that we should have cleared the
            /// collections and we should retrieve the page. We should probably revisit this.
            ///

            string refreshRequest = HPDEVICE + INITIAL_PAGE_REQUEST + REFRESH_REQUEST;

            // Either the refresh marker or forceRefresh empties the fetch and parse caches; only
            // the exact marker is also rewritten to the plain initial page.
            if (workingURI == refreshRequest || forceRefresh == true)
            {
                workingURI = ForceRefresh(workingURI);                
            }

            // Absolute http or https links, javascript WindowOpen calls and about:blank are not
            // served from the cache; the check uses the raw uri, and an empty name is returned for
            // them.
            if (uri.Contains("javascript:WindowOpen") || uri.Contains(HTTP) || uri.Contains(HTTPS) || uri.Contains("about:blank"))
            {
                filename = string.Empty;
                DebugOutput.WriteLine("In GetWebPageFromUrl uri is {0}, filename is empty", (int)TraceLevel.Trace1, uri);
                return filename;
            }

            // Navigation scripts such as javascript:history.back() also yield an empty name.
            if (workingURI.Contains("history."))
            {
                filename = string.Empty;
                DebugOutput.WriteLine("In GetWebPageFromUrl uri is {0}, filename is empty", (int)TraceLevel.Trace1, uri);

                return filename;
            }


            // Non-empty data is a form submit; PostRequest then decides which file is returned.
            if (data.Length > 0)
            {
                filename = PostRequest(uri, data, filename);
                return filename;
            }

            if (_pwd != string.Empty)
            {
                _xmlObjects.Password = _pwd;
            }

            // Get begin requests and make any GETs  needed
            // to replace all host copies with local copies
            if (GetRequest(workingURI, filename) == false)
            {
                // An empty name means there is no page; Convert2FinalReferences below returns at
                // once for it, since the extension is not .html.
                DebugOutput.WriteLine("Error getting web page : {0}", (int)TraceLevel.Trace3, workingURI);
                filename = string.Empty;
            }
            else
            {

                if (refreshFlagged == true)
                {
                    DebugOutput.WriteLine("Error posting data to web page but able to retrieve the webpage", (int)TraceLevel.Trace1);
                }

                // return expected file
                Convert2LocalReferences(filename);

                // Only HTML pages are scanned for links; a page already parsed skips the scan but
                // is still rewritten below.
                if (filename.EndsWith("html"))
                {
                    if (!_filesParsed.Contains(filename))
                    {
                        ParseWebPages(filename);

                        if (_filesToParse.Contains(filename))
                        {
                            DebugOutput.WriteLine("_filesToParse --> Removing {0}", (int)TraceLevel.Trace3, filename);
                            _filesToParse.Remove(filename);
                        }

                        Convert2FinalReferences(filename);
                    }
                    else
                    {
                        DebugOutput.WriteLine("Already Parsed file *n* : {0}", (int)TraceLevel.Trace3, filename);
                    }
                }

            }

            DebugOutput.WriteLine("In GetWebPageFromUrl uri is {0}, filename is {1}", (int)TraceLevel.Trace1, uri, filename);

            // Runs on every path, including pages parsed earlier, so mappings added to
            // _uriFileHash since the last rewrite are applied as well.
            Convert2FinalReferences(filename);

            return filename;
        }

        /// <summary>
        /// Retrieve user/password info from POST data and store it 
        /// </summary>
        /// <param name="data"></param>
        public void SetUserData(string data)
        {
            // Input must be "Authorization=user:password"; for example "Authorization=admin:abc"
            // sets _user to admin and _pwd to abc, with the text taken as is. Text after a second
            // colon is dropped, and input without the prefix or a colon changes nothing.
            if (data != null && data.Length > 0)
            {
                if (data.StartsWith(AUTHORIZATION))
                {
                    string decodedData = data.Substring(AUTHORIZATION.Length);

                    if (decodedData.Contains(":"))
                    {
                        string[] authData = decodedData.Split(':');

                        if (authData.Count() > 1)
                        {
                            _user = authData[0];
                            _pwd = authData[1];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Initialize important persistent variables  
        /// </summary>
        /// <param name="device"></param>
        public void Initialize(ClientDevice device)
        {
            // The device is stored even when null, in which case nothing else is set up.
            _device = device;

            if (device == null)
            {
                return;
            }

            // Connection changes arrive through DeviceConnectionState, which filters them by this
            // device's GUID; each call to Initialize adds one more subscription.
            device.DeviceList.DeviceConnectionStateEvent += new DeviceConnectionStateEventHandler(DeviceConnectionState);

            _view._connected = _isConnected;

            // Uses one cache folder per port name, created if it is missing.
            _masterFolder = GetTempFolderPath(device.PortName);

            string uri = HPDEVICE + INITIAL_PAGE_REQUEST;
            // Computing the name also records the initial page's mapping in _uriFileHash.
            _masterFile = System.IO.Path.Combine(_masterFolder, GetFileNameFromURI(uri, ""));

            DisplayingOldPages = false;
            DisplayingWebProxy = false;
        }

        /// <summary>
        /// Adjust the uri requested to return the proper file name (i.e. remove the
        /// root directory etc.)
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public string MassageURI(string uri)
        {
            string converted = uri;

            string rootDir = _masterFolder;

            if (!rootDir.EndsWith("\\"))
            {
                rootDir += "\\";
            }

            string rootDirEscaped = rootDir;

            // The browser may report the folder with spaces encoded as %20, so both spellings are
            // replaced.
            if (rootDirEscaped.Contains(" "))
            {
                rootDirEscaped = rootDirEscaped.Replace(" ", "%20"); // Look for escape sequence for space
            }

            // For some reason when the file is saved to disk 
            // by the WebBrowser control,  it's back to 
            // WebBrowser control's follow the URI without the root directory
            if (converted.StartsWith("file:///"))
            {
                converted = converted.Replace("file:///", "");
            }

            if (converted.Contains('/'))
            {
                converted = converted.Replace('/', '\\');
            }

            if (converted.Contains(rootDir))
            {
                converted = converted.Replace(rootDir, HPDEVICE);
            }

            if (converted.Contains(rootDirEscaped))
            {
                converted = converted.Replace(rootDirEscaped, HPDEVICE);
            }

            converted = converted.Replace('\\', '/');

            // Everything up to and including the first colon is cut, removing any drive letter or
            // scheme left over. For example C:\other\x.html becomes C:/other/x.html and then
            // /other/x.html, and about:blank becomes blank.
            if (converted.Contains(':'))
            {
                converted = converted.Substring(converted.IndexOf(':') + 1);
            }

            DebugOutput.WriteLine("MassageURI converts {0} to {1}", (int)TraceLevel.Trace3, uri, converted);
            return converted;
        }

        /// <summary>
        /// Gets proxy temp folder path
        /// </summary>
        /// <returns></returns>
        public string GetTempFolderPath(string portname)
        {
            // The port name is used unchanged as the last folder name.
            string temppath = PROXYDIR + portname;
            string proxyPath = (System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), temppath));

            if (!(Directory.Exists(proxyPath)))
            {
                // The user's own folder: C:\Documents and Settings\<user>\Local Settings\Application Data\HP\HPEWSProxy\
                Directory.CreateDirectory(proxyPath);
            }

            return proxyPath;
        }

        /// <summary>
        /// This routine assumes the the filename.html offset from the local html directory 
        /// mirrors the URI offset from the root directory.  For example, a URI to 
        /// /hp/device/index.html is stored in the file index.html.  A URI 'info_device_status.html?id=test is stored in the 
        /// file info_device_status_test.html. 
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public string GetFileNameFromURI(string uri, string ext)
        {
            // Flattens a URI into one file name. For
            // /hp/device/info_deviceStatus.html?tab=Status&amp;menu=DevStatus, "?" becomes "_" and
            // "&amp;" becomes "-". The last segment keeps ".html" as its extension, which is
            // appended again to give info_deviceStatus.html_tab=Status-menu=DevStatus.html.
            // /hp/device/index.html gives index.html.
            string modifiedUri = uri;
            if (modifiedUri.Contains('?'))
            {
                modifiedUri = modifiedUri.Replace('?', '_');
            }

            // %3f and %3F are the URL-encoded "?", and %26 below is the encoded "&".
            if (modifiedUri.Contains("%3f"))
            {
                modifiedUri = modifiedUri.Replace("%3f", "_");
            }


            if (modifiedUri.Contains("%3F"))
            {
                modifiedUri = modifiedUri.Replace("%3F", "_");
            }


            // "&amp;" must be replaced before the bare "&", which would otherwise leave "-amp;".
            if (modifiedUri.Contains("&amp;"))
            {
                modifiedUri = modifiedUri.Replace("&amp;", "-");
            }

            if (modifiedUri.Contains('&'))
            {
                modifiedUri = modifiedUri.Replace('&', '-');
            }

            if (modifiedUri.Contains("%26"))
            {
                modifiedUri = modifiedUri.Replace("%26", "-");
            }

            string underscoredExtension = string.Empty;
            string filename = string.Empty;

            // Only the first path segment containing a dot is used and the folders are dropped, so
            // pages of the same name in different folders map to one local file.
            if (modifiedUri.Contains('\\') || modifiedUri.Contains('/'))
            {
                char[] szSplits = { '\\', '/' };
                string[] split = modifiedUri.Split(szSplits);
                foreach (string str in split)
                {
                    if (str.Contains('.'))
                    {
                        filename = str;

                        // The extension runs from the first dot to the next "_", which marks where
                        // the query began, or else to the end. With no query, the extension is
                        // also cut from filename so that it is appended only once below.
                        int subIndex = str.IndexOf('.');
                        int modIndex = str.IndexOf('_', subIndex);

                        if (modIndex > -1)
                        {
                            underscoredExtension = str.Substring(subIndex, modIndex - subIndex);
                            break;
                        }
                        else
                        {
                            underscoredExtension = str.Substring(str.IndexOf('.'));
                            filename = filename.Replace(underscoredExtension, "");
                            break;
                        }

                    }
                }
            }
            else if (modifiedUri.Contains('.'))
            {
                // Applies the same extension rule to a bare name that has no slashes.
                filename = modifiedUri;

                int subIndex = modifiedUri.IndexOf('.');
                int modIndex = modifiedUri.IndexOf('_', subIndex);

                if (modIndex > -1)
                {
                    underscoredExtension = modifiedUri.Substring(subIndex, modIndex - subIndex);
                }
                else
                {
                    underscoredExtension = modifiedUri.Substring(modifiedUri.IndexOf('.'));
                    filename = filename.Replace(underscoredExtension, "");
                }
            }
            else
            {
                // A name without a dot is used unchanged, with no extension to append.
                filename = modifiedUri;
            }

            if (filename != string.Empty)
            {
                if (filename.EndsWith(underscoredExtension))
                {
                    filename = filename.TrimEnd(underscoredExtension.ToCharArray());
                }

                // A non-empty ext replaces the detected extension; the callers here all pass "",
                // so the detected one is appended.
                if (ext != string.Empty)
                {
                    filename += ext;
                }
                else
                {
                    filename += underscoredExtension;
                }
            }

            DebugOutput.WriteLine("Uri {0} converted to filename {1}", (int)TraceLevel.Trace3, uri, filename);

            // Only HTML names enter _uriFileHash, keyed by the URI exactly as given, so
            // /hp/device/a.html and a.html are separate keys.
            if (filename.EndsWith(".html"))
            {
                if (!_uriFileHash.Contains(uri))
                {
                    DebugOutput.WriteLine("Added to _uriFileHash", (int)TraceLevel.Trace3);
                    _uriFileHash.Add(uri, filename);
                }
                else
                {
                    DebugOutput.WriteLine("uri is already in _uriFileHash", (int)TraceLevel.Trace3);
                }
            }

            return filename;
        }

        /// <summary>
        /// Log unsupported HTML errors.  Only want to displayed the error if it is for
        /// the current URL being displayed
        /// 
        /// If an error is logged, display in the UI
        /// </summary>
        /// <param name="uri"></param>
        private void DisplayError(string uri)
        {
            // Shows a recorded error only when it belongs to the page being displayed; errors
            // recorded for linked resources stay in _errorList and are not shown.
            if (_isConnected && _errorList.ContainsKey(uri))
            {
                IDictionaryEnumerator enumerator = _errorList.GetEnumerator();
                CErrorData err = null;

                while (enumerator.MoveNext())
                {
                    string key = (string)enumerator.Key;
                    err = (CErrorData)enumerator.Value;

                    if (key == uri && uri == _currentURLpage)
                    {
                        // Hands the error to the view; the first match returns, since Hashtable
                        // keys are unique.
                        _view._showError = err;
                        return;
                    }
                }
            }

        }

        /// <summary>
        /// Main entry point to request webpage and replace host picture references
        /// with local ones
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="filenametoSave"></param>
        public bool GetRequest(string uri, string filenametoSave)
        {
            // Fetches uri into filenametoSave. It returns true when the file was written or was
            // already fetched, and false on a failed fetch or while disconnected.
            bool retValue = false;

            DebugOutput.WriteLine("GetRequest Uri: {0} Filename : {1}", (int)TraceLevel.Trace3, uri, filenametoSave);
            bool bResetPassword = false;

            if (!_filesRetrieved.Contains(filenametoSave))
            {

                string savedUri = uri;

                // While disconnected, a 904 error, the code HandleError treats as a timeout, goes
                // to the view, and false is returned without retrying.
                if (_isConnected == false)
                {
                    CErrorData err = new CErrorData();
                    err.errCode = 904;
                    err.errDisplayed = false;
                    err.errFilename = filenametoSave;
                    err.errUri = uri;

                    _view._showError = err;

                    return retValue;
                }

                // Marking the file before the fetch stops recursive parsing from requesting the
                // same resource again during this call; the mark is removed below if the fetch
                // fails.
                if (filenametoSave.EndsWith("html") == false)
                {
                    _filesRetrieved.Add(filenametoSave);
                    DebugOutput.WriteLine("_filesRetrieved --> Adding {0}", (int)TraceLevel.Trace3, filenametoSave);
                }

                try
                {
                    DeviceResponse response = null;

                    // The manager is created on first use; if creation fails, _xmlObjects stays
                    // null, the request below throws, and the catch turns that into a false
                    // result.
                    if (_xmlObjects == null)
                    {
                        InitializeObjectManager(_device, _hsc);

                    }

                    // Spaces are percent-encoded for the request only; error handling and
                    // recursion still use the original uri.
                    if (savedUri.Contains(" "))
                    {
                        savedUri = savedUri.Replace(" ", "%20");
                    }

                    response = _xmlObjects.RawHttpGetRequest(savedUri);

                    if (response != null && response.ResponseBuffer != null)
                    {

                        int bufferLength = response.ResponseBuffer.Length;

                        // FileMode.Create overwrites any earlier copy with the new response bytes.
                        using (FileStream fs = new FileStream(filenametoSave, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                        {
                            fs.Write(response.ResponseBuffer, 0, bufferLength);
                            fs.Close();

                            retValue = true;


                            // wireless.js receives the error handler prefix, whose alert text is
                            // read from the view's current error.
                            if (filenametoSave.Contains("wireless.js"))
                            {
                                AddSilentErrorToWirelessJs(filenametoSave);
                            }
                        }

                        // Convert2LocalReferences returns at once for non-HTML names, so only
                        // pages are rewritten; a second run later finds no device paths left.
                        Convert2LocalReferences(filenametoSave);
                    }
                    else
                    {
                        // A response without a body is an HTTP error and goes to HandleError; a
                        // null response is only a failed fetch with no error record.
                        if (response != null)
                        {
                            bResetPassword = HandleError(uri, filenametoSave, savedUri, response);
                        }
                    }
                }
                catch (Exception e)
                {
                    DebugOutput.WriteLine("Exception caught in GetRequest: {0} {1}", (int)TraceLevel.Trace3, e.Message, e.StackTrace);
                }

                // Removes the early mark so a later call can try the fetch again.
                if (retValue == false)
                {
                    _filesRetrieved.Remove(filenametoSave);
                }
            }
            else
            {
                // For a cached file, any error recorded for this URI is shown again and the call
                // still reports success.
                if (_isConnected && _errorList.ContainsKey(uri))
                {
                    this.DisplayError(uri);
                }
                else
                {
                    DebugOutput.WriteLine("Already retrieved file : {0}", (int)TraceLevel.Trace3, uri);
                }

                retValue = true;
            }

            // After a 401, if a password is set that has not been retried yet, the manager gets it
            // and the fetch runs once more. The mark is cleared so the recursive call does not
            // take the cached branch.
            if (bResetPassword == true)
            {
                if (_pwd != string.Empty && _pwd != _pwdRetried)
                {
                    _pwdRetried = _pwd;
                    _xmlObjects.Password = _pwd;

                    if (_filesRetrieved.Contains(filenametoSave))
                    {
                        _filesRetrieved.Remove(filenametoSave);
                    }

                    retValue = this.GetRequest(uri, filenametoSave);
                }
            }
            else
            {
                // Shows a recorded error if this URI is the current page; the 401 path skips this
                // because HandleError already handed its error to the view.
                this.DisplayError(uri);
            }

            return retValue;
        }

        /// <summary>
        /// Parse HTML file looking for HTML links or references to other files
        /// and make get requests on them so that we can replace all host references
        /// with local ones
        /// </summary>
        /// <param name="filetoParse"></param>
        public void ParseWebPages(string filetoParse)
        {
            // The page is marked as parsed before scanning, so recursion through links back to it
            // stops. The scan is depth first: each linked HTML page is fetched and parsed in full
            // before the next link is handled.
            DebugOutput.WriteLine("_filesParsed *1* --> Adding {0}", (int)TraceLevel.Trace3, filetoParse);
            _filesParsed.Add(filetoParse);

            DebugOutput.WriteLine("Parsing file : {0}", (int)TraceLevel.Trace3, filetoParse);
            HtmlParse theParser = new HtmlParse(filetoParse);

            if (theParser != null)
            {
                foreach (string link in theParser.Links)
                {
                    string workingLink = string.Empty;

                    // Links in a rewritten page have lost HPDEVICE, so relative ones get it back;
                    // for example a.html becomes /hp/device/a.html.
                    if (link.StartsWith(HPDEVICE))
                    {
                        workingLink = link;
                    }
                    else
                    {
                        workingLink = HPDEVICE + link;
                    }

                    DebugOutput.WriteLine("       Link : {0}", (int)TraceLevel.Trace3, workingLink);

                    string newFile = System.IO.Path.Combine(_masterFolder, GetFileNameFromURI(workingLink, ""));
                    {
                        if (_pwd != string.Empty)
                        {
                            _xmlObjects.Password = _pwd;
                        }

                        // A failed link is skipped while connected. After a disconnect the rest of
                        // the page is abandoned and the page is unmarked, so a later visit parses
                        // it again.
                        if (GetRequest(workingLink, newFile) == false)
                        {
                            DebugOutput.WriteLine("Error getting web page : {0}", (int)TraceLevel.Trace3, workingLink);
                            newFile = string.Empty;

                            if (_isConnected == true)
                            {
                                continue;
                            }
                            else
                            {
                                _filesParsed.Remove(filetoParse);
                                break;
                            }
                        }

                        // Only fetched HTML pages are followed recursively.
                        if (newFile.EndsWith("html"))
                        {
                            if (!_filesParsed.Contains(newFile))
                            {
                                ParseWebPages(newFile);

                                Convert2LocalReferences(newFile);
                            }
                            else
                            {
                                DebugOutput.WriteLine("Already Parsed file *3* : {0}", (int)TraceLevel.Trace3, newFile);
                            }
                        }

                    }
                }

                // References are not fetched here. Computing each name records .html references in
                // _uriFileHash, so Convert2FinalReferences can map them.
                foreach (string reference in theParser.References)
                {
                    string workingRef = string.Empty;

                    // Absolute http and https references are left alone.
                    if ((!reference.StartsWith(HTTP)) && (!reference.StartsWith(HTTPS)))
                    {
                        workingRef = HPDEVICE + reference;

                        DebugOutput.WriteLine("       Reference (No GET) : {0}", (int)TraceLevel.Trace3, workingRef);

                        string referenceFileName = GetFileNameFromURI(workingRef, "");
                        DebugOutput.WriteLine("       Filename (No GET): {0}", (int)TraceLevel.Trace3, referenceFileName);
                    }
                }
            }

            return;
        }

        /// <summary>
        /// Loop through our dictionary finding the uri match
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public string GetURIfromFilename(string filename)
        {
            // Reverse lookup from a local file to the URI that produced it. As a side effect,
            // _masterFolder itself gains a trailing separator if it lacked one.
            string workingname = filename;

            string masterpath = _masterFolder;

            if (!masterpath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
            {
                _masterFolder = _masterFolder + System.IO.Path.DirectorySeparatorChar.ToString();
            }

            if (workingname.Contains(_masterFolder))
            {
                workingname = workingname.Replace(_masterFolder, "");
            }

            string uri = "";

            IDictionaryEnumerator enumerator = _uriFileHash.GetEnumerator();

            // Linear search over the values; if two URIs map to the same file, the Hashtable's
            // enumeration order decides which is returned.
            while (enumerator.MoveNext())
            {
                string key = (string)enumerator.Key;
                string value = (string)enumerator.Value;

                if (value != string.Empty && workingname == value)
                {
                    uri = key;
                    break;
                }
            }

            // With no match, the bare local name is returned as the URI.
            if (uri == string.Empty)
            {
                if (!uri.Contains('.'))
                {
                    uri = workingname;
                }
            }

            return uri;
        }

        /// <summary>
        /// Adjust all HTML resource references in the file to point to 
        /// the local file.
        /// </summary>
        /// <param name="filename"></param>
        public void Convert2FinalReferences(string filename)
        {
            // Checked by extension, so an empty or non-HTML name returns at once.
            if (System.IO.Path.GetExtension(filename) != ".html")
            {
                return;
            }


            bool convertFile = false;
            DebugOutput.WriteLine("Convert2FinalReferences - {0}", (int)TraceLevel.Trace3, filename);

            string origData = string.Empty;

            using (StreamReader sr = new StreamReader(filename))
            {
                origData = sr.ReadToEnd();
            }

            string newData = origData;

            // Each known URI, stripped of HPDEVICE and wrapped in quotes, is replaced by the
            // quoted local name. For example
            // "info_deviceStatus.html?tab=Status&amp;menu=DevStatus" becomes
            // "info_deviceStatus.html_tab=Status-menu=DevStatus.html", so links with queries open
            // their saved copies.
            IDictionaryEnumerator enumerator = _uriFileHash.GetEnumerator();

            while (enumerator.MoveNext())
            {
                string key = (string)enumerator.Key;

                if (key.Contains(HPDEVICE))
                {
                    key = key.Replace(HPDEVICE, "");
                }

                // The quotes make only a whole quoted attribute value match, so a URI that is a
                // prefix of another one is not replaced inside it.
                if (key.StartsWith(QUOTES) == false)
                {
                    key = QUOTES + key + QUOTES;
                }

                string value = (string)enumerator.Value;

                if (value.StartsWith(QUOTES) == false)
                {
                    value = QUOTES + value + QUOTES;
                }

                if (value != string.Empty)
                {
                    if (newData.Contains(key))
                    {
                        newData = newData.Replace(key, value);
                    }
                }
            }

            // The file is written back only when something changed, as UTF-8 with a byte order
            // mark.
            if (origData != newData)
            {
                convertFile = true;
            }

            if (convertFile == true)
            {
                using (FileStream fs = new FileStream(filename, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    byte[] info = new UTF8Encoding(true).GetBytes(newData);
                    fs.Write(info, 0, info.Length);
                    fs.Close();
                }
            }
        }

        /// <summary>
        /// Write javascript to display error pop up window
        /// </summary>
        /// <param name="filename"></param>
        public void AddSilentErrorToWirelessJs(string filename)
        {
            if (!filename.Contains("wireless.js"))
            {
                return;
            }

            bool convertFile = false;
            DebugOutput.WriteLine("AddSilentErrorToWirelessJs - {0}", (int)TraceLevel.Trace3, filename);

            string origData = string.Empty;

            using (StreamReader sr = new StreamReader(filename))
            {
                origData = sr.ReadToEnd();
            }

            // The handler marker keeps the prefix from being added twice when the file is
            // processed again.
            if (!origData.Contains(SILENTERRORHANDLER))
            {
                string newData = string.Empty;

                // The alert text comes from the view's current error and is filled only for code
                // 400, from its errUri; any other code gives an empty alert. For example
                // "Bad\r\nInput" becomes "Bad\n" + "Input" in the alert call.
                CErrorData err = _view._showError;
                if (err.errCode == 400)
                {
                    string[] lines = err.errUri.Split(new string[] { NEWLINERETURN }, StringSplitOptions.None);
                    newData = string.Join(ESCAPESLASHNPLUSQUOTE, lines.Select(line => EscapeJsString(line)));
                }

                convertFile = true;

                string scriptAlert = SILENTERRORHANDLER;
                scriptAlert += ALERTSTART;
                scriptAlert += QUOTES + newData + QUOTES;
                scriptAlert += ALERTEND;
                scriptAlert += RETURNTRUE;
                scriptAlert += ONERROR;

                // The handler is placed before the original script, so window.onerror is set
                // before any of that script runs.
                origData = scriptAlert + origData;
            }

            if (convertFile == true)
            {
                using (FileStream fs = new FileStream(filename, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    byte[] info = new UTF8Encoding(true).GetBytes(origData);
                    fs.Write(info, 0, info.Length);
                    fs.Close();
                }
            }
        }

        /// <summary>
        /// Escape text for use inside a double-quoted JavaScript string literal
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private static string EscapeJsString(string text)
        {
            StringBuilder sb = new StringBuilder(text.Length);

            foreach (char c in text)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case '"': sb.Append("\\\""); break;
                    case '\'': sb.Append("\\'"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '<': sb.Append("\\u003c"); break;
                    case '>': sb.Append("\\u003e"); break;
                    default:
                        if (c < 0x20 || c == '\u2028' || c == '\u2029')
                        {
                            sb.AppendFormat("\\u{0:x4}", (int)c);
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Adjust all HTML resource references in the file to point host
        /// resources.
        /// </summary>
        /// <param name="filename"></param>
        public void Convert2LocalReferences(string filename)
        {
            if (System.IO.Path.GetExtension(filename) != ".html")
            {
                return;
            }

            bool convertFile = false;
            DebugOutput.WriteLine("Convert2LocalReferences - {0}", (int)TraceLevel.Trace3, filename);

            string data = string.Empty;

            using (StreamReader sr = new StreamReader(filename))
            {
                data = sr.ReadToEnd();
            }

            DebugOutput.WriteLine("Convert2LocalReferences -1. data length is {0}", (int)TraceLevel.Trace3, data.Length);

            // Removing every HPDEVICE occurrence turns /hp/device/x.html into x.html, which then
            // resolves next to the saved page in the cache folder.
            if (data.Contains(HPDEVICE))
            {
                convertFile = true;
                data = data.Replace(HPDEVICE, "");
                DebugOutput.WriteLine("Convert2LocalReferences -2. data length is {0}", (int)TraceLevel.Trace3, data.Length);
            }

            // A page without any meta tag gets a UTF-8 Content-Type right after <head>, matching
            // the UTF-8 bytes written below; the match is exact, so a head tag with attributes or
            // other casing is left unchanged.
            if (!data.Contains("<meta "))
            {
                convertFile = true;
                data = data.Replace("<head>", "<head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=UTF-8\" />");

                DebugOutput.WriteLine("Convert2LocalReferences -3. data length is {0}", (int)TraceLevel.Trace3, data.Length);
            }

            // The refresh link's href is extended with REFRESH_REQUEST, so the click comes back as
            // the refresh marker; the check first keeps an already rewritten page from getting the
            // suffix twice.
            if (!data.Contains(REFRESH_REQUEST))
            {
                if (data.Contains("\"><img src=\"icon_refresh.gif\""))
                {
                    convertFile = true;
                    data = data.Replace("\"><img src=\"icon_refresh.gif\"", "&DeviceRefreshClicked\"><img src=\"icon_refresh.gif\"");

                    DebugOutput.WriteLine("Convert2LocalReferences -4. data length is {0}", (int)TraceLevel.Trace3, data.Length);
                }
            }

            if (convertFile == true)
            {
                using (FileStream fs = new FileStream(filename, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    byte[] info = new UTF8Encoding(true).GetBytes(data);
                    fs.Write(info, 0, info.Length);
                    fs.Close();
                }
            }
        }

        /// <summary>
        /// Handle error responses from RawHttpGetManager
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="filenametoSave"></param>
        /// <param name="httpRequest"></param>
        /// <param name="devResponse"></param>
        /// <returns></returns>
        private bool HandleError(string uri, string filenametoSave, string httpRequest, DeviceResponse devResponse)
        {
            // Returns true only for a 401 while connected, which tells the caller to retry with
            // the stored password.
            bool bReset = false;

            DebugOutput.WriteLine("RawHttpGetRequest: RESPONSE error code : {0}", (int)TraceLevel.Trace3, devResponse.ResponseCode);

            // Unmarks the file so it can be fetched again.
            if (_filesRetrieved.Contains(filenametoSave))
            {
                _filesRetrieved.Remove(filenametoSave);
            }

            // While disconnected, the error is neither shown nor recorded.
            if (_isConnected == true)   // Implies this is not the result of plugging in the printer
            {
                CErrorData err = new CErrorData();
                err.errCode = (int)devResponse.ResponseCode;
                err.errDisplayed = false;
                err.errFilename = filenametoSave;
                err.errUri = uri;

                // A 904 marks the device disconnected through the same handler the connection
                // events use, which updates both _isConnected and the view, and the error is shown
                // at once.
                if (err.errCode == 904 /* REQUEST_TIMEOUT */)  // Service timedout
                {
                    _isConnected = false;

                    DeviceConnectionState(_device.DevGuid, ServiceCommunicator.ConnectionState.DISCONNECTED);

                    _view._showError = err;
                }
                else if (err.errCode == 401)  // Authentication Failed
                {
                    _view._showError = err;
                    bReset = true;
                }
                else
                {
                    // Other codes are stored under the request string the first time they occur;
                    // DisplayError shows them later when that key is the current page.
                    if (!_errorList.ContainsKey(httpRequest))
                    {
                        _errorList.Add(httpRequest, err);
                    }
                }
            }

            return bReset;
        }

        /// <summary>
        /// Parse the RawHttpCommunicator response and convert it into a URI
        /// </summary>
        /// <param name="location"></param>
        /// <returns></returns>
        private string GetURIFromResponse(string location)
        {
            // A Location without HPDEVICE is returned unchanged.
            string converted = location;

            if (converted.Contains(HPDEVICE))
            {
                converted = converted.Substring(converted.IndexOf(HPDEVICE));
            }

            DebugOutput.WriteLine("GetURIFromResponse converts {0}  to {1}", (int)TraceLevel.Trace3, location, converted);

            return converted;
        }

        /// <summary>
        /// Checks to see if the proxy is configured for network support
        /// and if so, returns true.
        /// </summary>
        public bool Networked
        {
            get { return _isNetworked; }
            set { _isNetworked = value; }
        }

        /// <summary>
        /// Checks the connected state of the printer
        /// and it is connected, returns true.
        /// </summary>
        public bool Connected
        {
            // Setting Connected changes only the local flag, not the view's _connected.
            get { return _isConnected; }
            set { _isConnected = value; }
        }

        /// <summary>
        /// Checks to see if the proxy is displaying data that doesn't reside 
        /// on the device
        /// </summary>
        public bool DisplayingOldPages
        {
            get { return _displayingOldPages; }
            set { _displayingOldPages = value; }
        }

        /// <summary>
        /// Checks to see if the proxy is displaying data that doesn't reside 
        /// on the device
        /// </summary>
        public bool DisplayingWebProxy
        {
            get { return _displayingWebProxy; }
            set { _displayingWebProxy = value; }
        }
        #endregion

        /// <summary>
        /// Convert old form of back UI redirect to new one
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public string ForceRefresh(string uri)
        {
            // Empties the retrieved, parsed and to-parse caches, so the next requests fetch
            // everything again. _uriFileHash and _errorList are kept, so old mappings and recorded
            // errors still apply. Only the exact refresh marker is rewritten to the initial page.
            string retUri = uri;

            string origUri = HPDEVICE + INITIAL_PAGE_REQUEST + REFRESH_REQUEST;
            if (uri == origUri)
            {
                retUri = HPDEVICE + INITIAL_PAGE_REQUEST;
            }

            _filesRetrieved.Clear();
            _filesParsed.Clear();
            _filesToParse.Clear();

            return retUri;

        }


        #region Private Methods
        //************************
        // PRIVATE METHOD
        //************************


        private void DeviceConnectionState(string DeviceGuid, ServiceCommunicator.ConnectionState Connection)
        {
            // Any state other than CONNECTED counts as disconnected. Initialize subscribes this
            // handler only for a non-null device, and events for other devices are ignored by
            // comparing GUIDs.
            bool bNewConnectState = false;

            if (Connection == ServiceCommunicator.ConnectionState.CONNECTED)
            {
                bNewConnectState = true;
            }

            if (_device.DevGuid.Equals(DeviceGuid))
            {
                _view._connected = bNewConnectState;
                _isConnected = bNewConnectState;

            }
        }

        #endregion
    }
}
