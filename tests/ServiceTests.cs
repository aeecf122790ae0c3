/*
 * Exercises the service end to end: its entry point in GUI and daemon modes, the tray application
 * context, and the ServiceMain window with its camera tree, status pipe and buttons. Each test
 * opens a TestSite so that MIP_SITE points at a fresh temporary site, then drives the UI in one of
 * two ways. The first is a WinForms timer that inspects open forms while a blocking call runs. The
 * second is WithServiceMain, which shows the window and closes it afterwards. Results are read
 * back from the named status pipe through ReadStatus and from the site's events log.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using IVA_MAD_Plugin;
using IxdalinAnalyticsServiceCommunicationDefinitions;
using VideoOS.Platform;
using Xunit;

namespace IVA_MAD.Tests
{
    /// <summary>
    /// The service as Main, the tray context and ServiceMain join its parts.
    /// </summary>
    public class ServiceTests
    {
        /// <summary>
        /// A camera id that matches none of TestSite's camera constants; the tree test expects no
        /// node for it.
        /// </summary>
        private const string Missing = "5a1e0000-0000-4000-8000-0000000000ff";

        /// <summary>
        /// The status line that the service publishes on its pipe, or null when nobody serves it.
        /// </summary>
        internal static string ReadStatus()
        {
            // The client is in-only and on the local machine, and only the first line the server
            // writes is read.
            using (var client = new NamedPipeClientStream(".", CommonStrings.NamedPipeName, PipeDirection.In))
            {
                try
                {
                    // Waits at most 500 ms for a server. A timeout, or an IO error while
                    // connecting or reading, yields null, so callers can poll this inside WaitFor
                    // without catching anything; any other exception still propagates.
                    client.Connect(500);
                    return new StreamReader(client).ReadLine();
                }
                catch (Exception ex) when (ex is TimeoutException || ex is IOException)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Runs the action while a timer hands each open form to onForm.
        /// </summary>
        internal static void WhileFormsOpen(Action<Form> onForm, Action action)
        {
            // This is the WinForms Timer, since System.Threading is not imported here. Tick
            // therefore runs on this thread, and only while action pumps messages, for example
            // inside ShowDialog or Application.Run; an action that pumps nothing never lets it
            // fire.
            using (var timer = new Timer { Interval = 300 })
            {
                timer.Tick += (sender, e) =>
                {
                    // The open forms are copied into a list first because onForm may close forms,
                    // which would change Application.OpenForms while it is being enumerated.
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                        onForm(form);
                };
                timer.Start();
                // Disposing the timer when action returns stops the ticks, so onForm is not called
                // after action ends.
                action();
            }
        }

        /// <summary>
        /// True when the action opens a modal form; each one is closed.
        /// </summary>
        internal static bool ShowsModalForm(Action action)
        {
            bool shown = false;
            WhileFormsOpen(form =>
            {
                // Non-modal forms, such as a shown ServiceMain, are left open.
                if (form.Modal)
                {
                    shown = true;
                    form.Close();
                }
            }, action);
            // Stays false when no tick saw a modal form before action returned.
            return shown;
        }

        private static void SaveConfiguration(params string[] cameras)
        {
            // Each call creates a new item with a random object id; the tree test expects its node
            // to carry the name "Gates".
            var item = new Item(new FQID { ObjectId = Guid.NewGuid(), Kind = IVA_MAD_PluginDefinition.IVA_MAD_PluginKind }, "Gates");
            // Builds one Item element per camera id, in the order given, each with an empty parent
            // id and Kind.Camera. For example, two ids give two Item elements inside
            // SelectedDevices.
            item.Properties["SelectedDevices"] = "<SelectedDevices>" + string.Concat(cameras.Select(camera =>
                "<Item><FQID><ParentId>" + Guid.Empty + "</ParentId><ObjectId>" + camera + "</ObjectId><FolderType>No</FolderType><Kind>"
                + Kind.Camera + "</Kind></FQID></Item>")) + "</SelectedDevices>";
            item.Properties[IVA_MAD_PluginDefinition.PropertyTasks] = "True";
            item.Properties[IVA_MAD_PluginDefinition.PropertyMessage] = IVA_MAD_PluginDefinition.EventMessageAnalyticsAlarm;
            // Saved under the plugin id, where a ServiceMain created afterwards is expected to
            // find it and build its tree.
            Configuration.Instance.SaveItemConfiguration(IVA_MAD_PluginDefinition.IVA_MAD_PluginPluginId, item);
        }

        /// <summary>
        /// Hands the test a shown ServiceMain and its descendant tree named treeViewSelected, and
        /// closes the window in finally, even when an assertion throws.
        /// </summary>
        private static void WithServiceMain(Action<ServiceMain, TreeView> test)
        {
            var main = new ServiceMain();
            main.Show();
            try
            {
                test(main, TestSite.Find<TreeView>(main, "treeViewSelected"));
            }
            finally
            {
                main.Close();
            }
        }

        private static void RunMain(params string[] args)
        {
            // Runs the assembly's entry point by reflection with args as its string array. The
            // call blocks until Main returns, which is why the GUI tests wrap it in
            // WhileFormsOpen.
            typeof(ServiceMain).Assembly.EntryPoint.Invoke(null, new object[] { args });
        }

        [Fact]
        public void GuiStartLogsInThroughTheDialogAndShowsTheServiceWindow()
        {
            using (new TestSite())
            {
                string shown = null;
                // Every form that is not ServiceMain is taken to be the login dialog, and its
                // single Connect button is clicked; Single throws if such a form has none or more
                // than one. Once ServiceMain appears, its title is recorded and the window is
                // closed so that Main can return.
                WhileFormsOpen(form =>
                {
                    if (form is ServiceMain)
                    {
                        shown = form.Text;
                        form.Close();
                    }
                    else
                    {
                        form.Controls.OfType<Button>().Single(button => button.Text == "Connect").PerformClick();
                    }
                }, () => RunMain());
                Assert.Equal("Ixdalin Analytics Service", shown);
            }
        }

        [Fact]
        public void GuiStartEndsWhenTheDialogIsClosedWithoutConnecting()
        {
            using (new TestSite())
            {
                bool serviceShown = false;
                WhileFormsOpen(form =>
                {
                    // Every form is closed on the first tick it is seen, login dialog included.
                    // Main must then return on its own for the test to finish, and the service
                    // window must never have appeared.
                    serviceShown |= form is ServiceMain;
                    form.Close();
                }, () => RunMain());
                Assert.False(serviceShown);
            }
        }

        [Fact]
        public void DaemonStartRetriesUntilTheServerIsFoundThenRunsTheTrayIcon()
        {
            using (var site = new TestSite())
            {
                // The folder does not exist yet, so the service process starts against a site it
                // cannot find.
                string later = Path.Combine(site.Folder, "later");
                // Runs the service as a separate process under mono, with standard error
                // redirected so that its log can be checked after it is killed.
                var start = new ProcessStartInfo("mono", "\"" + typeof(ServiceMain).Assembly.Location + "\" deamon")
                {
                    UseShellExecute = false,
                    RedirectStandardError = true
                };
                start.EnvironmentVariables["MIP_SITE"] = later;
                using (Process service = Process.Start(start))
                {
                    try
                    {
                        System.Threading.Thread.Sleep(2000);
                        // After 2 s without a site, nothing may serve the status pipe yet.
                        Assert.Null(ReadStatus());
                        Directory.CreateDirectory(later);
                        // Copying the site's files into the awaited folder makes the site appear;
                        // the service must keep retrying and then publish status within 15 s.
                        foreach (string file in Directory.GetFiles(site.Folder))
                            File.Copy(file, Path.Combine(later, Path.GetFileName(file)));
                        Assert.True(TestSite.WaitFor(() => ReadStatus() != null, 15));
                    }
                    finally
                    {
                        // Killed in finally so that a failed assertion does not leave the process
                        // running.
                        service.Kill();
                    }
                    // ReadToEnd after Kill reads what the process wrote before it ended; the tray
                    // context's start line must be among it.
                    Assert.Contains("Ixdalin Analytic Service Application Context: Start", service.StandardError.ReadToEnd());
                }
            }
        }

        [Fact]
        public void TrayIconShowsTheOverviewAndExitClosesTheWorkers()
        {
            using (var site = new TestSite())
            {
                var context = new MyCustomApplicationContext();
                // The tray icon is a private field, read by reflection so the test can click its
                // menu items.
                var trayIcon = (NotifyIcon)typeof(MyCustomApplicationContext).GetField("trayIcon", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(context);
                // The context's Tag holds the main form, which must start hidden.
                var main = (Form)context.Tag;
                bool shownByOverview = false;
                Assert.False(main.Visible);
                using (var timer = new Timer { Interval = 500 })
                {
                    // The first tick, with the form hidden, clicks menu item 0 and records whether
                    // that showed the form. The next tick, with the form visible, clicks item 1,
                    // which must end Application.Run, or the test never returns.
                    timer.Tick += (sender, e) =>
                    {
                        if (!main.Visible)
                        {
                            trayIcon.ContextMenu.MenuItems[0].PerformClick();
                            shownByOverview = main.Visible;
                        }
                        else
                        {
                            trayIcon.ContextMenu.MenuItems[1].PerformClick();
                        }
                    };
                    timer.Start();
                    Application.Run(context);
                }
                Assert.True(shownByOverview);
                // After exit, nothing serves the status pipe any more.
                Assert.Null(ReadStatus());
                site.Send("entrance", "event|1|Door|2|1");
                System.Threading.Thread.Sleep(500);
                // A packet sent after exit must produce no events log lines within 500 ms, so the
                // workers must have stopped.
                Assert.Empty(site.Events());
                main.Close();
            }
        }

        [Fact]
        public void CamerasGetANodeAndAWorkerAndTurnGreenOrRedOnEachTick()
        {
            // Passing false leaves out the sample items.xml, so the only configuration is the one
            // saved below.
            using (var site = new TestSite(false))
            {
                SaveConfiguration(TestSite.Entrance, Missing, TestSite.Parking);
                // The entrance camera has metadata before the window opens; the parking camera
                // gets none until later.
                site.Send("entrance", "counter|1|In|people|1");
                WithServiceMain((main, tree) =>
                {
                    TreeNode config = tree.Nodes.Cast<TreeNode>().Single();
                    Assert.Equal("Gates", config.Text);
                    Assert.Equal(new[] { "Ixdalin Entrance", "Ixdalin Parking" }, config.Nodes.Cast<TreeNode>().Select(node => node.Text));
                    // A camera node shows image 1 once its worker has metadata and 0 while it has
                    // none. The configuration node stays at 0 while any camera is 0, and turns to
                    // 1 only when both are.
                    Assert.True(TestSite.WaitFor(() => config.Nodes[0].ImageIndex == 1 && config.Nodes[1].ImageIndex == 0));
                    Assert.Equal(0, config.ImageIndex);
                    site.Send("parking", "counter|1|Out|people|1");
                    Assert.True(TestSite.WaitFor(() => config.Nodes[1].ImageIndex == 1 && config.ImageIndex == 1));
                    var picture = TestSite.Find<PictureBox>(main, "_pictureBoxKeepAlive");
                    Color first = ((Bitmap)picture.Image).GetPixel(20, 20);
                    // The keep-alive picture must change its pixel at (20, 20) within the default
                    // 5 s wait.
                    Assert.True(TestSite.WaitFor(() => ((Bitmap)picture.Image).GetPixel(20, 20) != first));
                });
            }
        }

        [Fact]
        public void StatusIsPublishedOnThePipeEveryTick()
        {
            using (var site = new TestSite())
            {
                site.Send("entrance", "event|1|Door|2|1");
                WithServiceMain((main, tree) =>
                {
                    // The expected status is the KeepAliveMessages prefix followed by one
                    // tab-separated entry per camera, in the form name<>value<>value. The entrance
                    // entry reads 1 and True after the one event sent; the parking entry reads 0
                    // and False.
                    string expected = CommonStrings.KeepAliveMessages + "\tIxdalin Entrance<>1<>True\tIxdalin Parking<>0<>False";
                    Assert.True(TestSite.WaitFor(() => ReadStatus() == expected));
                });
            }
        }

        [Fact]
        public void InjectSendsTheTestEventOnceForTheSelectedCamera()
        {
            using (var site = new TestSite())
            {
                WithServiceMain((main, tree) =>
                {
                    // Selects the second camera under the first configuration node, which the
                    // assertion below expects to be Ixdalin Parking.
                    tree.SelectedNode = tree.Nodes[0].Nodes[1];
                    TestSite.Find<Button>(main, "_buttonInjectEvent").PerformClick();
                });
                string[] injected = site.Headers(IVA_MAD_PluginDefinition.EventMessageAnalyticsAlarm)
                    .Where(header => header.Contains("Class=\"Analytics\" CustomTag=\"IxdalinAnalyticsService\" Source=\"Ixdalin Parking\"")).ToArray();
                // Exactly one analytics header with that source: one click sends one event, for
                // the selected camera only.
                Assert.Single(injected);
            }
        }

        [Fact]
        public void InjectWithNothingSelectedOnlyAsksForASource()
        {
            using (var site = new TestSite())
            {
                WithServiceMain((main, tree) =>
                {
                    tree.SelectedNode = null;
                    // With no node selected, the click must open a modal form, which
                    // ShowsModalForm closes, and no analytics event may reach the log.
                    Assert.True(ShowsModalForm(() => TestSite.Find<Button>(main, "_buttonInjectEvent").PerformClick()));
                });
                Assert.DoesNotContain(site.Headers(IVA_MAD_PluginDefinition.EventMessageAnalyticsAlarm), header => header.Contains("Class=\"Analytics\""));
            }
        }

        [Fact]
        public void OpenSourceLicensesWarnsWhenNoTermsFileIsInstalled()
        {
            using (new TestSite())
            {
                // Points ProgramW6432 at the temp folder, where the test expects no terms file to
                // be found; the button must then open a modal warning.
                Environment.SetEnvironmentVariable("ProgramW6432", Path.GetTempPath());
                WithServiceMain((main, tree) =>
                    Assert.True(ShowsModalForm(() => TestSite.Find<Button>(main, "_buttonOpenSourceLicenses").PerformClick())));
                Environment.SetEnvironmentVariable("ProgramW6432", null);
            }
        }
    }
}
