using System;
using System.IO;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using Torritix.Client.Framework;

namespace LANLAREL.NotificationCenter.Win8.Common
{
    // Message Pipe will not work in following situations: two applications run with different RUN AS identity; 
    //  or login as guest; or two RDP sessions are in the same machine
    public class SingleInstance : IDisposable
    {
        readonly bool ownsMutex;
        Mutex mutex;
        Guid identifier;
        public event EventHandler<GenericEventArgs<string>> ArgumentsReceived;

        /// <summary>
        /// The GUID names both the mutex and the pipe, so every instance started with the same GUID
        /// shares them.
        /// </summary>
        public SingleInstance(Guid id)
        {
            identifier = id;
            // Only the process that creates the mutex owns it; later instances see IsFirstInstance
            // as false.
            mutex = new Mutex(initiallyOwned: true, name: identifier.ToString(), createdNew: out ownsMutex);
        }

        public bool IsFirstInstance
        {
            get { return ownsMutex; }
        }

        public void Dispose()
        {
            // Releases the mutex only in the owning instance, and closes it in every instance; the
            // flag passed here is not read.
            Dispose(disposing: false);
        }

        // Send message to existing instance for notifcation enroll token and file path
        public void PassArgumentsToFirstInstance(string argument)
        {
            using (NamedPipeClientStream client = new NamedPipeClientStream(identifier.ToString()))
            {
                Action action = () =>
                {
                    // Waits up to 200 ms for the first instance's pipe; failures are handled by
                    // Tryblock.
                    client.Connect(200);
                    using (StreamWriter writer = new StreamWriter(client))
                    {
                        writer.WriteLine(argument);
                    }
                };
                Tryblock.Run(action);
            }
        }

        // Receive message in existing instance for notifcation enroll token and file path
        public void ListenForArgumentsFromSuccessiveInstances()
        {
            Task.Factory.StartNew(() =>
            {
                // The listener runs on its own task and loops forever, handling one client
                // connection at a time.
                NamedPipeServerStream server = null;
                Action action = () =>
                {
                    PipeSecurity pipeSecurity = new PipeSecurity();
                    pipeSecurity.AddAccessRule(new PipeAccessRule(WindowsIdentity.GetCurrent().Name, PipeAccessRights.FullControl, AccessControlType.Allow));
                    // Allows up to 10 server instances, with 4028-byte in and out buffers; access
                    // is granted only to the current user's account name.
                    server = new NamedPipeServerStream(identifier.ToString(), PipeDirection.InOut, 10, PipeTransmissionMode.Message, PipeOptions.WriteThrough, 4028, 4028, pipeSecurity);

                    using (StreamReader reader = new StreamReader(server))
                    {
                        while (true)
                        {
                            server.WaitForConnection();
                            string passedArguments = string.Empty;

                            // for a PipeTransmissionMode.Message type PIPE, this will only loop once
                            while (server.IsConnected)
                            {
                                // Lines are joined with no separator, so a multi-line argument
                                // arrives as one run of text.
                                passedArguments += reader.ReadLine();
                            }

                            CallOnArgumentsReceived(passedArguments);

                            // When the client connects, the server will block until WaitForConnection() is called again.
                            server.Disconnect();
                        }

                    }
                };
                Action finalAction = () =>
                    {
                        server = null;
                    };
                Tryblock.Run(action, null, null, finalAction);
            });
        }


        public void CallOnArgumentsReceived(object state)
        {
            if (ArgumentsReceived != null)
            {
                // A null state is raised as an empty string.
                if (state == null)
                    state = string.Empty;
                ArgumentsReceived(this, new GenericEventArgs<string>() { Data = state.ToString() });
            }
        }


        protected virtual void Dispose(bool disposing)
        {
            if (mutex != null)
            {
                if (ownsMutex)
                    mutex.ReleaseMutex();
                mutex.Close();
                mutex = null;
            }
        }

        public class GenericEventArgs<TEventDataType> : EventArgs
        {
            public TEventDataType Data { get; set; }
        }
    }

}
