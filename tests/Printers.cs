using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Writes printers into a registry of the tests' own, in a temp folder, the way Windows lays
    /// them out and the device service stand-in reads them.
    /// </summary>
    internal static class Printers
    {
        private const string Print = @"System\CurrentControlSet\Control\Print\";

        static Printers()
        {
            // Mono reads MONO_REGISTRY_PATH once, at the first registry access of the process.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "printers-tests-" + Guid.NewGuid()));
        }

        public static void Clear()
        {
            Registry.LocalMachine.DeleteSubKeyTree("System", false);
        }

        /// <summary>Only "Office LJ" (USB001) and the networked "Hall LJ" (IP_10) on "HP LaserJet", and "Other" (USB002) on "HP OfficeJet".</summary>
        public static void AddTwoLaserJetsAndAnOfficeJet()
        {
            Clear();
            Add("Office LJ", "HP LaserJet", "USB001");
            AddNetworked("Hall LJ", "HP LaserJet", "IP_10", "printer.example");
            Add("Other", "HP OfficeJet", "USB002");
        }

        public static void Add(string name, string driver, string port)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Print + @"Printers\" + name))
            {
                key.SetValue("Printer Driver", driver);
                key.SetValue("Port", port);
                key.SetValue("Name", name);
            }
        }

        public static void AddNetworked(string name, string driver, string port, string hostName)
        {
            Add(name, driver, port);
            Set(Print + @"Monitors\Standard TCP/IP Port\Ports\" + port, "HostName", hostName);
        }

        public static void AddLocal(string name, string driver, string port, string hostName)
        {
            Add(name, driver, port);
            Set(Print + @"Monitors\USB Monitor\Ports\" + port, "HostName", hostName);
        }

        private static void Set(string path, string name, string value)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(path))
            {
                key.SetValue(name, value);
            }
        }
    }
}
