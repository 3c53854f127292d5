/*
 * Parses the caller's arguments for a driver name and an optional port. It lists matching devices
 * through DeviceList and settles on one device, by itself or by friendly name. It then starts the
 * calling executable again with the kept arguments plus the chosen device's friendly name and/or
 * port. The constructor fills the names, flags and base command line. GetDeviceList must run
 * before ifDisplayUI and GetSelectedDevice, because it fills _devList, which they read.
 * LaunchCallingExe appends to _commandline in place, so a second call adds the switches again.
 */
using System;
using System.Collections;
using Com.HP.App.HPTools.HPDebug;
using Com.HP.App.HPToolkit.HPDevice;
using Com.HP.EVRARIA.InstanceFinderLib;

namespace Com.HP.EVRARIA.InstanceFinder
{
	public class InstanceFinder
	{
		/// <summary>
		/// Arguments passed back to the calling exe; the constructor builds it and LaunchCallingExe
		/// extends it.
		/// </summary>
		public string _commandline;

		private string _driverName;
		private string _portName;
		private bool _getFriendlyName;
		private bool _getPortName;
		private ClientDevice _selectedDevice;
		private Hashtable _devList;
        /// <summary>
        /// Path of the exe to relaunch, saved before args[0] is blanked.
        /// </summary>
        private string _arg0;
        /// <summary>
        /// Set when GetDeviceList receives an enumerator; LaunchCallingExe then only logs the
        /// command instead of starting a process.
        /// </summary>
        private bool _usingMock;

		public InstanceFinder(string[] args)
		{
			_driverName = "";
			_portName = "";
			_commandline = "";
			
			if(args != null)
			{
				int len = args.Length;

                if (len > 0)
                {
                    _arg0 = args[0];
                }

 				if(len > 1)
				{
                    //Remove the path to the calling exe from the arg list as it would be included in the final command line for the calling exe.
                    args[0] = "";

					// The checks amount to index + 1 < len, so a value must follow the switch.
					// With {exe, "/prod", "X"}, index is 1 and _driverName becomes "X". Both the
					// switch and its value stay in args and are passed on.
					int index = Array.IndexOf(args, "/prod");
					if ((index >= 0)	&&
						(index < len)	&&
						(index + 1 < len))
					{
						_driverName = (string)args.GetValue(index + 1);
						DebugOutput.WriteLine("commandline param /prod {0}", DebugOutput.HighVerbosity, _driverName + " found");
					}
					
					index = Array.IndexOf(args, "/port");
					if ((index >= 0) &&
						(index < len) &&
						(index + 1 < len))
					{
						_portName = (string)args.GetValue(index + 1);
						DebugOutput.WriteLine("commandline param /port {0}", DebugOutput.HighVerbosity, _portName + " found");
					}

					// The get switches are blanked once read, so they are left out of the command
					// line passed on.
					index = Array.IndexOf(args, "/getPrfn");
					if ((index >= 0) &&
						(index < len))
					{
						_getFriendlyName = true;
                        args[index] = "";
						DebugOutput.WriteLine("commandline param /getPrfn found", DebugOutput.HighVerbosity);
					}

					index = Array.IndexOf(args, "/getPort");
					if ((index >= 0) &&
						(index < len))
					{
						_getPortName = true;
                        args[index] = "";
						DebugOutput.WriteLine("commandline param /getPort found", DebugOutput.HighVerbosity);
					}

					// Null and empty entries, including the blanked args[0], are skipped, and
					// values are quoted. With {exe, "/prod", "X", "/getPort"} the result is /prod
					// "X" followed by a trailing space, which LaunchCallingExe appends after.
					foreach(string item in args)
					{
                        if (item != null && item.Length > 0)
                        {
                            string arg = item;

                            if (!item.StartsWith("/"))
                            {
                                arg = "\"" + item + "\"";
                            }

                            _commandline += arg;
                            _commandline += " ";
                        }
					}

					if(_driverName == "")
					{
						DebugOutput.WriteLine("Missing arguments - need to specify what to get", DebugOutput.LowVerbosity);
					}
					else if(!_getFriendlyName && !_getPortName)
					{
						_getFriendlyName = true;
						_getPortName = true;
					}
				}
				else
				{
					DebugOutput.WriteLine("Missing arguments - need to specify calling assembly", DebugOutput.LowVerbosity);
				}
			}
			else
			{
				DebugOutput.WriteLine("Missing arguments - need to specify what to get", DebugOutput.LowVerbosity);
			} 

            DebugOutput.WriteLine("Commandline is <{0}>", DebugOutput.HighVerbosity, _commandline);
		}

