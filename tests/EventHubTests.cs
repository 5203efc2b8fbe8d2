// Each program has its own EventHub; this test is built into both test projects.
using System.Collections.Generic;
using Xunit;
#if AGENT
using LANLAREL.Common.Agent.Modules;
#else
using NotificationCenter.ServiceProxy.Interfaces;
#endif

namespace LANLAREL.Tests
{
    public class EventHubTests
    {
        [Fact]
        public void PublishReachesOnlyTheHandlersOfItsTypeUntilTheyUnsubscribe()
        {
            var hub = new EventHub();
            var subscriber = new object();
            var other = new object();
            var received = new List<string>();
            hub.Subscribe<string>(subscriber, text => received.Add("string " + text));
            hub.Subscribe<int>(subscriber, number => received.Add("int " + number));
            hub.Subscribe<int>(other, number => received.Add("other " + number));

            hub.Publish(this, "first");
            hub.Unsubscribe<string>(subscriber);
            hub.Publish(this, "second");
            hub.Publish(this, 1);
            hub.Unsubscribe(subscriber);
            hub.Publish(this, 2);

            Assert.Equal(new[] { "string first", "int 1", "other 1", "other 2" }, received);
        }

        [Fact]
        public void AHandlerThatUnsubscribesWhilePublishedLetsTheOthersRun()
        {
            var hub = new EventHub();
            var once = new object();
            var received = new List<string>();
            hub.Subscribe<string>(once, text => { received.Add("once " + text); hub.Unsubscribe(once); });
            hub.Subscribe<string>(this, text => received.Add("always " + text));

            hub.Publish(this, "first");
            hub.Publish(this, "second");

            Assert.Equal(new[] { "once first", "always first", "always second" }, received);
        }
    }
}
