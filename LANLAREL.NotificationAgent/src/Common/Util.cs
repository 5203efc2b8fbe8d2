/*
 * Starts external programs on a background task and adjusts this process's working set. RunCommand
 * returns null for a null or empty path. Otherwise it expands environment variables in the path
 * and arguments and starts the program inside a task. That task finishes once the start call
 * returns, not when the program exits, and the Process object is disposed right away.
 */
namespace LANLAREL.Common
{
    using System;
    using System.Diagnostics;
    using System.Threading.Tasks;
    using Torritix.Client.Framework;

    internal class Util
    {
        public static Task RunCommand(string appPath, string args)
        {
            if (string.IsNullOrEmpty(appPath))
            {
                return null;
            }

            if (!string.IsNullOrEmpty(appPath))
            {
                appPath = Environment.ExpandEnvironmentVariables(appPath);
            }

            if (!string.IsNullOrEmpty(args))
            {
                args = Environment.ExpandEnvironmentVariables(args);
            }

            return Task.Factory.StartNew(() =>
            {
                if (string.IsNullOrEmpty(args))
                {
                    // Process.Start can return null when no new process is started, hence the
                    // null-conditional dispose.
                    Process.Start(appPath)?.Dispose();
                }
                else
                {
                    var p = new Process
                    {
                        StartInfo =
                        {
                            FileName = appPath.Trim(),
                            Arguments = args.Trim(),
                        }
                    };

                    p.Start();
                    p.Dispose();
                }
            });
        }

        public static void RestrictMemorySet()
        {
            // Assigns the current minimum working set back to itself, inside Tryblock.Run.
            Tryblock.Run(() => Process.GetCurrentProcess().MinWorkingSet = Process.GetCurrentProcess().MinWorkingSet);
        }
    }
}
