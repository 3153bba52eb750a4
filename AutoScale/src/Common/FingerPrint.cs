/*
 * Reads this machine's identifier through WMI and normalizes it into one stable string.
 */
using System;
using System.Management;

namespace AutoScale.Common.Mtd
{
    /// <summary>
    /// 本机机器码：主板的 SMBIOS UUID
    /// </summary>
    public static class FingerPrint
    {
        /// <summary>
        /// 读 WMI Win32_ComputerSystemProduct.UUID；读不到时为空字符串
        /// </summary>
        public static string GetUUID()
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT UUID FROM Win32_ComputerSystemProduct"))
                {
                    foreach (ManagementObject mo in searcher.Get())
                    {
                        // Only the first returned row is used; trimming and upper-casing give the
                        // same string regardless of padding or letter case, and any exception,
                        // such as a missing value, falls through to the empty result.
                        return mo["UUID"].ToString().Trim().ToUpperInvariant();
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
