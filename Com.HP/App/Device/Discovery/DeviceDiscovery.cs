/*
 * Resolves a printer's network address from its MAC address by driving the discovery library
 * behind IRBacabod through a fixed sequence: Startup, DiscoverMAC, GetNumDiscoveredDevices, then
 * GetIPAddress and, when no usable IPv4 address comes back, GetIPv6Addresses. IsValidMAC first
 * normalizes the input to twelve hex digits, and discovery receives that normalized form. Each
 * variable-length address is read with two calls: one with a null buffer to learn the length, then
 * one with a buffer of that size. Once Startup succeeds, every exit path calls Shutdown, so
 * starting and stopping the library stay paired.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Com.HP.App.HPTools.HPDebug;

namespace Com.HP.App.Device.Discovery
{
    public class DeviceDiscovery : IDeviceDiscovery
    {
        /// <summary>
        /// Discovery library wrapper supplied by the caller; every library call in GetIPAddress
        /// goes through it, so any IRBacabod implementation can be used here.
        /// </summary>
        private readonly IRBacabod m_rBacabod;

        public DeviceDiscovery(IRBacabod rBacabod)
        {
            m_rBacabod = rBacabod;
        }

        public string GetIPAddress(string macAddress)
        {
            SDIERR status = SDIERR.SDI_SUCCESS;
            string ipAddress = null;
            int iDeviceIndex = 0;

            DebugOutput.WriteLine("Discovering IP address for MAC address {0}", DebugOutput.MediumVerbosity, macAddress);

            // Normalization also strips separators, so "AA-BB-CC-DD-EE-FF" becomes "AABBCCDDEEFF"
            // before discovery sees it; null, empty and malformed input all come back as an empty
            // string.
            macAddress = IsValidMAC(macAddress);

            if (string.IsNullOrEmpty(macAddress))
            {
                DebugOutput.WriteLine("MAC address provided is invalid.", DebugOutput.MediumVerbosity);
                return null;
            }

            try
            {
                //RBacabod startup
                status = m_rBacabod.Startup(true);
                // A failed Startup returns without calling Shutdown, since nothing was started;
                // from here on every early return calls Shutdown before returning null.
                if (status != SDIERR.SDI_SUCCESS)
                {
                    DebugOutput.WriteLine("Startup failure. {0}", DebugOutput.LowVerbosity, status);
                    return null;
                }

                //Searches the printer using device MAC address 
                status = m_rBacabod.DiscoverMAC(macAddress, null, System.IntPtr.Zero, System.IntPtr.Zero);
                if (status != SDIERR.SDI_SUCCESS)
                {

                    DebugOutput.WriteLine("DiscoverMAC failure. {0}", DebugOutput.LowVerbosity, status);
                    //RBacabod shutdown
                    m_rBacabod.Shutdown(true);
                    
                    return null;
                    
                }

                //Get data about the device
                int numDevices = 0;
                // Only a count is read; the results stay inside the library and are addressed by
                // index, and iDeviceIndex is never changed from 0, so only the first matching
                // device is used.
                status = m_rBacabod.GetNumDiscoveredDevices(out numDevices);
                if (status != SDIERR.SDI_SUCCESS)
                {

                    DebugOutput.WriteLine("GetNumDiscoveredDevices failure. {0}", DebugOutput.LowVerbosity, status);
                    //RBacabod shutdown
                    m_rBacabod.Shutdown(true);
                    return null;
                }

                DebugOutput.WriteLine("{0} devices discovered with MAC address {1}", DebugOutput.MediumVerbosity, numDevices, macAddress);

                if (numDevices == 0)
                {
                    DebugOutput.WriteLine("No device with MAC address {0} found.", DebugOutput.MediumVerbosity, macAddress);
                    //RBacabod shutdown
                    m_rBacabod.Shutdown(true);
                    return null;
                }

                uint iNumCopied = 0;

                //Get IPAddress
                status = m_rBacabod.GetIPAddress(iDeviceIndex, null, 0, out iNumCopied);


                switch (status)
                {
                    case SDIERR.SDI_SUCCESS:
                    case SDIERR.SDI_NOT_ENOUGH_CHAR_SPACE:
                        DebugOutput.WriteLine("GetIPAddress numCopied {0}", DebugOutput.MediumVerbosity, iNumCopied);
                        if (iNumCopied > 0)
                        {
                            // The second call uses a buffer sized from the probe; for example, a
                            // reported length of 14 gives a StringBuilder of capacity 14 and
                            // bufSize 14. If the probe reported 0, ipAddress stays null and the
                            // IPv6 path below runs.
                            uint iBufSize = iNumCopied;
                            System.Text.StringBuilder addr = new System.Text.StringBuilder((int)iNumCopied);
                            status = m_rBacabod.GetIPAddress(iDeviceIndex, addr, iBufSize, out iNumCopied);
                            if (status != SDIERR.SDI_SUCCESS)
                            {

                                DebugOutput.WriteLine("GetIPAddress failure. {0}", DebugOutput.LowVerbosity, status);
                                //RBacabod shutdown
                                m_rBacabod.Shutdown(true);
                                return null;
                            }
    
                            ipAddress = addr.ToString();
                        
                            DebugOutput.WriteLine("GetIPAddress returned {0}", DebugOutput.MediumVerbosity, ipAddress);
                        }

                        // An empty reply or the all-zero IPv4 address counts as no IPv4 address,
                        // so the same two-call probe is repeated for the IPv6 list.
                        if (string.IsNullOrEmpty(ipAddress) || ipAddress == "0.0.0.0")
                        {
                            DebugOutput.WriteLine("Attempting to aquire an IPV6 address", DebugOutput.MediumVerbosity);
                            uint iNumAddr = 0;
                            status = m_rBacabod.GetIPv6Addresses(iDeviceIndex, null, 0, out iNumAddr, out iNumCopied);
                            switch (status)
                            {
                                case SDIERR.SDI_SUCCESS:
                                case SDIERR.SDI_NOT_ENOUGH_CHAR_SPACE:
                                    DebugOutput.WriteLine("GetIPv6Address numCopied {0}", DebugOutput.MediumVerbosity, iNumCopied);
                                    if (iNumCopied > 0)
                                    {
                                        uint iBufSize = iNumCopied;
                                        System.Text.StringBuilder v6Addr = new System.Text.StringBuilder((int)iNumCopied);
                                        status = m_rBacabod.GetIPv6Addresses(iDeviceIndex, v6Addr, iBufSize, out iNumAddr, out iNumCopied);
                                        if (status != SDIERR.SDI_SUCCESS)
                                        {

                                            DebugOutput.WriteLine("GetIPv6Addresses failure. {0}", DebugOutput.LowVerbosity, status);
                                            //RBacabod shutdown
                                            m_rBacabod.Shutdown(true);
                                            return null;
                                        }
                                        //We may get more than one address; they are separated by spaces.
                                        if (iNumCopied > 0)
                                        {
                                            // Split always yields at least one element, so a reply
                                            // of "fe80::1 2001:db8::1" sets ipAddress to
                                            // "fe80::1".
                                            string[] v6SplitAddr = v6Addr.ToString().Split(' ');
                                            if (v6SplitAddr.Count() > 0)
                                            {
                                                //Add the first returned IPv6 address
                                                ipAddress = v6SplitAddr[0];
                                            }
                                            else
                                            {
                                                ipAddress = null;
                                            }

                                        }
                                    }
                                    break;

                                default:
                                    DebugOutput.WriteLine("GetIPv6Addresses failure. {0}", DebugOutput.LowVerbosity, status);
                                    //RBacabod shutdown
                                    m_rBacabod.Shutdown(true);
                                    return null;
                            }

                        }
                        break;

                    // Any other status from the IPv4 probe ends the search without trying IPv6.
                    default:
                        //Not success, maybe no more IPs
                        DebugOutput.WriteLine("GetIPAddress failure. {0}", DebugOutput.LowVerbosity, status);
                        //RBacabod shutdown
                        m_rBacabod.Shutdown(true);
                        return null;
                }

            }
            catch (Exception e)
            {
                // The exception is logged and swallowed. Execution falls through to the common
                // Shutdown and returns whatever ipAddress held when it was thrown, which is null
                // unless an address had already been read.
                DebugOutput.WriteLine("Failure getting IP address from MAC address {0}, {1}", DebugOutput.MediumVerbosity, macAddress, e.Message);

            }

            // Reached after success or after a caught exception, so the Shutdown below balances
            // the earlier Startup on both paths.
            DebugOutput.WriteLine("Returned IPAddress {0}", DebugOutput.MediumVerbosity, ipAddress);

            //RBacabod shutdown
            m_rBacabod.Shutdown(true);

            return ipAddress;
        }

        /// <summary>
        /// Tries the dash-separated form, then the colon-separated form, then the bare
        /// twelve-hex-digit form. It returns the address without separators, or an empty string
        /// when nothing matches or the input is null or empty.
        /// </summary>
        public string IsValidMAC(string macAddress)
        {
            string wellFormedMAC = "";
            if (string.IsNullOrEmpty(macAddress) == false)
            {
                // The pattern is anchored only at the end with $, so a match must run to the end
                // of the input; five pairs with separators plus a final pair give exactly 17
                // characters.
                Regex r = new System.Text.RegularExpressions.Regex("([0-9a-fA-F][0-9a-fA-F]-){5}([0-9a-fA-F][0-9a-fA-F]$)", RegexOptions.IgnoreCase);
                Match m = r.Match(macAddress);
                // Groups[0] is the whole match, and on no match its Value is an empty string, so
                // the length check alone decides whether this form was found.
                wellFormedMAC = m.Groups[0].Value;
                if (wellFormedMAC.Length == 17)
                {
                    return wellFormedMAC.Replace("-", "");
                }
                else
                {
                    r = new System.Text.RegularExpressions.Regex("([0-9a-fA-F][0-9a-fA-F]:){5}([0-9a-fA-F][0-9a-fA-F]$)", RegexOptions.IgnoreCase);
                    m = r.Match(macAddress);
                    wellFormedMAC = m.Groups[0].Value;
                    if (wellFormedMAC.Length == 17)
                    {
                        return wellFormedMAC.Replace(":", "");
                    }
                    else
                    {
                        // Bare form: six hex pairs with no separators, 12 characters, returned
                        // unchanged with its original letter case.
                        r = new System.Text.RegularExpressions.Regex("([0-9a-fA-F][0-9a-fA-F]){5}([0-9a-fA-F][0-9a-fA-F]$)", RegexOptions.IgnoreCase);
                        Match hexMatch = r.Match(macAddress);
                        wellFormedMAC = hexMatch.Groups[0].Value;
                        if (wellFormedMAC.Length == 12)
                        {
                            return wellFormedMAC;
                        }
                    }
                }
            }

            // Reached only when every pattern failed: this holds the empty value of the last
            // failed match, or "" for null or empty input.
            return wellFormedMAC;

        }
    }
}
