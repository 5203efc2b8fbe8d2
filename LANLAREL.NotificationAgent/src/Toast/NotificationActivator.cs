namespace LANLAREL.NotificationAgent.Toast
{
    using System.Runtime.InteropServices;
    using LANLAREL.Common.Agent.Modules;
    using Torritix.Client.Framework;

    /// <summary>
    /// The Windows 10 toast activator: Windows calls it through COM when the user clicks one of the
    /// agent's toasts in Action Center, and it hands the toast's launch argument to ActionCenterPusher.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(INotificationActivationCallback))]
    [Guid("7C5E2A1D-3B9F-4E86-A0D4-9F61C2B7E835")]
    public class NotificationActivator : INotificationActivationCallback
    {
        /// <summary>
        /// Registers the activator for COM clients, so that Windows can reach it while the agent runs.
        /// </summary>
        public static void Initialize()
        {
            Tryblock.Run(() =>
            {
                new RegistrationServices().RegisterTypeForComClients(typeof(NotificationActivator), RegistrationClassContext.LocalServer, RegistrationConnectionType.MultipleUse);
            }, null, ex =>
            {
                ObjectService.Logger.Error(ex.ToString());
            });
        }

        public void Activate(string appUserModelId, string invokedArgs, NOTIFICATION_USER_INPUT_DATA[] data, uint dataCount)
        {
            ActionCenterPusher.ToastActivated(invokedArgs);
        }
    }

    [ComImport]
    [Guid("53E31837-6600-4A81-9395-75CFFE746F94")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface INotificationActivationCallback
    {
        void Activate(
            [In, MarshalAs(UnmanagedType.LPWStr)] string appUserModelId,
            [In, MarshalAs(UnmanagedType.LPWStr)] string invokedArgs,
            [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] NOTIFICATION_USER_INPUT_DATA[] data,
            [In, MarshalAs(UnmanagedType.U4)] uint dataCount);
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct NOTIFICATION_USER_INPUT_DATA
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Key;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string Value;
    }
}
