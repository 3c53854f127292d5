/*
 * Shows a localized modal dialog that lists devices as name, model and connection rows and returns
 * the friendly name of the row the user confirms. The constructor settles the thread's culture
 * first, then loads the resource strings, builds the controls and fills in their texts, because
 * each step reads what the one before set up. The caller then assigns _displayList, which builds
 * the columns and rows with OK disabled. Choosing a row enables OK, and clicking it stores the
 * name in _selection and closes the dialog with DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Com.HP.EVRARIA.InstanceFinderUI.Properties;
using Com.HP.EVRARIA.InstanceFinderLib;
using Com.HP.App.HPTools.HPDebug;




namespace Com.HP.EVRARIA.InstanceFinderUI
{
    public partial class InstanceFinderUI : Form, IInstanceFinder
    {

        /// <summary>
        /// Created once by initializeResManager. Every localized text in this form is read through
        /// it, so it must exist before InstanceFinderUI_Load or setDisplayList runs.
        /// </summary>
        ResourceManager _resmgr;        
 
        /// <summary>
        /// Localized connection labels, looked up once and reused for the third column of every
        /// row.
        /// </summary>
        string _USBconnection;
        string _NetConnection;
        /// <summary>
        /// Hold the three cells of the last selected row; only the friendly name is returned to
        /// callers.
        /// </summary>
        string _friendlyNameSelected;
        string _modelNameSelected;
        string _connectionSelected;
        bool _ResMgrInitialized;
        
        
        private List<CListRow> m_displayList;
        private string m_selection;

        public InstanceFinderUI(string culture)
        {
            // A null or empty culture keeps the culture the thread already has.
            if (culture != null && culture != string.Empty)
            {
                DebugOutput.WriteLine("InstanceFinderUI::testSetCulture set to {0}", DebugOutput.HighVerbosity, culture);
                testSetCulture(culture);
            }

            // Arabic and Hebrew UI cultures mirror the whole form.
            if (Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName == "ar" || Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName == "he")
            {
                this.RightToLeft = RightToLeft.Yes;
                this.RightToLeftLayout = true;
            }

            DebugOutput.WriteLine("InstanceFinderUI::Thread.CurrentThread.CurrentUICulture is {0} LCID {1}", DebugOutput.HighVerbosity,
                  Thread.CurrentThread.CurrentUICulture.EnglishName, Thread.CurrentThread.CurrentUICulture.LCID);

            // Hong Kong (3076) and Macao (5124) Chinese use the Traditional Chinese (1028) resources.
            int lcid = Thread.CurrentThread.CurrentUICulture.LCID;
            if (lcid == 3076 || lcid == 5124)
            {
                lcid = 1028;
                DebugOutput.WriteLine("InstanceFinderUI remapped to LCID {0}", DebugOutput.HighVerbosity, lcid);
                Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(lcid);
                Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(lcid);
                DebugOutput.WriteLine("new InstanceFinderUI::Thread.CurrentThread.CurrentUICulture is {0} LCID {1}", DebugOutput.HighVerbosity,
                      Thread.CurrentThread.CurrentUICulture.EnglishName, Thread.CurrentThread.CurrentUICulture.LCID);
            }

            // The resource manager must exist before the load step, and InitializeComponent must
            // build the controls before their texts are replaced; the designer texts are only
            // resource keys.
            initializeResManager();            
            InitializeComponent();            
            InstanceFinderUI_Load();         
            
         }

        ~InstanceFinderUI()
        {
            Dispose(false);
        }

        void testSetCulture(string specifiedCulture)
        {    
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(specifiedCulture);
            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(specifiedCulture); 
        }

        /// <summary>
        /// Replaces the placeholder keys with strings for the current UI culture and reuses the
        /// header as the window title.
        /// </summary>
        void InstanceFinderUI_Load()
        {
            _HeaderLbl.Text = _resmgr.GetString("IDS_IFD_Header");
            _DescrLbl.Text = _resmgr.GetString("IDS_IFD_Description");            
            _OkBtn.Text = _resmgr.GetString("IDS_IFD_OK");
            this.Text = _HeaderLbl.Text;
            _HPlogo.BackgroundImage = global::Com.HP.EVRARIA.InstanceFinderUI.Properties.Resources.hplogo;
        }


        /// <summary>
        /// The _ResMgrInitialized guard stops repeated calls from recreating the manager or
        /// reloading the connection labels.
        /// </summary>
        void initializeResManager()
        {
            if (!_ResMgrInitialized)
            {
                _resmgr = new ResourceManager("Com.HP.EVRARIA.InstanceFinderUI.Resources.Resource",
                        Assembly.GetExecutingAssembly());

                _USBconnection = _resmgr.GetString("IDS_IFD_USB");
                _NetConnection = _resmgr.GetString("IDS_IFD_Network");
                _ResMgrInitialized = true;
            }      
        }

        public List<CListRow> _displayList
        {
            get { return m_displayList; }
            set { setDisplayList(value); }
        }


        public string _selection
        {
            get { return m_selection; }
            set { m_selection = value;}
        }
     
        /// <summary>
        /// MultiSelect is off, so at most one row is selected. With no selection, it returns the
        /// name kept from an earlier call, or null if none was ever stored.
        /// </summary>
        private string getSelection()
        {           
            int index = _DisplayListBox.SelectedIndices.Count > 0 ? _DisplayListBox.SelectedIndices[0] : -1;
            if (index >= 0)
            {
                ListViewItem item = _DisplayListBox.Items[index];
                // Sub-item order matches the rows built in setDisplayList: name, model,
                // connection.
                _friendlyNameSelected = item.SubItems[0].Text;                
                _modelNameSelected = item.SubItems[1].Text;
                _connectionSelected = item.SubItems[2].Text;
            }
            else
            {
                DebugOutput.WriteLine("Nothing selected", DebugOutput.HighVerbosity);
            }

            return _friendlyNameSelected;

        }

        /// <summary>
        /// Runs through the _displayList setter. A null list, or the list already shown, is
        /// ignored.
        /// </summary>
        void setDisplayList(List<CListRow> newlist)
        {

            if (newlist != null && newlist != m_displayList)
            {
                m_displayList = newlist;

                _DisplayListBox.BeginUpdate();
                               
                ColumnHeader column0 = new ColumnHeader();
                ColumnHeader column1 = new ColumnHeader();
                ColumnHeader column2 = new ColumnHeader();
                column0.Text = _resmgr.GetString("IDS_IFD_Name");
                column1.Text = _resmgr.GetString("IDS_IFD_Model");
                column2.Text = _resmgr.GetString("IDS_IFD_ConnectionType");

                _DisplayListBox.Columns.AddRange(new ColumnHeader[] {column0, column1, column2});
                _DisplayListBox.HeaderStyle = ColumnHeaderStyle.Nonclickable;


                int width = 0;
                foreach (CListRow item in _displayList)
                {
                    // A row reads as USB unless IsNetworked reports true, in which case it gets
                    // the network label.
                    string connection = _USBconnection;
                    if (item.IsNetworked())
                    {
                        connection = _NetConnection;
                    }

                    ListViewItem lvItem = new ListViewItem(new string[] {item.getFriendlyName(), 
                                                        item.getModelName(), connection });
                    _DisplayListBox.Items.Add(lvItem);
                    // Tracks the longest model name in characters, for the model column width set
                    // below.
                    width = Math.Max(width, item.getModelName().Length);
                }


                _DisplayListBox.EndUpdate();
                // Widths are set after EndUpdate, so the name column fits the rows just added and
                // the connection column fits its header.
                column0.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);                
                // The width comes from the longest model name, at 10 pixels per character.
                // For example, 12 characters gives 120 pixels.
                column1.Width = width*10; 
                column2.AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);

                _OkBtn.Enabled = false;
                // Removing the handler before adding it keeps exactly one subscription, even if
                // the list is replaced more than once.
                _DisplayListBox.SelectedIndexChanged -= _DisplayListBox_SelectedIndexChanged;
                _DisplayListBox.SelectedIndexChanged += _DisplayListBox_SelectedIndexChanged;
            }

        }

        private void _DisplayListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            String selectedItem="";

            if (_DisplayListBox.SelectedItems.Count > 0)
            {
                selectedItem = _DisplayListBox.SelectedItems[0].ToString();
                if (selectedItem != "")
                {
                    // Unsubscribing first means repeated selections never attach the click handler
                    // twice.
                    _OkBtn.Click -= _OkBtn_Click;
                    _OkBtn.Enabled = true;
                    _OkBtn.Click += _OkBtn_Click;
                }
            }
            else
            {
                // A row that is deselected takes OK away again.
                _OkBtn.Enabled = false;
            }
        }


        private void _OkBtn_Click(object sender, EventArgs e)
        {
            // Stores the chosen friendly name where callers read _selection. Setting DialogResult
            // makes ShowDialog return OK.
            m_selection = getSelection();
            this.DialogResult = DialogResult.OK;
            Close();
        }
    }
}
