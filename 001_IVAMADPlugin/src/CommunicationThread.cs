using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using IxdalinAnalyticsServiceCommunicationDefinitions;

namespace IxdalinAnalyticsServiceService
{
    /// <summary>
    /// Serves the service's status on the named pipe CommonStrings.NamedPipeName: each client that
    /// connects gets one line, the keep-alive marker followed by the last message set, and then the
    /// connection is closed.
    /// </summary>
    public class CommunicationThread
    {
        private Thread _thread;
        private readonly ManualResetEvent _stop = new ManualResetEvent(false);
        private volatile string _message = "";

        public void Start()
        {
            _stop.Reset();
            _thread = new Thread(Run);
            _thread.Name = "IVA_MAD_Plugin Communication Thread";
            _thread.IsBackground = true;
            _thread.Start();
        }

        /// <summary>
        /// Ends the thread, also while it waits for a client.
        /// </summary>
        public void Stop()
        {
            _stop.Set();
            _thread.Join();
        }

        public void setMessage(string message)
        {
            _message = message;
        }

        private void Run()
        {
            while (!_stop.WaitOne(0))
            {
                try
                {
                    using (NamedPipeServerStream server = new NamedPipeServerStream(CommonStrings.NamedPipeName,
                        PipeDirection.Out, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
                    {
                        IAsyncResult connection = server.BeginWaitForConnection(null, null);
                        // Index 1 is the stop signal; disposing the server ends the pending wait.
                        if (WaitHandle.WaitAny(new WaitHandle[] { connection.AsyncWaitHandle, _stop }) == 1)
                            return;
                        server.EndWaitForConnection(connection);
                        StreamWriter writer = new StreamWriter(server);
                        writer.WriteLine(CommonStrings.KeepAliveMessages + _message);
                        writer.Flush();
                    }
                }
                catch (IOException)
                {
                    // The client went away, or the pipe is taken; try again shortly.
                    _stop.WaitOne(100);
                }
            }
        }
    }
}
