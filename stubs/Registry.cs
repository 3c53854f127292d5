// Stand-in for the toolkit's registry wrapper (Com.HP.App.HPTools.Registry) over
// Microsoft.Win32.Registry, which Mono keeps as files under $MONO_REGISTRY_PATH.
using Microsoft.Win32;

namespace Com.HP.App.HPTools.Registry
{
    public enum RegistryHive
    {
        LocalMachine = unchecked((int)0x80000002)
    }

    public interface IRegistry
    {
        string ReadStringValue(RegistryHive hive, string path, string name);
    }

    public class RegistryImpl : IRegistry
    {
        private readonly string _machineName;

        /// <param name="machineName">null for this machine</param>
        public RegistryImpl(string machineName)
        {
            _machineName = machineName;
        }

        public string ReadStringValue(RegistryHive hive, string path, string name)
        {
            Microsoft.Win32.RegistryHive win32Hive = (Microsoft.Win32.RegistryHive)hive;
            using (RegistryKey baseKey = _machineName == null
                ? RegistryKey.OpenBaseKey(win32Hive, RegistryView.Default)
                : RegistryKey.OpenRemoteBaseKey(win32Hive, _machineName))
            using (RegistryKey key = baseKey.OpenSubKey(path))
            {
                return key == null ? null : key.GetValue(name) as string;
            }
        }
    }
}
