/*
 * Starts the toolbox for one printer named on the command line: by friendly name after /prfn,
 * otherwise by driver after /prod and port after /port. ToolboxProxy finds the device. A networked
 * printer goes to LaunchNetworkedToolbox, and a local one gets a ToolboxProxyUI window run on this
 * thread's message loop. When no device is selected, only a debug line is written.
 */
using System;
using System.Windows.Forms;
using Com.HP.App.HPToolkit.HPDevice;
using Com.HP.App.HPTools.HPDebug;
using Com.HP.EVRARIA.InstanceFinderLib;

namespace Com.HP.EVRARIA.ToolboxProxy
{
    static class Program
    {
        /// <summary>
        /// ToolboxProxy.exe /prfn "name", or ToolboxProxy.exe /prod "driver" /port "port"
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            string friendlyName = GetOption(args, "/prfn");
            ToolboxProxy proxy = new ToolboxProxy();
            // An empty /prfn value, including a missing option, falls back to the driver-and-port
            // lookup; with neither option both lookups get empty strings.
            DeviceList deviceList = friendlyName.Length > 0
                ? proxy.GetDevice(friendlyName, null)
                : proxy.GetDevice(GetOption(args, "/prod"), GetOption(args, "/port"), null);
            ClientDevice device = deviceList == null ? null : deviceList.SelectedDevice;

            if (device == null)
            {
                DebugOutput.WriteLine("ToolboxProxy: no printer found for <{0}>", DebugOutput.LowVerbosity, string.Join(" ", args));
            }
            else if (device.IsNetworked)
            {
                proxy.LaunchNetworkedToolbox(device);
            }
            else
            {
                Application.Run(new ToolboxProxyUI(device, proxy.HPLaserJetServiceInstance));
            }
        }

        /// <summary>
        /// The value after an option, as InstanceFinder reads its options; "" when there is none.
        /// </summary>
        private static string GetOption(string[] args, string option)
        {
            // Matching is exact and case-sensitive. An option given last has no value, so
            // {"/prod", "X", "/port"} asked for "/port" gives "". A value that is itself an option
            // name is still returned.
            int index = Array.IndexOf(args, option);
            return (index >= 0 && index + 1 < args.Length) ? args[index + 1] : "";
        }
    }
}
