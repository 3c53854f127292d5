/*
 * Runs a hidden, borderless host form that checks the command line and, if it is usable, runs the
 * device search and starts the calling program. Load checks the arguments. Shown, which follows
 * Load, hides the form and then either calls Launch or closes. Launch gets the device list, shows
 * the InstanceFinderUI dialog only when ifDisplayUI says so, and passes the chosen device to
 * LaunchCallingExe.
 */
using System;
using System.Windows.Forms;
using Com.HP.EVRARIA.InstanceFinderLib;
using Com.HP.EVRARIA.InstanceFinder;
using  Com.HP.App.HPToolkit.HPDevice;

using Com.HP.App.HPTools.HPDebug;




namespace Com.HP.EVRARIA.InstanceFinderUI
{
    public partial class MainUI : Form
    {
      

        /// <summary>
        /// Set only by MainUI_Load when the first argument names an .exe; read by MainUI_Shown.
        /// </summary>
        private bool _launchInstanceFinderUI;
        private string[] _args;
        // used for setting dialog return value and friendlyname, 
        //when not using IFD.  This is done in testcases
        private bool _usingMock;  
        /// <summary>
        /// The dialog result and device name used instead of the real dialog's when _usingMock is
        /// true.
        /// </summary>
        private DialogResult _ret;
        private string _command = "";
        private string _name = "";   
        
        /// <summary>
        /// The handlers are attached before InitializeComponent; Load fires before Shown when the
        /// form is first displayed.
        /// </summary>
        public MainUI(string[] args)
        {
            _args = args;
            Load += MainUI_Load;
            Shown += new EventHandler(MainUI_Shown);          
            InitializeComponent();           
        }

        private void MainUI_Shown(object sender, EventArgs e)
        {
            // The form is hidden first, so only the device dialog is visible.
            this.Hide();

            if (_launchInstanceFinderUI)
            {
                // Passes null for the device enumerator and an empty culture, so the dialog keeps
                // the thread's current culture.
                Launch(_args, null, string.Empty);
            }
            else
            {
                Close();
            }
        }

        private void MainUI_Load(object sender, EventArgs e)
        {
            int argsLen = 0;

            if (_args != null)
            {
                argsLen = _args.Length;
            }

            // With no arguments, _launchInstanceFinderUI stays false and Shown launches nothing
            // and closes the form.
            if (argsLen <= 0)
            {
                DebugOutput.WriteLine("Missing arguments - need to specify calling.exe /Prod and what to get", DebugOutput.LowVerbosity);
                return;
            }

            DebugOutput.WriteLine("InstanceFinder: Command Line _args:{0}", DebugOutput.HighVerbosity, _args.Length);

            // The check is case-sensitive, so "APP.EXE", for example, is rejected and nothing is
            // launched.
            if (!_args[0].EndsWith(".exe"))
            {
                DebugOutput.WriteLine("InstanceFinder: First arg has to be the exe to launch : {0}", DebugOutput.LowVerbosity, _args[0]);
                return;
            }
            _launchInstanceFinderUI = true;
          
        }
         
        //Begin utility methods for test scripts
        //set in scripts
        public bool usingMock
        {
            get { return _usingMock; }
            set{_usingMock = value;}
        }

        //used in testcases
        public void setDialogResult(int val)
        {
            // Ignored unless usingMock was set first, so tests must set usingMock before calling
            // this.
            if (_usingMock)
            {
                _ret = (DialogResult)val;
            }
        }

        //used in testcases
        public void setSelectedDevice(string friendlyName)
        {
            if (_usingMock)
            {
                _name = friendlyName;
            }
        }

        /// <summary>
        /// The command line InstanceFinder built, copied at the end of Launch; it is empty until
        /// Launch runs.
        /// </summary>
        public string Commandline
        {
            get { return _command; }
        }
        //End util methods


       
        
        public  void Launch (string[] args, IEnumerateClientDeviceList ecd, string culture)
        {
            Boolean launch = false;
            Com.HP.EVRARIA.InstanceFinder.InstanceFinder instanceFinder = new Com.HP.EVRARIA.InstanceFinder.InstanceFinder(args);            
            DeviceList dl = instanceFinder.GetDeviceList(ecd);
            // When the dialog is shown, the user chooses the device; otherwise InstanceFinder's
            // own SelectedDevice is used.
            if (instanceFinder.ifDisplayUI(dl))
            {                             
                InstanceFinderUI ifd = new InstanceFinderUI(culture);   
                ifd._displayList = dl.CreateDisplayList(dl.GetDeviceList());

                DialogResult ds;
                if (_usingMock)//to facilitate testcases
                {
                    // In mock mode the dialog opens and closes at once, and the result and device
                    // come from setDialogResult and setSelectedDevice.
                    ifd.Show();
                    ifd.Close();
                    ds = _ret;
                    instanceFinder.SelectedDevice = instanceFinder.GetSelectedDevice(_name);
                }
                else
                {   
                    DebugOutput.WriteLine("Launch: InstanceFinderUI created, now showing UI", DebugOutput.HighVerbosity);
                    ds = ifd.ShowDialog(this);
                }
                
                // Any result other than Cancel counts as a choice; closing the dialog from its
                // title bar returns Cancel.
                if (ds != DialogResult.Cancel)
                {
                    DebugOutput.WriteLine("Launch: cancel was not clicked", DebugOutput.HighVerbosity);
                    instanceFinder.SelectedDevice = instanceFinder.GetSelectedDevice(ifd._selection);
                    launch = true;
                }
                else
                {
                    DebugOutput.WriteLine("Launch: cancel was clicked, not launching calling exe", DebugOutput.LowVerbosity);
                }

                if (!_usingMock)
                {
                    ifd.Close();
                }
            }
            else
            {
                DebugOutput.WriteLine("Launch: ifDisplayUI returned false. Not showing InstanceFinder UI", DebugOutput.HighVerbosity);
                // Without the dialog, a launch needs a device list with at least one entry.
                if(dl != null && dl.GetDeviceList() != null && dl.GetDeviceList().Count  > 0)
                {
                    launch = true;
                }
                else
	            {
                    DebugOutput.WriteLine("Launch: dl is null or count <= 0. Not launching calling exe", DebugOutput.LowVerbosity);
	            }

            }

            if (launch)
            {
                instanceFinder.LaunchCallingExe(instanceFinder.SelectedDevice);
            }
            else
            {
                DebugOutput.WriteLine("Launch: Something is wrong, launch is false. Not launching calling exe", DebugOutput.LowVerbosity);
            }
            // Copied before Close, so Commandline still reports it after the form closes.
            _command = instanceFinder._commandline;            
            Close();
            DebugOutput.WriteLine("Launch: done - this.Close called", DebugOutput.HighVerbosity);
        }


    }
}
