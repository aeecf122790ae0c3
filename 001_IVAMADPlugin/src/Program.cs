/*
 * Starts the analytics service either as a tray-icon daemon, when the first argument is "deamon",
 * or as a windowed app behind a login dialog. It first initialises the platform SDK and its media
 * environment, and exits if either throws. In daemon mode it registers localhost with the current
 * Windows credentials and retries login every five seconds until one succeeds. In GUI mode the
 * dialog reports success through SetLoginResult. Once _connected is true it runs either a tray
 * context that holds a hidden ServiceMain or the ServiceMain form itself, while SendLog writes
 * trace lines to a dated file.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using VideoOS.Platform;

using System.IO;
using VideoOS.Platform.SDK.UI.LoginDialog;
using VideoOS.Platform.SDK.Media;
using System.Threading;

namespace IVA_MAD_Plugin
{
    internal static class Program
    {
        /// <summary>
        /// Written by the daemon login loop or by the login dialog's callback, and read only after
        /// login has finished to decide whether the main UI starts.
        /// </summary>
        static private Boolean _connected = false;
        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main(String[] args)
        {
            string strMessage = "";
            // Holds the name of the file Trace is writing to and is passed by ref, so SendLog can
            // see a day change and switch files.
            string logFileName = "";
            bool deamon = false;
            // Only an exact, case-sensitive first argument "deamon" selects daemon mode, and any
            // further arguments are ignored.
            if (args.Count() >= 1 && args[0] == @"deamon")
            {
                SendLog(false, "Request to run in deamon mode.",ref logFileName);
                deamon = true;
            }

            if (!deamon)
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
            }

            try
            {
                // Both environments must be initialised before AddServer or Login can be called
                // below.
                VideoOS.Platform.SDK.Environment.Initialize();
                VideoOS.Platform.SDK.Media.Environment.Initialize();
            }
            catch (Exception ex)
            {
                SendLog(false, "Exception: " + ex.Message + " Please check your installation.",ref logFileName);
                if (!deamon)
                    MessageBox.Show(ex.Message + "\nPlease check your installation.", "Error initialzing subsytems", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (deamon)
            {
                Uri uriLocal = new Uri("http://localhost");
                NetworkCredential ncCred = CredentialCache.DefaultNetworkCredentials;

                Trace.TraceInformation("Started in deamon-mode");

                VideoOS.Platform.SDK.Environment.AddServer(uriLocal, ncCred, false);
                // The loop has no retry limit, and _connected turns true only when Login returns
                // without throwing.
                do
                {
                    try
                    {
                        SendLog(false, "logging in to localhost",ref logFileName);
                        VideoOS.Platform.SDK.Environment.Login(uriLocal, false);
                        _connected = true;
                    }
                    catch (VideoOS.Platform.SDK.Platform.ServerNotFoundMIPException ex)
                    {
                        strMessage = "Server not found: " + ex.Message;
                        SendLog(true, strMessage, ref logFileName);
                    }
                    catch (VideoOS.Platform.SDK.Platform.InvalidCredentialsMIPException ex)
                    {
                        strMessage = "Invalid credentials: " + ex.Message;
                        SendLog(true, strMessage,ref logFileName);
                    }
                    catch (Exception)
                    {
                        // This catch-all logs only the host name, not the exception text.
                        strMessage = "Other error connecting to: " + uriLocal.DnsSafeHost;
                        SendLog(true, strMessage, ref logFileName);
                    }
                    if (!_connected)
                    {
                        Thread.Sleep(5000);
                    }
                } while (_connected == false);
            }
            else {
                SendLog(false, "Started in GUI mode",ref logFileName);
                // Application.Run blocks until the login form closes, so _connected is read below
                // only after the dialog has called SetLoginResult.
                DialogLoginForm login = new DialogLoginForm(new DialogLoginForm.SetLoginResultDelegate(SetLoginResult));
                Application.Run(login);
            }
            if (_connected)
            {
                Application.EnableVisualStyles();
                // In daemon mode no window is shown at first; the ServiceMain built inside the
                // context appears only through the tray menu's Overview.
                if (deamon)
                    Application.Run(new MyCustomApplicationContext());
                else
                    Application.Run(new ServiceMain());
            }
            else {
                SendLog(true, "Not able to log in to localhost.",ref logFileName);
            }
        }
        static string LogFileName()
        {
            // Gives a name such as "yyyy-MM-dd.log" for today, so each day gets its own file.
            return String.Format("{0:yyyy-MM-dd}.log", DateTime.Today);
        }
        static void SendLog(bool isError, string message, ref string logFileName)
        {
            // Logging is opt-in: if this folder is missing, nothing is written, errors included.
            string path = @"c:\DebugIxdalinAnalyticService";
            if (!Directory.Exists(path))
            {
                return;
            }
            // AutoFlush pushes each line to disk at once, so the file is complete even if the
            // process ends abruptly.
            Trace.AutoFlush = true;
            // On the first call logFileName is "", so it always differs and a listener gets
            // opened.
            if (logFileName != LogFileName())
            {
                logFileName = LogFileName();
                // Closing and clearing the listeners drops the previous day's writer so only one
                // file gets each message.
                Trace.Close();
                Trace.Listeners.Clear();
                Trace.Listeners.Add(new TextWriterTraceListener(path + @"\" + logFileName));
            }
            if (isError)
            {
                Trace.TraceError(message);
                return;
            }
            Trace.TraceInformation(message);
        }
        static void SetLoginResult(bool connected)
        {
            _connected = connected;
        }
    }

    public class MyCustomApplicationContext : ApplicationContext
    {
        NotifyIcon trayIcon;
        public MyCustomApplicationContext()
        {
            // Initialize Tray Icon
            trayIcon = new NotifyIcon()
            {
                Icon = Properties.Resources.Analytics,
                ContextMenu = new ContextMenu(new MenuItem[] {
                new MenuItem("Overview", ShowOverview),
                new MenuItem("Exit", Exit)
            }),
                Visible = true
            };
            EnvironmentManager.Instance.Log(true, "Ixdalin Analytic Service Application Context", "Start");
            // Building ServiceMain here starts its workers, communication thread and update timer
            // even while the form stays hidden.
            base.Tag = new ServiceMain();
        }

        void ShowOverview(object sender, EventArgs e)
        {
            Form form = Tag as Form;
            form.Show();
        }

        void Exit(object sender, EventArgs e)
        {
            // Hide tray icon, otherwise it will remain shown until user mouses over it
            trayIcon.Visible = false;
            ServiceMain serviceMain = Tag as ServiceMain;
            // Cleanup stops the communication thread and the camera workers before the message
            // loop ends.
            serviceMain.Cleanup();
            Application.Exit();
        }
    }
}
