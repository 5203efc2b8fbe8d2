using System;
using System.Collections.Generic;
using System.Linq;
using LANLAREL.NotificationCenter.Win8.Source;
using LANLAREL.NotificationCenter.Win8.TorritixFoundation.Notification.Repository;
using LANLAREL.SDK.Notification;
using LANLAREL.Tests;
using NotificationCenter.ServiceProxy.Interfaces;
using Torritix.Foundation.Plugins.Notification;
using Xunit;

namespace LANLAREL.NotificationCenter.Tests
{
    /// <summary>
    /// One stand-in server for all these tests: the center's repository keeps its first channel.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        public ServerFixture()
        {
            Server = new StandinServer();
            Environment.SetEnvironmentVariable("STANDIN_PORT", Server.Port.ToString());
        }

        public StandinServer Server { get; private set; }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    /// <summary>
    /// The list, its actions and navigation through the center's own non-WPF classes, as App and
    /// MainWindow use them.
    /// </summary>
    public class CenterJobTests : IClassFixture<ServerFixture>
    {
        private readonly StandinServer server;

        public CenterJobTests(ServerFixture fixture)
        {
            server = fixture.Server;
        }

        [Fact]
        public void ListHoldsJustTheDisplayedNotifications()
        {
            server.Add("list-unacted");
            server.Add("list-displayed");
            server.Add("list-read");
            NotificationRepository.Proxy.SetActionState("list-displayed", NotificationActionState.Displayed);
            NotificationRepository.Proxy.SetActionState("list-read", NotificationActionState.Read);

            var ids = NotificationRepository.GetNotificationList().Select(n => n.Id).ToList();

            Assert.Contains("list-unacted", ids);
            Assert.Contains("list-displayed", ids);
            Assert.DoesNotContain("list-read", ids);
        }

        [Fact]
        public void SubscribedClientAgentPublishesTheServiceChanges()
        {
            var client = new NotificationClientAgent();
            var changes = new List<string>();
            ObjectService.EventBus.Subscribe<NotificationClientAgent.LocalNotificationStateChangedEvent>(client, e =>
            {
                lock (changes)
                {
                    changes.Add(e.ChangeType + " " + string.Join(",", e.Ids));
                }
            });
            client.Subscribe();

            server.Add("changed");
            NotificationRepository.RemindLater("changed");

            RunningProgram.Wait(() => { lock (changes) { return changes.Contains("Add changed") && changes.Contains("Update changed"); } },
                "Add and Update", () => string.Join("\n", changes));
            ObjectService.EventBus.Unsubscribe(client);
        }

        [Fact]
        public void ActionRemindAndDeleteLeaveTheServiceHoldingTheirStates()
        {
            server.Add("acted");
            server.Add("reminded");
            server.Add("deleted");

            NotificationRepository.TakeAction("acted");
            NotificationRepository.RemindLater("reminded");
            NotificationRepository.Deleted("deleted");

            Assert.Equal(NotificationActionState.ActionTaken, NotificationRepository.Proxy.GetActionState("acted"));
            Assert.Equal(NotificationActionState.UserRemindLater, NotificationRepository.Proxy.GetActionState("reminded"));
            Assert.Equal(NotificationActionState.Deleted, NotificationRepository.Proxy.GetActionState("deleted"));
            Assert.Equal("Notification unknown not found.", Assert.Throws<NotificationException>(() => NotificationRepository.TakeAction("unknown")).Message);
        }

        [Fact]
        public void NavigationPublishesItsArgument()
        {
            string received = null;
            ObjectService.EventBus.Subscribe<UINavigationHandler.ToMainUIEvent>(ObjectService.GlobalSender, e => received = e.AdditionalData);

            UINavigationHandler.ToMainUI("/FromCIToast");

            ObjectService.EventBus.Unsubscribe<UINavigationHandler.ToMainUIEvent>(ObjectService.GlobalSender);
            Assert.Equal("/FromCIToast", received);
        }

        [Fact]
        public void LaunchTelemetryNamesTheLaunchSource()
        {
            LogEventForLaunch.SendLogEvent("/FromCIMenu");
            LogEventForLaunch.SendLogEvent("/FromCIToast");
            LogEventForLaunch.SendLogEvent("/FromShortcut");
            LogEventForLaunch.SendLogEvent("/FromCITray");

            RunningProgram.Wait(() => server.Program.Lines("[telemetry] click").Length >= 3, "three launch events", () => server.Program.Output);
            Assert.Equal(
                new[] { "StartMenu", "Systray-Doubleclick", "Toast" },
                server.Program.Lines("[telemetry] click ClickItemName=Notification Center-Launch ItemName=").Select(line => line.Split('=').Last()).OrderBy(name => name));
        }
    }
}
