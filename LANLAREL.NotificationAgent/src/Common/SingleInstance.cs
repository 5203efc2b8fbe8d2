/*
 * Lets one process per GUID act as the first instance and receive text from later ones. The
 * constructor tries to create and own a mutex named by the GUID; a later instance finds it already
 * there, sees IsFirstInstance as false, and sends its argument to a pipe of the same name through
 * PassArgumentsToFirstInstance. The first instance calls
 * ListenForArgumentsFromSuccessiveInstances, which serves that pipe on a background task and
 * raises ArgumentsReceived for each connection.
 */
using System;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using Torritix.Client.Framework;
using log4net;
using LANLAREL.Common.Agent.Common;

namespace LANLAREL.Common
{
    public class SingleInstance : IDisposable
    {
        private readonly Boolean ownsMutex;
        private Mutex mutex;
        private Guid identifier;

        public SingleInstance(Guid id)
        {
            this.identifier = id;
            this.mutex = new Mutex(true, this.identifier.ToString(), out this.ownsMutex);
        }

        public event EventHandler<GenericEventArgs<string>> ArgumentsReceived;

        public class GenericEventArgs<TEventDataType> : EventArgs
        {
            public TEventDataType Data { get; set; }
        }

        public Boolean IsFirstInstance
        {
            get
            {
                return this.ownsMutex;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        public void PassArgumentsToFirstInstance(String argument)
        {
            using (var client = new NamedPipeClientStream(this.identifier.ToString()))
            {                
                Tryblock.Run(() => {
                    // Waits at most 200 ms for the server, and both the connect and the write run
                    // through Tryblock.Run, which receives failures such as a timeout when no
                    // instance is listening.
                    client.Connect(200);
                    
                    using (var writer = new StreamWriter(client))
                    {
                        writer.WriteLine(argument);
                    }
                });
            }
        }

        public void ListenForArgumentsFromSuccessiveInstances()
        {
            Task.Factory.StartNew(() =>
            
                {
                    NamedPipeServerStream listener = null;
                    try
                    {

                        var pipeId = identifier.ToString();

                        var pipeSecurity = new PipeSecurity();
                        pipeSecurity.AddAccessRule(new PipeAccessRule(WindowsIdentity.GetCurrent().Name, PipeAccessRights.FullControl, AccessControlType.Allow));
                        // Allows up to 10 server instances in message mode with 4028-byte buffers,
                        // and the access rule grants full control only to the current user's
                        // account name.
                        listener = new NamedPipeServerStream(pipeId, PipeDirection.InOut, 10,
                             PipeTransmissionMode.Message, PipeOptions.WriteThrough, 4028, 4028, pipeSecurity);

                        using (var reader = new StreamReader(listener))
                        {
                            while (true)
                            {
                                listener.WaitForConnection();
                                String str = string.Empty;
                                // Lines are read until the client closes its end and are joined
                                // with no separator; ReadLine returns null at end of stream, and
                                // that adds nothing.
                                while (listener.IsConnected)
                                {
                                    str = str + reader.ReadLine();
                                }
                                CallOnArgumentsReceived(str);
                                // Disconnect frees this server instance so the next
                                // WaitForConnection can take another client. The event above is
                                // raised on this task's thread, and an exception ends the loop
                                // with nothing restarting it.
                                listener.Disconnect();
                            }
                        }

                    }
                    finally
                    {
                        listener = null;
                    }
                }
                );
        }

        public void CallOnArgumentsReceived(Object state)
        {
            if (this.ArgumentsReceived != null)
            {
                if (state == null)
                {
                    state = String.Empty;
                }
                this.ArgumentsReceived(this, new GenericEventArgs<String>() { Data = state.ToString() });
            }
        }

        protected virtual void Dispose(Boolean disposing)
        {
            if (this.mutex != null)
            {
                if (this.ownsMutex)
                {
                    // A mutex can be released only by the thread that acquired it, so the owning
                    // instance must dispose on the thread that constructed it. Setting the field
                    // to null makes a second Dispose do nothing.
                    this.mutex.ReleaseMutex();
                }
                this.mutex.Close();
                this.mutex = null;
            }
        }
    }
}
