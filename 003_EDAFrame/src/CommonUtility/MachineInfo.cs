using System;
using System.IO;
using System.Management;

namespace CommonUtility
{
    /// <summary>
    /// Processor and BIOS identifiers of this machine, read from WMI on Windows and from /proc and
    /// /sys elsewhere; empty when neither can be read, never null.
    /// </summary>
    public class MachineInfo
    {
        public static string cpuId()
        {
            string id = wmiValue("Win32_Processor", "ProcessorId");
            return id.Length > 0 ? id : fileValue("/proc/cpuinfo", "model name");
        }

        public static string biosId()
        {
            string id = wmiValue("Win32_BIOS", "SerialNumber");
            return id.Length > 0 ? id : fileValue("/sys/class/dmi/id/bios_version", null);
        }

        private static string wmiValue(string wmiClass, string property)
        {
            try
            {
                return queryWmi(wmiClass, property);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        // Kept apart so that a runtime without System.Management fails inside wmiValue's try.
        private static string queryWmi(string wmiClass, string property)
        {
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT " + property + " FROM " + wmiClass))
            {
                foreach (ManagementBaseObject mo in searcher.Get())
                {
                    object value = mo[property];
                    if (value != null && value.ToString().Trim().Length > 0)
                    {
                        return value.ToString().Trim();
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// The first line of the file, or with a name the value of its first "name : value" line.
        /// </summary>
        private static string fileValue(string path, string name)
        {
            try
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    if (name == null)
                    {
                        return line.Trim();
                    }
                    int colon = line.IndexOf(':');
                    if (colon > 0 && line.Substring(0, colon).Trim() == name)
                    {
                        return line.Substring(colon + 1).Trim();
                    }
                }
            }
            catch (Exception)
            {
            }
            return string.Empty;
        }
    }
}
