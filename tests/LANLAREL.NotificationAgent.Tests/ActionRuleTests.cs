using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using LANLAREL.Common.Agent;
using LANLAREL.Tests;
using Xunit;

namespace LANLAREL.NotificationAgent.Tests
{
    public class ActionRuleTests
    {
        /// <summary>
        /// PerformAction splits a notification's Action1Uri into a program and its arguments at
        /// ".exe", expanding %VARIABLES%, and starts anything else as it is; then marks it Read.
        /// A quoted program ("x.exe" args) can't be started under Mono, which does not unquote it.
        /// </summary>
        [Fact]
        public void PerformActionRunsTheActionUriOfTheNotification()
        {
            using (var server = new StandinServer())
            {
                foreach (var setting in server.Settings)
                {
                    Environment.SetEnvironmentVariable(setting.Key, setting.Value);
                }
                Environment.SetEnvironmentVariable("ACTION_FOLDER", server.Folder);
                var ran = Path.Combine(server.Folder, "ran.txt");
                var script = Path.Combine(server.Folder, "action");
                File.WriteAllText(script, "#!/bin/sh\necho no-exe >> " + ran + "\n");
                Process.Start("chmod", "+x " + script).WaitForExit();
                server.Add("plain", actionUri: " cmd.exe /c echo plain >> " + ran + " ");
                server.Add("expanded", actionUri: "cmd.exe /c echo expanded >> %ACTION_FOLDER%/ran.txt");
                server.Add("no-exe", actionUri: script);

                NotificationAgentInitializer.PerformAction("plain");
                NotificationAgentInitializer.PerformAction("EXPANDED");
                NotificationAgentInitializer.PerformAction("no-exe");
                NotificationAgentInitializer.PerformAction("unknown");

                RunningProgram.Wait(() => File.Exists(ran) && File.ReadAllLines(ran).Length == 3, "three actions", () => server.Program.Output);
                Assert.Equal(new[] { "expanded", "no-exe", "plain" }, File.ReadAllLines(ran).OrderBy(line => line));
                Assert.Equal(new[] { "SetActionState plain Read", "SetActionState expanded Read", "SetActionState no-exe Read" }, server.Program.Lines("SetActionState"));
            }
        }
    }
}
