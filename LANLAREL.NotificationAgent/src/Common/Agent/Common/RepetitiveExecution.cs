/*
 * Runs actions again after communication failures: RetryIfException retries synchronously a
 * bounded number of times, and DoHeartBeat repeats an action on a background task until cancelled.
 * Both check one shared static cancellation source, so a single CancelAllTask call stops every
 * heartbeat and cuts short every retry loop in the process. The source cannot be reset afterwards.
 */
using System;
using LANLAREL.Common.Agent;
using LANLAREL.Common.Agent.Modules;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using System.ServiceModel;

namespace LANLAREL.Common.Agent.Common{
    class RepetitiveExecution
    {
        static ILog logger = ObjectService.Logger;
        private static readonly CancellationTokenSource CancelSubscriptionChannelTokenSource = new CancellationTokenSource();
        
        /// <summary>
        /// Only CommunicationException is retried, and any other exception escapes after
        /// finallyAction runs. With maxRetryCount 3 the loop condition passes for tryCount 0, 1 and
        /// 2, so the action runs up to four times and the log shows counts 0 to 3.
        /// </summary>
        public static void RetryIfException(Action action,Action<Exception> exceptionAction,Action finallyAction,int interval = CommonConst.TryInterval,int maxRetryCount = CommonConst.MaxTryCount,string exceptionMessage = "")
        {
            var tryCount = 0;
            do
            {
                try
                {
                    action();
                    break;
                }
                catch (CommunicationException ex)
                {
                    // The wait comes before logging and also follows the last failed attempt, so a
                    // final failure still costs one full interval.
                    Thread.Sleep(interval);
                    if(!string.IsNullOrEmpty(exceptionMessage))
                    {
                        logger.Info(string.Format("{0} (retryCount {1}/{2})",exceptionMessage,tryCount,maxRetryCount));
                    }
                    if (exceptionAction != null)
                    {
                        exceptionAction(ex);
                    }
                }
                finally
                {
                    if (finallyAction != null)
                    {
                        finallyAction();
                    }
                }
                               

            } while (tryCount++ < maxRetryCount && !CancelSubscriptionChannelTokenSource.IsCancellationRequested);

        }

        public static void DoHeartBeat(Action action, string successMessage,string exceptionMessage)
        {
            // Each round runs the action and then sleeps 120 seconds, with an extra TryInterval
            // first after a failure. Cancellation is seen only between rounds, not during a sleep.
            Task.Factory.StartNew(() =>
            {
                var successful = false;
                while (!CancelSubscriptionChannelTokenSource.IsCancellationRequested)
                {
                    try
                    {
                        action();
                        successful = true;
                    }
                    catch (CommunicationException)
                    {
                        successful = false;
                        Thread.Sleep(CommonConst.TryInterval);
                        if(!string.IsNullOrEmpty(exceptionMessage))
                        {
                            logger.Info(exceptionMessage);
                        }
                    }

                    if (successful && !string.IsNullOrEmpty(successMessage))
                    {
                        logger.Debug(successMessage);
                    }
                    Thread.Sleep(120 * 1000);
                }

            }, CancelSubscriptionChannelTokenSource.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        public static void CancelAllTask()
        {
            CancelSubscriptionChannelTokenSource.Cancel();
        }
    }
}
