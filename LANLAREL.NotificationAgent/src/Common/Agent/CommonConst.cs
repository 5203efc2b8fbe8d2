/*
 * Shared retry count, retry interval in milliseconds and application id constants.
 */
namespace LANLAREL.Common.Agent{
    class CommonConst
    {
        public const int MaxTryCount = 3;
        public const int TryInterval = 60 * 1000;
        public const string AppId = "YOUR_APP_ID";
    }
}