		/// <summary>
		/// Returns true only when more than one device was found, so the user must choose. With
		/// exactly one, the list's own selection is taken; with none, the selection is cleared. If
		/// GetDeviceList has not run, number stays -1 and the result is false.
		/// </summary>
		public bool ifDisplayUI(DeviceList dl)
		{
            int number = -1;
            if (_devList != null)
            {
                number = _devList.Count;
                if (_devList.Count <= 0)
                {
                    DebugOutput.WriteLine("no device installed", DebugOutput.LowVerbosity);
                    _selectedDevice = null;
                }
                else if (_devList.Count == 1)
                {
                    _selectedDevice = dl.SelectedDevice;
                }
            }

            if (number <= 1)
            {
                DebugOutput.WriteLine("ifDisplayUI returned false since numberOfItems in DevList is {0}", DebugOutput.HighVerbosity, number.ToString());
                return false;
            }
            return true;
		}

		public DeviceList GetDeviceList(IEnumerateClientDeviceList ecd)
        {
            if(ecd != null)
            {
                _usingMock = true;
            }

            DeviceList dl = new DeviceList(_driverName, _portName, ecd);
            // Kept for ifDisplayUI and GetSelectedDevice.
            _devList = dl.GetDeviceList();
            
			return dl;
		}

		/// <summary>
		/// Matches both the /prod driver name and the given friendly name. If nothing matches, the
		/// earlier selection, possibly null, is returned.
		/// </summary>
		public ClientDevice GetSelectedDevice(string selectedInstance)
		{
			foreach(ClientDevice device in _devList.Values)
			{
				if(device.FriendlyName != null && device.DriverName.Equals(_driverName) && device.FriendlyName.Equals(selectedInstance))
				{
					_selectedDevice = device;	
					break;
				}
			}
		
            return _selectedDevice;
		}

		/// <summary>
		/// For both flags this appends /prfn "Name" /port "Port"; selectedDevice must not be null.
		/// </summary>
		public void LaunchCallingExe(ClientDevice selectedDevice)
		{
			string quotedArg = "\"";

			if(_getFriendlyName)
			{
				_commandline += "/prfn ";
				_commandline += quotedArg + selectedDevice.FriendlyName + quotedArg;
			}

			if(_getFriendlyName && _getPortName)
			{
				_commandline += " ";
			}

			if(_getPortName)
			{
				_commandline += "/port ";
				_commandline += quotedArg + selectedDevice.PortName + quotedArg;
			}

			DebugOutput.WriteLine("LaunchCallingExe: Commandline is <{0}", DebugOutput.HighVerbosity, _commandline + ">");

			// Start failures are logged and not rethrown, so the caller is not told the launch
			// failed.
			try
			{
                if (_usingMock)
                {
                    DebugOutput.WriteLine("LaunchCallingExe: Process.Start : <{0}", DebugOutput.HighVerbosity, _commandline + ">");
                }
                else
                {
                    System.Diagnostics.ProcessStartInfo si = new System.Diagnostics.ProcessStartInfo(_arg0, _commandline);
                    System.Diagnostics.Process.Start(si);
                }
			}
			catch(System.IO.FileNotFoundException fnfe)
			{
				DebugOutput.WriteLine("LaunchCallingExe: FileNotFoundException caught {0}", DebugOutput.LowVerbosity, fnfe.FileName + " : {0}", 
					3, fnfe.Message );
			}
			catch(Exception ex)
			{
				DebugOutput.WriteLine("LaunchCallingExe: Exception caught {0}", DebugOutput.LowVerbosity, ex.Message);
			}
            DebugOutput.WriteLine("LaunchCallingExe: Exitting", DebugOutput.HighVerbosity);
        }

		public ClientDevice SelectedDevice
		{
			get
			{
				return _selectedDevice;
			}
			set
			{
				if(value != _selectedDevice)
				{
					_selectedDevice = value;
				}
			}
		}
	}
}
