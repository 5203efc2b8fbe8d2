/*
 * Reads the Windows version once by running "cmd /c ver" and parsing the first dotted number in
 * its output, then answers major and minor checks from that cached Version. A failed parse leaves
 * the cache null, so the next read runs the command again and the Is* checks throw on the null.
 */
using System;
using System.Text.RegularExpressions;
using System.Diagnostics;

namespace LANLAREL.Common.Agent.Common
{
    class OSHelper
    {
        private static Version osVersion;

        public static Version OSVersion
        {
            get
            {
                if (osVersion == null)
                {
                    var p = new Process();
                    p.StartInfo.FileName = "cmd.exe";
                    p.StartInfo.Arguments = "/c ver";
                    p.StartInfo.CreateNoWindow = true;
                    p.StartInfo.RedirectStandardOutput = true;
                    p.StartInfo.UseShellExecute = false;

                    p.Start();
                    String output = p.StandardOutput.ReadToEnd();
                    p.Dispose();

                    // Takes the first run of digits and dots, so "10.0.19045" gives major 10 and
                    // minor 0; a bare "10" fails TryParse, which needs at least two parts.
                    Regex rx = new Regex(@"\d+(\.\d+)*");

                    Match match = rx.Match(output);
                    Version v = null;
                    Version.TryParse(match.ToString(), out v);
                    osVersion = v;

                }
                return osVersion;
            }
        }

        public static bool IsWin10
        {
            get
            {
                return OSVersion.Major == 10;
            }
        }

        public static bool IsWin81
        {
            get
            {
                // Minor 2 counts as well as 3, so 6.2 also returns true.
                return OSVersion.Major == 6 && (OSVersion.Minor == 2 || OSVersion.Minor == 3);
            }
        }

        public static bool IsWin7
        {
            get
            {
                return OSVersion.Major == 6 && OSVersion.Minor == 1;
            }
        }
    }
}
