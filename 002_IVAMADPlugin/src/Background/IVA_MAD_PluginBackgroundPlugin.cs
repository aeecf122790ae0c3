using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using VideoOS.Platform;
using VideoOS.Platform.Background;
using VideoOS.Platform.Messaging;

namespace IVA_MAD_Plugin.Background
{
   /// <summary>
   /// Background plugin that keeps the analytic service process running.
   /// </summary>
   public class IVA_MAD_PluginBackgroundPlugin : BackgroundPlugin
   {
        private bool _stop;
        private Thread _thread;
        private Process _serviceProcess;

        /// <summary>
        /// Gets the unique id identifying this plugin component
        /// </summary>
        public override Guid Id
        {
            get { return IVA_MAD_PluginDefinition.IVA_MAD_PluginBackgroundPlugin; }
        }

        /// <summary>
        /// The name of this background plugin
        /// </summary>
        public override string Name
        {
            get { return "IVA_MAD_Plugin BackgroundPlugin"; }
        }

        /// <summary>
        /// Called when the Plugin is loaded.
        /// Place initialization logic in this method.
        /// </summary>
        public override void Init()
        {
            _stop = false;
            _serviceProcess = new Process();
            _thread = new Thread(Run);
            _thread.Name = "IVA_MAD_Plugin Background Thread";
            EnvironmentManager.Instance.Log(false, Name, "Init ...", null);
            // If using messaging, start messaging communication to send and receive messages
            MessageCommunicationManager.Start(EnvironmentManager.Instance.CurrentSite.ServerId);

            _thread.Start();

        }

        /// <summary>
        /// Called when the Plugin should stop. If the plugin has a thread running
        /// this should stop the thread or wait for the thread to complete.
        /// </summary>
        public override void Close()
        {
            // The loop sees the stop flag within one sleep of about 3 seconds, so Join can block
            // that long.
            _stop = true;
            // Run clears _thread when it ends, so it may already be null here.
            _thread?.Join();
            try
            {
                _serviceProcess.Kill();
            }
            catch (InvalidOperationException)
            {
                // The service was never started, or it has exited and been released.
            }
            _serviceProcess.Dispose();
        }

        /// <summary>
        /// List of Environments that should call Init/Close when Management Server is running.
        /// </summary>
        public override List<EnvironmentType> TargetEnvironments
        {
            // Only the Management Server runs this plugin, so the service is kept alive there
            // alone.
            get
            {
                List<EnvironmentType> environments = new List<EnvironmentType>();
                environments.Add(EnvironmentType.ManagementServer);
                return environments;
            }
        }

        /// <summary>
        /// This is the background thread. It re-spawns the service if it is not started.
        /// </summary>
        private void Run()
        {
            EnvironmentManager.Instance.Log(false, Name, "Now starting...", null);

            while (!_stop)
            {
                try
                {
                    // Reading HandleCount or HasExited on a Process that was never started throws
                    // InvalidOperationException, which is what triggers spawning below.
                    if (_serviceProcess.HandleCount > 0)
                    {
                        Thread.Sleep(3000);
                    }

                    if (_serviceProcess.HasExited)
                    {
                        // Close releases the exited process, so the next loop's HandleCount throws
                        // again and the service is spawned again.
                        _serviceProcess.Close();
                        Thread.Sleep(3000);
                    }

                }
                catch (InvalidOperationException)
                {
                    // We get an exception if the service has not been started after system start.
                    string processName = Assembly.GetAssembly(typeof(IVA_MAD_PluginBackgroundPlugin)).Location;
                    // The service executable is expected next to the plugin DLL, found by swapping
                    // the file name in the assembly path.
                    processName = processName.Replace("IVA_MAD_Plugin.dll", "IVA_MAD_Service.exe");

                    EnvironmentManager.Instance.Log(false, Name, "Spawning analytic service process", null);
                    EnvironmentManager.Instance.Log(false, Name, "-> " + processName, null);

                    _serviceProcess.EnableRaisingEvents = true;
                    _serviceProcess.StartInfo.FileName = processName;
                    _serviceProcess.StartInfo.UseShellExecute = true;
                    _serviceProcess.StartInfo.CreateNoWindow = true;
                    // The service is started with the "deamon" argument exactly as spelled here.
                    _serviceProcess.StartInfo.Arguments = "deamon";
                    // The handler is detached first, so each exit is logged once after any number of
                    // restarts.
                    _serviceProcess.Exited -= _serviceProcess_Exited;
                    _serviceProcess.Exited += _serviceProcess_Exited;
                    try
                    {
                        bool status = _serviceProcess.Start();
                        if (status == false)
                            EnvironmentManager.Instance.Log(true, Name, "Error spawning => " + processName, null);
                        else
                            EnvironmentManager.Instance.Log(false, Name, "successfully spawned => " + processName, null);
                    }
                    catch (Exception ex)
                    {
                        EnvironmentManager.Instance.Log(true, Name, ex.Message, null);
                    }
                    // Gives the new process time to start before the loop checks it again.
                    Thread.Sleep(2000);
                }
            }
            EnvironmentManager.Instance.Log(false, Name, "Now stopping...", null);
            // This clears the field for a later start.
            _thread = null;
        }

        void _serviceProcess_Exited(object sender, EventArgs e)
        {
            EnvironmentManager.Instance.Log(true, Name, "Analytic service process has terminated", null);
        }
    }
}
