using System;
using System.Collections.Generic;
using System.Linq;
using LANLAREL.NotificationCenter.Win8.Source;
using Xunit;

namespace LANLAREL.NotificationCenter.Tests
{
    public class RuleTests
    {
        [Fact]
        public void NotificationsSortBySeverityThenNewestFirst()
        {
            var list = new List<WrapNotification>
            {
                new WrapNotification { Id = "optional", Severity = NotificationSeverity.Optional, CreateDate = new DateTime(2026, 12, 3) },
                new WrapNotification { Id = "critical-old", Severity = NotificationSeverity.Critical, CreateDate = new DateTime(2026, 12, 1) },
                new WrapNotification { Id = "recommended", Severity = NotificationSeverity.Recommended, CreateDate = new DateTime(2026, 12, 4) },
                new WrapNotification { Id = "critical-new", Severity = NotificationSeverity.Critical, CreateDate = new DateTime(2026, 12, 2) },
            };

            list.Sort(new NotificationCompare());

            Assert.Equal(new[] { "critical-new", "critical-old", "recommended", "optional" }, list.Select(n => n.Id));
        }
    }
}
