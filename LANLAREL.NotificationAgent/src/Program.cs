/*
 * Starts the notification agent only in the process whose SingleInstance reports it is first; a
 * later launch passes its first argument, if there is one, to that process and exits.
 */
namespace LANLAREL.NotificationAgent
{
    using System;
    using System.Threading;
    using LANLAREL.Common;
    using LANLAREL.Common.Agent;
    using LANLAREL.Common.Agent.Modules;

    internal static class Program
    {
        private static void Main(string[] args)
        {
            using (var instance = new SingleInstance(new Guid("3F2B8C71-6D4E-4A9B-B1C5-8E07D2A9F460")))
            {
                if (!instance.IsFirstInstance)
                {
                    if (args.Length > 0)
                    {
                        instance.PassArgumentsToFirstInstance(args[0]);
                    }
                    return;
                }

                var bootStrapper = new BootStrapper();
                // Each forwarded argument arrives as one string, so it is wrapped in a one-element
                // array to match the shape of args.
                instance.ArgumentsReceived += (sender, e) => bootStrapper.ProcessStartupParameter(new[] { e.Data });
                instance.ListenForArgumentsFromSuccessiveInstances();

                bootStrapper.Start();
                ObjectService.LogEvent.SendLANLARELSystrayStartedEvent();
                bootStrapper.ProcessStartupParameter(args);
                // Blocks for ever, so Main never leaves the using block and instance is not
                // disposed while the agent runs.
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
