/*
 * Picks a brand name by reading the Manufacturer property through WMI, first from
 * Win32_ComputerSystem and then from Win32_BIOS, and running each reading through a
 * case-insensitive substring match. A failed query yields an empty string, which the matcher
 * treats like no match, so the method always returns one of two fixed names.
 */
using System;
using System.Linq;
using System.Management;

namespace LANLAREL.NotificationCenter.Win8.Common
{
    class BrandingQuery
    {
        /// <summary>
        /// Returns a brand name, checking the computer system manufacturer first and the BIOS
        /// manufacturer second, and falls back to "Torritix" when neither matches.
        /// </summary>
        public static string GetBranding()
        {
            string brandValue = string.Empty;

            string manufacturer = QueryValueFromWMI("Manufacturer", "Win32_ComputerSystem");
            brandValue = ResolveBrandFromManufacturer(manufacturer);
            if (!string.IsNullOrEmpty(brandValue))
            {
                return brandValue;
            }

            manufacturer = QueryValueFromWMI("Manufacturer", "Win32_BIOS");
            brandValue = ResolveBrandFromManufacturer(manufacturer);
            if (!string.IsNullOrEmpty(brandValue))
            {
                return brandValue;
            }

            return "Torritix";
        }

        private static string ResolveBrandFromManufacturer(string manufacturer)
        {
            if (!string.IsNullOrEmpty(manufacturer))
            {
                // 'cyberel' is tested before 'torritix', so a manufacturer string containing both
                // yields Cyberel; e.g. 'CYBEREL Computing' lowercases to a match and returns
                // Cyberel.
                if (manufacturer.ToLowerInvariant().Contains("cyberel"))
                {
                    return "Cyberel";
                }
                else if (manufacturer.ToLowerInvariant().Contains("torritix"))
                {
                    return "Torritix";
                }
            }
            return string.Empty;
        }

        private static string QueryValueFromWMI(string strField, string strClass)
        {
            string strValue = string.Empty;
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(string.Format("SELECT {0} FROM {1}", strField, strClass)))
                {
                    // When the query returns several rows, each overwrites the last, so the final
                    // row's value is kept; an exception before any row is read leaves the empty
                    // string.
                    foreach (ManagementObject row in searcher.Get())
                    {
                        strValue = (string)row[strField];
                    }
                }
            }
            catch
            {
            }
            return strValue;
        } 
    }
}
