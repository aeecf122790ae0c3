/*
 * Drives the plugin's definition, item manager, add and detail controls, overview control and
 * background plugin as the host would, mostly inside a TestSite. Private members are reached by
 * reflection. The overview's _updateTimer is read to stop its polling, the background plugin's
 * _serviceProcess is read to kill the service, and OnNodeMouseClick is invoked to select a tree
 * node as a mouse click would. The service's state is watched through ServiceTests.ReadStatus and
 * TestSite.WaitFor. The overview is fed over the named pipe either by a CommunicationThread or by
 * a NamedPipeServerStream built in the test.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using ipp_dotnet__vcd_decoder;
using IVA_MAD_Plugin;
using IVA_MAD_Plugin.Admin;
using IVA_MAD_Plugin.Background;
using IxdalinAnalyticsServiceCommunicationDefinitions;
using IxdalinAnalyticsServiceService;
using VideoOS.Platform;
using Xunit;

namespace IVA_MAD.Tests
{
    /// <summary>
    /// The plugin's classes as the host joins them.
    /// </summary>
    public class PluginTests
    {
        /// <summary>
        /// The parking camera's name in the detail control's test: braces are no format items.
        /// </summary>
        private const string Parking = "Ixdalin Parking {2}";

        /// <summary>
        /// xUnit builds a new instance of the class for each test, so each test gets its own
        /// manager for the plugin kind.
        /// </summary>
        private readonly IVA_MAD_PluginItemManager _manager = new IVA_MAD_PluginItemManager(IVA_MAD_PluginDefinition.IVA_MAD_PluginKind);

        /// <summary>
        /// Each call gives a fresh object id under the plugin kind, so items created with it never
        /// share an id.
        /// </summary>
        private static FQID NewFQID()
        {
            return new FQID { ObjectId = Guid.NewGuid(), Kind = IVA_MAD_PluginDefinition.IVA_MAD_PluginKind };
        }

        /// <summary>
        /// Node texts in tree order. Cast throws if the collection holds anything other than a
        /// TreeNode.
        /// </summary>
        private static string[] Texts(IEnumerable nodes)
        {
            return nodes.Cast<TreeNode>().Select(node => node.Text).ToArray();
        }

        /// <summary>
        /// If _updateTimer is renamed, GetField returns null and GetValue then throws a
        /// NullReferenceException, so the tests that poll fail at this point.
        /// </summary>
        private static System.Windows.Forms.Timer PollTimer(IVA_MAD__PluginOverviewHelp overview)
        {
            return (System.Windows.Forms.Timer)typeof(IVA_MAD__PluginOverviewHelp).GetField("_updateTimer", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(overview);
        }

        /// <summary>
        /// Used in finally blocks and before Close, so the overview's WinForms timer does not keep
        /// polling after the test has ended.
        /// </summary>
        private static void StopPolling(IVA_MAD__PluginOverviewHelp overview)
        {
            PollTimer(overview).Stop();
        }

        /// <summary>
        /// Ends the service process that the background plugin started, as a crash would.
        /// </summary>
        private static void KillService(IVA_MAD_PluginBackgroundPlugin background)
        {
            ((Process)typeof(IVA_MAD_PluginBackgroundPlugin).GetField("_serviceProcess", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(background)).Kill();
        }

        [Fact]
        public void InitGivesTheKindNodeWithItsManagerAndTheBackgroundPlugin()
        {
            var plugin = new IVA_MAD_PluginDefinition();
            plugin.Init();
            ItemNode node = plugin.ItemNodes.Single();
            Assert.Equal("Analytics Service Plugins", node.NamePlural);
            Assert.Equal(IVA_MAD_PluginDefinition.IVA_MAD_PluginKind, node.Kind);
            Assert.IsType<IVA_MAD_PluginItemManager>(node.ItemManager);
            Assert.NotNull(node.MapIcon);
            Assert.IsType<IVA_MAD_PluginBackgroundPlugin>(plugin.BackgroundPlugins.Single());
            Assert.Equal(SolreNia.IxdalinCommons.IxdalinTopNode, plugin.SharedNodeId);
            Assert.Equal("1.1.13.2141", plugin.VersionString);
            // The overview polls on a timer, so its polling is stopped before the plugin is
            // closed. Close must then leave ItemNodes empty.
            var overview = Assert.IsType<IVA_MAD__PluginOverviewHelp>(plugin.GenerateUserControl());
            StopPolling(overview);
            plugin.Close();
            Assert.Empty(plugin.ItemNodes);
        }

        [Fact]
        public void BackgroundPluginStartsTheServiceBesideThePluginAndAgainWhenItEnds()
        {
            using (new TestSite())
            {
                var background = new IVA_MAD_PluginBackgroundPlugin();
                background.Init();
                try
                {
                    Assert.True(TestSite.WaitFor(() => ServiceTests.ReadStatus() != null, 20));
                    // After the process is killed as a crash would kill it, the status must first
                    // vanish and then come back, which shows that the background plugin restarts a
                    // service that has ended.
                    KillService(background);
                    Assert.True(TestSite.WaitFor(() => ServiceTests.ReadStatus() == null, 10));
                    Assert.True(TestSite.WaitFor(() => ServiceTests.ReadStatus() != null, 20));
                }
                finally
                {
                    // Close runs in finally, so a failed assertion does not leave the service
                    // running. Afterwards the status must vanish.
                    background.Close();
                }
                Assert.True(TestSite.WaitFor(() => ServiceTests.ReadStatus() == null, 10));

                // Init after Close must start the service again on the same instance.
                background.Init();
                Assert.True(TestSite.WaitFor(() => ServiceTests.ReadStatus() != null, 20));
                KillService(background);
                Assert.True(TestSite.WaitFor(() => ServiceTests.ReadStatus() == null, 10));
                background.Close();
            }
        }

        [Fact]
        public void AddSavesAnItemNamedInTheAddDialogOrEnterAName()
        {
            using (new TestSite(false))
            {
                FQID fqid = NewFQID();
                UserControl add = _manager.GenerateAddUserControl(null, fqid);
                // The add control must hold exactly one TextBox, the name field. Single throws if
                // there are none or several.
                add.Controls.OfType<TextBox>().Single().Text = "North gate";
                Assert.True(_manager.ValidateAddUserControl(add));
                _manager.CreateItem(null, fqid, add);
                // CreateItem without an add control names the item "Enter a name". GetItems must
                // list the items in the order they were created.
                _manager.CreateItem(null, NewFQID());
                Assert.Equal(new[] { "North gate", "Enter a name" }, _manager.GetItems().Select(item => item.Name));
            }
        }

        [Fact]
        public void DetailControlPicksIxdalinCamerasAndSavesTheSelectionAndSettings()
        {
            using (var site = new TestSite())
            using (var form = new Form { ClientSize = new Size(760, 720) })
            {
                string siteXml = Path.Combine(site.Folder, "site.xml");
                // site.xml is rewritten before the detail control is built, so every camera name
                // that the control reads already carries the braces.
                File.WriteAllText(siteXml, File.ReadAllText(siteXml).Replace("Ixdalin Parking", Parking));
                var control = (IVA_MAD_PluginUserControl)_manager.GenerateDetailUserControl();
                form.Controls.Add(control);
                // The form is shown because a control's Visible reads false while its parent is
                // not shown, and the notice checks below depend on it.
                form.Show();
                Item sample = _manager.GetItems().Single();
                _manager.FillUserControl(sample);
                var available = TestSite.Find<TreeView>(control, "treeViewAvailable");
                var selected = TestSite.Find<TreeView>(control, "treeViewSelected");
                var notice = TestSite.Find<GroupBox>(control, "_messageGroupBox");
                Assert.Equal(new[] { "Ixdalin Entrance", Parking }, Texts(selected.Nodes));
                Assert.False(notice.Visible);

                TreeNode server = available.Nodes.Cast<TreeNode>().Single();
                server.Expand();
                // Expansion fills the children later. A node with the text "...building" stands in
                // until then, so the wait checks both the count and the text.
                Assert.True(TestSite.WaitFor(() => server.Nodes.Count > 0 && server.Nodes[0].Text != "...building"));
                TreeNode folder = server.Nodes.Cast<TreeNode>().Single();
                folder.Expand();
                Assert.True(TestSite.WaitFor(() => folder.Nodes.Count > 0 && folder.Nodes[0].Text != "...building"));
                Assert.Equal(new[] { "Ixdalin Entrance", Parking }, Texts(folder.Nodes));
                Assert.Equal(new[] { "Door" }, Texts(folder.Nodes[0].Nodes));

                // OnNodeMouseClick is private. Invoking it with a left-click argument, after
                // SelectedNode is set, does what a real click on the node would do.
                MethodInfo nodeClick = typeof(IVA_MAD_PluginUserControl).GetMethod("OnNodeMouseClick", BindingFlags.NonPublic | BindingFlags.Instance);
                available.SelectedNode = folder;
                nodeClick.Invoke(control, new object[] { available, new TreeNodeMouseClickEventArgs(folder, MouseButtons.Left, 1, 0, 0) });
                TestSite.Find<Button>(control, "buttonAdd").PerformClick();
                // Adding the folder while both of its cameras are already selected leaves the list
                // unchanged, with no duplicates.
                Assert.Equal(new[] { "Ixdalin Entrance", Parking }, Texts(selected.Nodes));
                TestSite.Find<Button>(control, "_buttonCloseMessage").PerformClick();

                selected.SelectedNode = selected.Nodes[0];
                // _removeAll empties the list whichever node is selected and shows the notice.
                // Closing the notice hides it again.
                TestSite.Find<Button>(control, "_removeAll").PerformClick();
                Assert.Empty(selected.Nodes);
                Assert.True(notice.Visible);
                TestSite.Find<Button>(control, "_buttonCloseMessage").PerformClick();
                Assert.False(notice.Visible);

                available.SelectedNode = folder.Nodes[1];
                nodeClick.Invoke(control, new object[] { available, new TreeNodeMouseClickEventArgs(folder.Nodes[1], MouseButtons.Left, 1, 0, 0) });
                TestSite.Find<Button>(control, "buttonAdd").PerformClick();
                // With one camera clicked, buttonAdd adds only that camera. buttonRemove then
                // removes the selected one.
                Assert.Equal(new[] { Parking }, Texts(selected.Nodes));
                selected.SelectedNode = selected.Nodes[0];
                TestSite.Find<Button>(control, "buttonRemove").PerformClick();
                Assert.Empty(selected.Nodes);
                nodeClick.Invoke(control, new object[] { available, new TreeNodeMouseClickEventArgs(folder.Nodes[0], MouseButtons.Left, 1, 0, 0) });
                TestSite.Find<Button>(control, "_addAll").PerformClick();
                // After a click on the first camera only, _addAll still adds both cameras, in site
                // order.
                Assert.Equal(new[] { "Ixdalin Entrance", Parking }, Texts(selected.Nodes));

                TestSite.Find<RadioButton>(control, "_radioButtonSpecificEvents").Checked = true;
                TestSite.Find<NumericUpDown>(control, "_numericUpDownCounterSampleValue").Value = 10;
                TestSite.Find<TextBox>(control, "textBoxName").Text = "Gates";
                // Saving writes the control's values into the item. The specific-events choice is
                // stored as "True" under PropertyTaskTypes, and the numeric value 10 as the text
                // "10".
                Assert.True(_manager.ValidateAndSaveUserControl());

                Item saved = _manager.GetItem(sample.FQID);
                Assert.Equal("Gates", saved.Name);
                Assert.Equal("True", saved.Properties[IVA_MAD_PluginDefinition.PropertyTaskTypes]);
                Assert.Equal("10", saved.Properties[IVA_MAD_PluginDefinition.PropertyCounterSampleSeconds]);
                // SelectedDevices is XML text with one <Item><FQID> per selected camera, so
                // counting that tag counts the saved cameras: 2 here.
                Assert.Equal(2, Regex.Matches(saved.Properties["SelectedDevices"], "<Item><FQID>").Count);
                // Filling the control from the saved item must restore both cameras and the radio
                // choice, which shows that the save round-trips.
                _manager.FillUserControl(saved);
                Assert.Equal(2, selected.Nodes.Count);
                Assert.True(TestSite.Find<RadioButton>(control, "_radioButtonSpecificEvents").Checked);
            }
        }

        [Fact]
        public void UnparsableSettingIsReadAsOff()
        {
            using (new TestSite())
            {
                var control = (IVA_MAD_PluginUserControl)_manager.GenerateDetailUserControl();
                Item item = _manager.GetItems().Single();
                // "yes" and "on" are not bool texts. The control must read them as off rather than
                // throw.
                item.Properties[IVA_MAD_PluginDefinition.PropertyTasks] = "yes";
                item.Properties[IVA_MAD_PluginDefinition.PropertyCounters] = "on";
                _manager.FillUserControl(item);
                Assert.False(TestSite.Find<CheckBox>(control, "_checkBoxRuleEvents").Checked);
                Assert.False(TestSite.Find<CheckBox>(control, "_checkBoxCounter").Checked);
            }
        }

        [Fact]
        public void ItemsAreListedFetchedAndDeleted()
        {
            using (new TestSite())
            {
                Item sample = _manager.GetItems().Single();
                Assert.Equal("Sample Analytics", _manager.GetItem(sample.FQID).Name);
                Assert.Equal(OperationalState.Ok, _manager.GetOperationalState(sample));
                _manager.DeleteItem(sample);
                Assert.Empty(_manager.GetItems());
                // After DeleteItem, GetItem gives null for the deleted id instead of throwing.
                Assert.Null(_manager.GetItem(sample.FQID));
            }
        }

        [Fact]
        public void EventTypesAreTheThreeFixedOnesAndOnePerDecoderAlarmType()
        {
            Assert.Equal("Ixdalin Analytics Service", _manager.GetKnownEventGroups(CultureInfo.InvariantCulture).Single().Name);
            var types = _manager.GetKnownEventTypes(CultureInfo.InvariantCulture);
            // The expected list holds the three fixed messages followed by one name per decoder
            // alarm type. With the stub decoder's five types that makes 3 + 5 = 8 event types.
            string[] expected = new[] { IVA_MAD_PluginDefinition.EventMessageAnalyticsAlarm, IVA_MAD_PluginDefinition.EventMessageHeartbeatAlarm,
                IVA_MAD_PluginDefinition.EventMessageCounter }.Concat(CVCDAlarmTypeHelper.getAlarmTypes().Values.Select(type => type.m_name)).ToArray();
            Assert.Equal(expected, types.Select(type => type.Message));
            // Comparing the count of distinct IDs with the count of types shows that no two event
            // types share an ID.
            Assert.Equal(types.Count, types.Select(type => type.ID).Distinct().Count());
            Assert.All(types, type => Assert.Equal(IVA_MAD_PluginItemManager.IxdalinEventGroupId, type.GroupID));
        }

        [Fact]
        public void OverviewShowsTheServiceStatusAndTheCamerasItPublishes()
        {
            var overview = new IVA_MAD__PluginOverviewHelp();
            var status = TestSite.Find<Label>(overview, "_statusLabel");
            var tree = TestSite.Find<TreeView>(overview, "_statusTreeView");
            var picture = TestSite.Find<PictureBox>(overview, "_pictureBoxStatus");
            try
            {
                // Before any service answers on the pipe, the status must read "Service not
                // running".
                Assert.True(TestSite.WaitFor(() => status.Text.StartsWith("Service not running")));
                var service = new CommunicationThread();
                service.Start();
                // Each tab-separated entry is name<>number<>flag. Entrance<>3<>True must appear
                // under OK as "     3: Entrance", and Parking<>0<>False under Faulty as "     0:
                // Parking". So the number is shown and the flag picks the group.
                service.setMessage("\tEntrance<>3<>True\tParking<>0<>False");
                try
                {
                    Assert.True(TestSite.WaitFor(() => status.Text.StartsWith("Connected")));
                    Assert.Equal(new[] { "Faulty", "OK" }, Texts(tree.Nodes));
                    Assert.Equal(new[] { "     0: Parking" }, Texts(tree.Nodes[0].Nodes));
                    Assert.Equal(new[] { "     3: Entrance" }, Texts(tree.Nodes[1].Nodes));
                    // The centre pixel of the status picture must be mostly green while connected
                    // and mostly red once the service stops.
                    Assert.True(((Bitmap)picture.Image).GetPixel(8, 8).G > 150);
                }
                finally
                {
                    service.Stop();
                }
                Assert.True(TestSite.WaitFor(() => status.Text.StartsWith("Service not running")));
                // When the service stops, the tree must be emptied as well as the status changed.
                Assert.Empty(tree.Nodes);
                Assert.True(((Bitmap)picture.Image).GetPixel(8, 8).R > 150);
                overview.Dispose();
                // Dispose must stop the poll timer. StopPolling in finally still covers a failed
                // assertion before this point.
                Assert.False(PollTimer(overview).Enabled);
            }
            finally
            {
                StopPolling(overview);
            }
        }

        [Fact]
        public void OverviewLineWithoutTheKeepAliveMarkerListsNoCamera()
        {
            // A pipe server built in the test takes the service's place. Its first connection gets
            // one line whose first field is "Other" instead of the keep-alive marker.
            var serving = new Thread(() =>
            {
                using (var server = new NamedPipeServerStream(CommonStrings.NamedPipeName, PipeDirection.Out))
                {
                    server.WaitForConnection();
                    var writer = new StreamWriter(server);
                    writer.WriteLine("Other\tEntrance<>3<>True");
                    writer.Flush();
                }
                // The next poll is accepted, but no line comes for 6 seconds.
                using (var server = new NamedPipeServerStream(CommonStrings.NamedPipeName, PipeDirection.Out))
                {
                    server.WaitForConnection();
                    Thread.Sleep(6000);
                }
            });
            serving.Start();
            var overview = new IVA_MAD__PluginOverviewHelp();
            var tree = TestSite.Find<TreeView>(overview, "_statusTreeView");
            try
            {
                Assert.True(TestSite.WaitFor(() => TestSite.Find<Label>(overview, "_statusLabel").Text.StartsWith("Connected")));
                Assert.Equal(new[] { "Faulty", "OK" }, Texts(tree.Nodes));
                // That line still counts as connected, so both groups appear, but none of its
                // cameras is listed.
                Assert.All(tree.Nodes.Cast<TreeNode>(), node => Assert.Empty(node.Nodes));
                // A poll that connects but receives no line must end as "Service not running",
                // with the tree cleared.
                Assert.True(TestSite.WaitFor(() => TestSite.Find<Label>(overview, "_statusLabel").Text.StartsWith("Service not running"), 4));
                Assert.Empty(tree.Nodes);
            }
            finally
            {
                StopPolling(overview);
                // Join waits until the serving thread has closed its second pipe server, so no
                // server with that pipe name is left open for a later test.
                serving.Join();
            }
        }
    }
}
