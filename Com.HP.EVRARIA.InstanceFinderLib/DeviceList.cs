/*
 * Wraps a client device enumerator and narrows it to devices matching a driver name or a friendly
 * name. Each constructor either builds a real enumerator through CreateEcd or takes a supplied
 * one, which it treats as a mock and filters into a private subset table. GetDeviceList then
 * returns that subset for mocks and the enumerator's own list otherwise. Both constructors then
 * try to preselect one device into SelectedDevice. CreateDisplayList turns any device table into
 * CListRow entries for display.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Com.HP.App.HPToolkit.HPDevice;
using Com.HP.App.HPToolkit;
using Com.HP.App.HPTools.HPDebug;

namespace Com.HP.EVRARIA.InstanceFinderLib
{
    /// <summary>
    /// Wrapper for the EnumerateClientDeviceList class supplied by the toolkit
    /// </summary>
    public class DeviceList
    {
        private string _driverName;    
        private string _portName;      
        private string _friendlyName;
        private ClientDevice _selectedDevice;
        private IHPLaserJetService _hsc;
        private IEnumerateClientDeviceList _ecd; 
        /// <summary>
        /// Filtered copy of a supplied enumerator's devices, keyed like the source table;
        /// GetDeviceList reads it only when _usingMock is true.
        /// </summary>
        private Hashtable _subsetDevList;
        /// <summary>
        /// True when the caller supplied the enumerator; this decides whether GetDeviceList returns
        /// _subsetDevList and whether the HPLJServiceInstance setter stores values.
        /// </summary>
        private bool _usingMock;
        /// <summary>
        /// Reused by every CreateDisplayList call, so each call replaces the contents of the list
        /// an earlier call returned.
        /// </summary>
        private List<CListRow> _subsetSelectionList;        
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="driverName">driver to look for</param>
        public DeviceList(string driverName, string portname, IEnumerateClientDeviceList ecd)
        {            
            if ((driverName != null) && (driverName.Length > 0))
            {
                _driverName = driverName;            
                _portName = portname;            
                
                if (null == ecd)
                {
                    // _usingMock must be false before CreateEcd runs, because CreateEcd copies the
                    // real service instance into _hsc only in that case.
                    _usingMock = false;
                    // CreateEcd returns null when building the enumerator throws; _ecd then stays
                    // null and no device is selected.
                    _ecd = CreateEcd(driverName, portname);   
                }

                // Runs only when ecd is non-null, so it and the block above never both run.
                if (null != ecd)
                {
                    _usingMock = true;
                    _ecd = ecd;
                    if (ecd.DeviceList != null)
                    {
                        // reduce the mock ecd into a subset
                        _subsetDevList = new Hashtable();
                        // Keys are copied from the source table, so the Add below never sees a
                        // duplicate key.
                        IDictionaryEnumerator enumerator = ecd.DeviceList.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            ClientDevice device = (ClientDevice)enumerator.Value;
                            if (device.DriverName == driverName)
                            {
                                _subsetDevList.Add(enumerator.Key, device);    
                            }                            
                        }
                    }
                }


                // Select device if specified
                if ((null != _ecd) && (null != GetDeviceList()))
                {
                    Hashtable devList = GetDeviceList();
                    // Port name is used as the table key. With devices under "port1" and "port2",
                    // a port name of "port2" selects the second; a missing key makes the Hashtable
                    // indexer return null.
                    if ((portname != null) && (portname.Length > 0))
                    {
                        _selectedDevice = (ClientDevice)devList[portname];

                    }
                    else
                    {
                        // If only one device found, select it
                        if (1 == devList.Count)
                        {
                            // With no port name, a device is picked only when exactly one is
                            // listed; with two devices, SelectedDevice stays null.
                            IDictionaryEnumerator de = devList.GetEnumerator();
                            de.MoveNext();
                            _selectedDevice = (ClientDevice)de.Value;
                        }
                    }
                }
            }
            else
            {
                DebugOutput.WriteLine("driverName has to be specified", DebugOutput.LowVerbosity);
            }
        }


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="friendlyName">friendly name to look for</param>
        public DeviceList(string friendlyName, IEnumerateClientDeviceList ecd)
        {
            if ((friendlyName != null) && (friendlyName.Length > 0))
            {
                _friendlyName = friendlyName;

                if (null == ecd)
                {
                    _usingMock = false;
                    // Builds an enumerator with no driver filter, so the friendly-name match below
                    // runs over every device it reports.
                    _ecd = CreateEcd(friendlyName);
                }

                if (null != ecd)
                {
                    _usingMock = true;
                    _ecd = ecd;
                    if (ecd.DeviceList != null)
                    {
                        // reduce the mock ecd into a subset
                        _subsetDevList = new Hashtable();
                        IDictionaryEnumerator enumerator = ecd.DeviceList.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            ClientDevice device = (ClientDevice)enumerator.Value;
                            if (device.FriendlyName == friendlyName)
                            {
                                _subsetDevList.Add(enumerator.Key, device);
                            }
                        }
                    }
                }


                // Select device if specified
                if ((null != _ecd) && (null != GetDeviceList()))
                {
                    // devList is read before _subsetDevList is replaced on the next line, so a
                    // mock is matched against its exact-name subset from above.
                    Hashtable devList = GetDeviceList();
                    String fname = friendlyName.ToLower();
                    // This replaces any exact-match subset. For a mock, GetDeviceList later
                    // returns this case-insensitive subset; for a real enumerator, GetDeviceList
                    // still returns the enumerator's full list.
                    _subsetDevList = new Hashtable();

                    // run through list comparing friendlyNames lower case
                    IDictionaryEnumerator de = devList.GetEnumerator();
                    while (de.MoveNext())
                    {
                        ClientDevice cd = (ClientDevice)de.Value;
                        String name = cd.FriendlyName;
                        // Case-insensitive match, so "Office LJ" and "office lj" select the same
                        // device; a device whose FriendlyName is null matches no name.
                        name = (name ?? string.Empty).ToLower();            
                        if (name == fname)
                        {
                            _subsetDevList.Add(de.Key, cd);
                        }
                    }

                    // If only one device found, select it
                    if ((null != _subsetDevList) && (1 == _subsetDevList.Count))
                    {
                        IDictionaryEnumerator ide = _subsetDevList.GetEnumerator();
                        ide.MoveNext();
                        _selectedDevice = (ClientDevice)ide.Value;
                    }
                }
            }
            else
            {
                DebugOutput.WriteLine("friendlyName has to be specified", DebugOutput.LowVerbosity);
            }
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~DeviceList()
        {
            disposeEcd();
        }

        /// <summary>
        /// returns a hashtable of ClientDevices, whose driver name matches the driver name specified when the instance was created.
        /// </summary>
        /// <returns>Hashtable of ClientDevices</returns>
        public Hashtable GetDeviceList()
        {
            if (_ecd != null)
            {
                // A mock returns only the filtered subset, which is null when the supplied
                // enumerator had no DeviceList.
                if (_usingMock)
                {
                    return _subsetDevList;
                }
                else
                {
                    // For a real enumerator, its list is returned as it stands, with no further
                    // filtering here.
                    return _ecd.DeviceList;
                }
            }
            // Returns null when no enumerator exists, for example when the name given to the
            // constructor was null or empty or CreateEcd failed.
            return null;
        }

        public ClientDevice SelectedDevice
        {
            get
            {
                return _selectedDevice;
            }
            set
            {
                _selectedDevice = value;
            }
        }

        public IHPLaserJetService HPLJServiceInstance
        {
            get { return _hsc; }
            // Values are stored only for a supplied (mock) enumerator; otherwise _hsc keeps the
            // instance CreateEcd copied from the real enumerator.
            set 
            {
                if (_usingMock == true)
                {
                    _hsc = value;
                }
            }
        }
        

        /// <summary>
        /// CreateEcd creates the ecd object for the given driver
        /// </summary>        
        /// <returns>ecd object</returns>
        protected virtual IEnumerateClientDeviceList CreateEcd(string driverName, string portname)
        {
            try
            {
                // pass driver to EnumerateClientDeviceList constructor
                EnumerateClientDeviceList ecdLocal = new EnumerateClientDeviceList(driverName);

                // Sets _ecd itself as well as returning it; the constructor assigns the same
                // object again.
                _ecd = ecdLocal;
                if (_usingMock == false)
                {
                    _hsc = ecdLocal.HPLJServiceInstance;
                }

                return _ecd;
            }
            catch (Exception e)
            {
                DebugOutput.WriteLine("CreateEcd(drive,port) : System Exception caught {0}", DebugOutput.HighVerbosity, e.Message);
            }
            // Any exception from building the enumerator is logged and turned into a null result.
            return null;
        }


        /// <summary>
        /// CreateEcd creates the ecd object without a driver filter
        /// </summary>        
        /// <returns>ecd object</returns>
        protected virtual IEnumerateClientDeviceList CreateEcd(string friendlyName)
        {
            try
            {
                // An empty driver name is passed so that the enumerator is not limited to one
                // driver.
                EnumerateClientDeviceList ecdLocal = new EnumerateClientDeviceList("");

                _ecd = ecdLocal;
                if (_usingMock == false)
                {
                    _hsc = ecdLocal.HPLJServiceInstance;
                }

                return _ecd;
            }
            catch (Exception e)
            {
                DebugOutput.WriteLine("CreateEcd(friendlyname) : System Exception caught {0}", DebugOutput.HighVerbosity, e.Message);
            }
            return null;
        }


        /// <summary>
        /// disposeEcd 
        /// </summary>
        private void disposeEcd()
        {
        }


        /// <summary>
        /// create the display list content from the found list contents
        /// </summary>
        /// <returns>list of display rows</returns>
        public List<CListRow> CreateDisplayList(Hashtable ht)
        {
            
            // A null table leaves the list unchanged, so the result is the previous list, or null
            // if no list was ever built.
            if (ht != null)
            {
                    if (_subsetSelectionList == null)
                    {
                        _subsetSelectionList = new List<CListRow>();
                    }

                    _subsetSelectionList.Clear();
      
                    IDictionaryEnumerator enumerator = ht.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        ClientDevice device = (ClientDevice)enumerator.Value;
                        // The model column is filled from the constructor's driver name, not from
                        // the device, so rows built by the friendly-name constructor carry a null
                        // model.
                        CListRow listRow = new CListRow(device.FriendlyName, _driverName, device.IsNetworked);
                        DebugOutput.WriteLine("CreateDisplayList: Added item {0}", DebugOutput.HighVerbosity, listRow.ToString());
                        _subsetSelectionList.Add(listRow);
                    }
            }
            return _subsetSelectionList;
        }
    }
}
