using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using LANLAREL.Tests;
using Xunit;

namespace LANLAREL.NotificationAgent.Tests
{
    /// <summary>
    /// The agent runs as a program, from a copy of bin/ whose Notification Center is a script that
    /// notes its arguments, against the stand-in server.
    /// </summary>
    public class AgentJobTests
    {
        private const string Windows81 = "6.3.9600";

        [Fact]
        public void StartSubscribesToTheServiceAndSendsTheStartedEvent()
        {
            using (var server = new StandinServer())
            using (StartAgent(server))
            {
                server.Program.WaitFor("Connect YOUR_APP_ID");
                server.Program.WaitFor("[telemetry] custom EventName=LANLARELSystray EventData=Started");
            }
        }

        [Fact]
        public void Windows10ShowsANewNotificationWithShowToastAsAToast()
        {
            using (var server = new StandinServer())
            using (var agent = StartAgent(server))
            {
                server.Program.WaitFor("Connect YOUR_APP_ID");
                server.Add("quiet", showToast: false);
                server.Add("plain");
                server.Add("iconic", iconPath: "/icons/iconic.png");
                agent.WaitFor("launch=plain");
                agent.WaitFor("launch=iconic");

                // Each new notification is fetched and shown on a thread of its own, so in any order.
                var placeholder = Path.Combine(server.Folder, "agent", "Resources", "toastImage.png");
                Assert.Equal(new[]
                {
                    "[toast] app=Torritix Notifications title=Title of iconic description=Description of iconic image=/icons/iconic.png launch=iconic expires=2030-01-01T00:00:00",
                    "[toast] app=Torritix Notifications title=Title of plain description=Description of plain image=" + placeholder + " launch=plain expires=2030-01-01T00:00:00",
                }, agent.Lines("[toast] app=").Select(line => line.Substring(0, line.IndexOf(".0000000"))).OrderBy(line => line));
            }
        }

        [Fact]
        public void Windows10ClickOnAToastRunsItsActionOnceAndMarksItRead()
        {
            using (var server = new StandinServer())
            using (var agent = StartAgent(server, toastActions: "click,click"))
            {
                var ran = Path.Combine(server.Folder, "ran.txt");
                server.Program.WaitFor("Connect YOUR_APP_ID");
                server.Add("clicked", actionUri: "cmd.exe /c echo clicked >> " + ran);
                server.Program.WaitFor("SetActionState clicked Read");
                RunningProgram.Wait(() => AgentLog(server).Contains("Ignore duplicated toast activation:clicked"), "the second click", () => AgentLog(server));

                Assert.Equal(new[] { "clicked" }, File.ReadAllLines(ran));
                Assert.Single(server.Program.Lines("SetActionState"));
            }
        }

        [Fact]
        public void Windows81StartsTheNotificationCenterForANewNotificationWithShowToast()
        {
            using (var server = new StandinServer(Windows81))
            using (StartAgent(server))
            {
                server.Program.WaitFor("Connect YOUR_APP_ID");
                server.Add("quiet", showToast: false);
                server.Program.WaitFor("GetNotificationOnClient Unacted");
                server.Add("loud");

                Assert.Equal(new[] { "/FromCIToast" }, CenterStarts(server));
            }
        }

        [Fact]
        public void Windows10ShortcutPressesWinA()
        {
            using (var server = new StandinServer())
            using (var agent = StartAgent(server, "/FromShortcut"))
            {
                agent.WaitFor("[user32] key 0x5B up");

                Assert.Equal(
                    new[] { "[user32] key 0x5B down", "[user32] key 0x41 down", "[user32] key 0x41 up", "[user32] key 0x5B up" },
                    agent.Lines("[user32]"));
            }
        }

        [Fact]
        public void Windows81ShortcutStartsTheNotificationCenter()
        {
            using (var server = new StandinServer(Windows81))
            using (StartAgent(server, "/FromShortcut"))
            {
                Assert.Equal(new[] { "/FromShortcut" }, CenterStarts(server));
            }
        }

        private static RunningProgram StartAgent(StandinServer server, string arguments = "", string toastActions = "")
        {
            var folder = Path.Combine(server.Folder, "agent");
            Directory.CreateDirectory(Path.Combine(folder, "Resources"));
            foreach (var file in Directory.GetFiles(StandinServer.Bin).Concat(Directory.GetFiles(Path.Combine(StandinServer.Bin, "Resources"))))
            {
                File.Copy(file, file.Replace(StandinServer.Bin, folder));
            }
            var center = Path.Combine(folder, "LANLAREL.NotificationCenter.exe");
            File.WriteAllText(center, "#!/bin/sh\necho \"$@\" >> \"$(dirname \"$0\")/center-started.txt\"\n");
            Process.Start("chmod", "+x \"" + center + "\"").WaitForExit();
            var settings = new Dictionary<string, string>(server.Settings) { { "STANDIN_TOAST_ACTION", toastActions } };
            return new RunningProgram(Path.Combine(folder, "LANLAREL.NotificationAgent.exe"), arguments, folder, settings);
        }

        private static string[] CenterStarts(StandinServer server)
        {
            var file = Path.Combine(server.Folder, "agent", "center-started.txt");
            RunningProgram.Wait(() => File.Exists(file), "the Notification Center to start", () => AgentLog(server));
            return File.ReadAllLines(file);
        }

        private static string AgentLog(StandinServer server)
        {
            var log = Path.Combine(server.Folder, "agent", "logs", "LANLAREL.NotificationAgent.log");
            if (!File.Exists(log))
            {
                return string.Empty;
            }
            using (var reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
