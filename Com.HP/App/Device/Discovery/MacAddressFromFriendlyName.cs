/*
 * Finds a printer's MAC address by following its friendly name to the port recorded under the
 * Windows printer registry key, then reading a settings file named after that port. The file holds
 * a SOAP-serialized Hashtable, and its MacAddress entry is returned. A custom binder limits
 * deserialization to the Hashtable type. A missing registry value, file or entry yields null, and
 * read or deserialization errors are logged and also yield null.
 */
using System;
using System.Collections;
using System.IO;
using Com.HP.App.HPTools.HPDebug;
using Com.HP.App.HPTools.Registry;
using System.Text;

using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;

namespace Com.HP.App.Device.Discovery
{
    /// <summary>
    /// Gets the MAC address of a printer from its friendly name, if it exists.
    /// </summary>
    public class MacAddressFromFriendlyName
    {
        private IRegistry m_registry;
        /// <summary>
        /// Read under HKEY_LOCAL_MACHINE, where each installed printer is a subkey named by its
        /// friendly name.
        /// </summary>
        private readonly string PrintersRegPath = @"System\CurrentControlSet\Control\Print\Printers";

        /// <summary>
        /// Constructor for the MacAddressFromFriendlyName class
        /// </summary>
        /// <param name="registry">The registry to be passed to MacAddressFromFriendlyName class</param>
        public MacAddressFromFriendlyName(IRegistry registry)
        {
            // A null registry is rejected here, so GetMacAddress can use m_registry without
            // checking it.
            if (registry == null)
            {
                throw new NullReferenceException("registry parameter cannot be null");
            }
            m_registry= registry;
        }

        public string GetMacAddress(string printerFriendlyName)
        {
            string portName;
            // The friendly name becomes the last key segment; for example, "Office" gives
            // System\CurrentControlSet\Control\Print\Printers\Office.
            string printerPath = Path.Combine(PrintersRegPath, printerFriendlyName);
            portName = m_registry.ReadStringValue(RegistryHive.LocalMachine, printerPath, "Port");
            if (portName != null)
            {
                // now read the file. This is a serialized Hashtable, and nothing else is read from it
                SoapFormatter sf = new SoapFormatter();
                // The binder must be set before Deserialize so that every type name in the stream
                // passes through HashtableOnlyBinder.
                sf.Binder = new HashtableOnlyBinder();
                string filePath = GetLJServiceSettingsPath(portName);
                if (File.Exists(filePath))
                {
                    try
                    {
                        // open the storage file for read
                        using (Stream fs = new FileStream(filePath,
                            System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
                        {
                            if (fs != null && fs.CanRead)
                            {
                                // Read deserialize the data
                                Hashtable ht = (Hashtable)sf.Deserialize(fs);
                                // Only the MacAddress entry is read; a missing key or a null value
                                // falls through to the final return null.
                                if (ht != null && ht.ContainsKey("MacAddress"))
                                {
                                    string macAddress = (string)ht["MacAddress"];
                                    if (macAddress != null)
                                    {
                                        return macAddress;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Open, read and deserialization failures, including a rejection by the
                        // binder, are logged at low verbosity and end in null.
                        DebugOutput.WriteLine("I/O Exception: {0}", DebugOutput.LowVerbosity, e.Message);
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Constructs the path to HPLaserJetService settings file.
        /// </summary>
        /// <param name="portName">PortName of the device</param>
        /// <returns>path to the settings file</returns>
        private static string GetLJServiceSettingsPath(string portName)
        {
            // The path is built under the common application data folder, and dots in the port
            // name become underscores, so port "a.b.c" gives a file name ending
            // "_a_b_c_Storage.bin".
            StringBuilder stringBuilder = new StringBuilder(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData));
            stringBuilder.Append("\\Velvito-Calmelix\\HPLaserJetService\\Settings\\")
                .Append("HPLaserJetService_")
                .Append(portName.Replace('.','_'))
                .Append("_Storage.bin");

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Lets the settings file hold a Hashtable alone; any other type stops its reading.
        /// </summary>
        private class HashtableOnlyBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName != typeof(Hashtable).FullName)
                {
                    throw new SerializationException("Unexpected type in the settings file: " + typeName);
                }
                // Returning null leaves the formatter's default type resolution in place for the
                // one accepted type.
                return null;
            }
        }
    }
}
