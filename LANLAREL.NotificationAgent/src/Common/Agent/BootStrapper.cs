/*
 * Handles the startup argument and then starts the notification agent. ProcessStartupParameter
 * looks only at the first argument. When that argument matches the shortcut launch value, it does
 * one of two things depending on the OS. On Windows 10 it opens the action center with simulated
 * keystrokes. On Windows 8.1 or 7 it runs the separate notification center executable with the
 * same argument. Start loads the supported features and sets up the agent only when its flag is
 * on. It then calls Util.RestrictMemorySet in every case. Stop does nothing.
 */
namespace LANLAREL.Common.Agent
{
    using LANLAREL.Common.Agent.Modules;
    using log4net;

    internal class BootStrapper
    {
        private ILog logger = ObjectService.Logger;
        private EventHub EventBus = new EventHub();

        public void ProcessStartupParameter(string[] args)
        {
            bool receivedArgs = args.Length > 0;
            // With no arguments the argument is an empty string and nothing below runs; any
            // arguments after the first are ignored.
            string arg = receivedArgs ? args[0] : string.Empty;

            if (receivedArgs)
            {
                logger.InfoFormat("ArgumentsReceived: {0}.", arg);
                if (Common.NotificationCenterLaunchArgs.Match(arg, Common.NotificationCenterLaunchArgs.FromShortcut))
                {
                    if (Common.OSHelper.IsWin10)
                    {
                        var actionCenter = new Modules.Win10ActionCenter();
                        actionCenter.TriggerActionCenter();
                        logger.Info("Windows 10 action center opened by shortcut.");
                    }
                    else if (Common.OSHelper.IsWin81 || Common.OSHelper.IsWin7)
                    {
                        var task = Util.RunCommand("LANLAREL.NotificationCenter.exe", arg);
                        if (task != null)
                        {
                            // The task from Util.RunCommand finishes once Process.Start returns,
                            // so this waits for the launch, not for the notification center to
                            // exit.
                            task.Wait();
                        }

                        logger.Info("Win7/8 notification center opened by shortcut.");
                    }
                }
            }
        }

        public void Start()
        {
            // Features are loaded first so the enabled flag on the next line is read after
            // loading.
            ObjectService.SystemInfoProxy.LoadSupportFeatures();
            if (ObjectService.Feature.NotificationAgentEnabled)
            {
                NotificationAgentInitializer.SetupAgent();
            }

            Util.RestrictMemorySet();
        }

        public void Stop()
        {
        }
    }
}
