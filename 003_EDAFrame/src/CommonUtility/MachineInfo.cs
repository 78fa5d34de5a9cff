using System;
using System.Management;

namespace CommonUtility
{
    /// <summary>
    /// Processor and BIOS identifiers of this machine, read from WMI; empty when WMI cannot give
    /// them, never null.
    /// </summary>
    public class MachineInfo
    {
        public static string cpuId()
        {
            return wmiValue("Win32_Processor", "ProcessorId");
        }

        public static string biosId()
        {
            return wmiValue("Win32_BIOS", "SerialNumber");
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
    }
}
