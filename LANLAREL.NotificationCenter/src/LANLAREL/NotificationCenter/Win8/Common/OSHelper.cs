/*
 * Finds the Windows version by running 'cmd /c ver' with no window, capturing its output and
 * parsing the first dotted number in it. The result is cached in a static field, and the three
 * flags compare its major and minor parts.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace LANLAREL.NotificationCenter.Win8.Common
{
    class OSHelper
    {
        private static Version osVersion;
        /// <summary>
        /// 获得操作系统版本
        /// </summary>
        public static Version OSVersion
        {
            get
            {
                if (osVersion == null)
                {
                    Process p = new Process();
                    p.StartInfo.FileName = "cmd.exe";
                    p.StartInfo.Arguments = "/c ver";
                    p.StartInfo.CreateNoWindow = true; p.StartInfo.RedirectStandardOutput = true;
                    p.StartInfo.UseShellExecute = false;
                    p.Start();
                    string str = p.StandardOutput.ReadToEnd();
                    p.Dispose();
                    // The pattern takes the first run of digits with optional dot-separated parts,
                    // e.g. '10.0.19045' gives major 10 and minor 0; Version.TryParse needs two to
                    // four parts, so a lone number parses to null.
                    Regex regex = new Regex(@"\d+(\.\d+)*");
                    Match match = regex.Match(str);
                    Version version = null;
                    Version.TryParse(match.ToString(), out version);
                    // A null result leaves the cache empty, so the next access runs cmd again.
                    osVersion = version;
                }
                return osVersion;
            }
        }
        /// <summary>
        /// 是否Win10
        /// </summary>
        public static bool IsWin10
        {
            get
            {
                return OSVersion.Major == 10;
            }
        }
        /// <summary>
        /// 是否Win8.1
        /// </summary>
        public static bool IsWin81
        {
            get
            {
                // Windows 8 (6.2) and 8.1 (6.3).
                return (OSVersion.Major == 6 && (OSVersion.Minor == 2 || OSVersion.Minor == 3));
            }
        }

        /// <summary>
        /// 是否Win7
        /// </summary>
        public static bool IsWin7
        {
            get
            {
                return OSVersion.Major == 6 && OSVersion.Minor == 1;
            }
        }
    }
}
