using System.Collections;
using Com.HP.App.HPToolkit.HPDevice;

namespace Tests
{
    /// <summary>
    /// The tests' own device list: every printer that the device service finds in the registry.
    /// </summary>
    internal class TestDeviceList : IEnumerateClientDeviceList
    {
        private readonly Hashtable _devices = new EnumerateClientDeviceList("").DeviceList;

        public Hashtable DeviceList
        {
            get { return _devices; }
        }
    }
}
