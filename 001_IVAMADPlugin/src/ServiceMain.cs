/*
 * Builds a window that, on construction, reads every configuration item of the plugin's kind and
 * adds a tree node for each, with child nodes for its selected cameras. It also creates and
 * initialises one IVA_workerThreadMilestone per camera from that item's properties. A form timer
 * then polls each worker for liveness and events, colours the tree icons, and hands one text
 * bundle per tick to a CommunicationThread started in the constructor. Status reports passed to
 * ManageFeedback go into a mutex-guarded dictionary, which Run applies to the tree node with the
 * matching path. Cleanup stops the communication thread and all workers, and the inject button
 * sends a test analytics event for the selected item.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using VideoOS.Platform;
using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;
using IxdalinAnalyticsServiceService;
using System.IO;
using System.Diagnostics;
using System.Threading;
using IxdalinAnalyticsServiceCommunicationDefinitions;

namespace IVA_MAD_Plugin
{
    /// <summary>
    /// Background service for this plugin.
    /// </summary>
    public partial class ServiceMain : Form
    {
        /// <summary>
        /// Set by Cleanup; Run checks it once per pass and leaves its loop when it is true.
        /// </summary>
        private bool _stop;
        /// <summary>
        /// Its Name also serves as the log source for all logging in this form, and Run sets it to
        /// null when it ends.
        /// </summary>
        private System.Threading.Thread _thread;
        /// <summary>
        /// Keyed by configuration item name followed by the camera FQID text. _updateTimer_Tick rebuilds
        /// the same key from the config node's Text, so a config node's text must stay equal to the
        /// item name.
        /// </summary>
        Dictionary<string, IVA_workerThreadMilestone> _workerThreads;
        /// <summary>
        /// Index order matters: 0 is the red icon and 1 is the green one, matching the Add order
        /// below.
        /// </summary>
        ImageList _imageListTree;
        /// <summary>
        /// Holds the normal and the dark icon, which alternate by counter parity so the keep-alive
        /// picture blinks.
        /// </summary>
        ImageList _imageListKeepAlive;
        /// <summary>
        /// Guards _statusUpdates between ManageFeedback, which adds entries, and Run, which drains
        /// them.
        /// </summary>
        Mutex _lock;
        /// <summary>
        /// Maps a camera node's FullPath to an error flag; true turns that node red.
        /// </summary>
        Dictionary<string, bool> _statusUpdates;
        /// <summary>
        /// Counts timer ticks; its parity picks the keep-alive image.
        /// </summary>
        int _keepAlive;
        CommunicationThread _communicationThread;

        internal class IVACameraTreeNode : TreeNode
        {
            /// <summary />
            internal IVACameraTreeNode(string cameraName)
            {
                CameraName = cameraName;
                // CameraName is set first because ToString, which builds Text, reads it.
                this.Text = this.ToString();
            }

            /// <summary />
            internal string CameraName { get; private set; }

            /// <summary />
            internal long EventCount { get; private set; }

            /// <summary />
            public override string ToString()
            {
                // Pads the count to six characters, so 42 with camera "Cam1" reads as "    42:Cam1".
                return string.Format("{0,6}:{1}", EventCount, CameraName);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceMain"/> class.
        /// </summary>
        public ServiceMain()
        {
            // Must come first: the code below reads _pictureBoxKeepAlive.Size and sets
            // treeViewSelected.ImageList, and both controls are created here.
            InitializeComponent();
            _imageListTree = new ImageList();
            _imageListTree.ImageSize = new Size(16, 16);
            
            _imageListTree.Images.Add(Properties.Resources.icon_video_IVA_LowRes_11838_red16);
            _imageListTree.Images.Add(Properties.Resources.icon_video_IVA_LowRes_11838_green16);
            _imageListKeepAlive = new ImageList();
            // The keep-alive images are scaled to the picture box, which is 55 by 55 pixels.
            _imageListKeepAlive.ImageSize = _pictureBoxKeepAlive.Size;

            _imageListKeepAlive.Images.Add(Properties.Resources.icon_video_IVA_LowRes_11838);
            _imageListKeepAlive.Images.Add(Properties.Resources.icon_video_IVA_LowRes_11838_dark);


            _stop = false;
            _thread = new Thread(Run);
            _thread.Name = "IVA_MAD_Plugin Background Service";

            treeViewSelected.ImageList = _imageListTree;

            _workerThreads = new Dictionary<string, IVA_workerThreadMilestone>();
            _statusUpdates = new Dictionary<string, bool>();
            _lock = new Mutex();

            // Started before any worker exists, so the first timer tick already has a receiver for
            // its bundle.
            _communicationThread = new CommunicationThread();
            _communicationThread.Start();

            var configurations = VideoOS.Platform.Configuration.Instance.GetItemConfigurations(IVA_MAD_PluginDefinition.IVA_MAD_PluginPluginId,
                null, IVA_MAD_PluginDefinition.IVA_MAD_PluginKind);

            foreach (VideoOS.Platform.Item ivaMadConfig in configurations)
            {
                // The node text is the item name, and _updateTimer_Tick rebuilds each worker key
                // from it.
                TreeNode configNode = new TreeNode(ivaMadConfig.Name);
                configNode.Tag = ivaMadConfig;
                treeViewSelected.Nodes.Add(configNode);
                EnvironmentManager.Instance.Log(false,
                    _thread.Name,
                    "Config Items found with name: " + ivaMadConfig.Name);
                // An item without SelectedDevices still gets a tree node, but no cameras and no
                // workers.
                if (ivaMadConfig.Properties.ContainsKey("SelectedDevices"))
                {
                    Boolean doCounters = false;
                    bool doTasks = false;
                    bool doTaskTypes = false;
                    bool collectData = false;
                    string objectToCollect = "";
                    // These values survive only if a lookup below throws before they are
                    // overwritten. If the first property lookup throws, a camera starts with
                    // counterSampleSeconds 0 and collectionSkip 10000.
                    uint collectionSkip = 10000;
                    uint counterSampleSeconds = 0;

                    // Test if we should collect instances, task types.. and collectdata
                    bool collect;
                    // Stays null unless the Tasks property parses as true.
                    string collectInfoTasks = null;
                    try
                    {
                        // TryParse sets collect to false on unparsable text, so anything but
                        // "true" or "false" in any casing leaves the flag off.
                        bool.TryParse(ivaMadConfig.Properties[IVA_MAD_PluginDefinition.PropertyCounters],
                            out collect);
                        if (collect)
                        {
                            doCounters = true;
                        }

                        bool.TryParse(ivaMadConfig.Properties[IVA_MAD_PluginDefinition.PropertyTasks],
                            out collect);
                        if (collect)
                        {
                            doTasks = true;
                        }

                        if (doTasks)
                            collectInfoTasks = ivaMadConfig.Properties[IVA_MAD_PluginDefinition.PropertyMessage];

                        bool.TryParse(ivaMadConfig.Properties[IVA_MAD_PluginDefinition.PropertyTaskTypes],
                            out collect);
                        if (collect)
                        {
                            doTaskTypes = true;
                        }


                        // Any unparsable text, including an empty string, gives 3600 seconds.
                        if (
                            !UInt32.TryParse(ivaMadConfig.Properties[IVA_MAD_PluginDefinition.PropertyCounterSampleSeconds],
                            out counterSampleSeconds))
                        {
                            counterSampleSeconds = 3600; // every hour, if we cannot get it from config
                        }

                        bool.TryParse(ivaMadConfig.Properties[IVA_MAD_PluginDefinition.PropertyCollectData],
                            out collect);
                        if (collect)
                        {
                            collectData = true;
                        }
                        objectToCollect = ivaMadConfig.Properties[IVA_MAD_PluginDefinition.PropertyObjectProperties];
                        // A failed parse gives 0, so the default of 10000 no longer applies once
                        // this line runs.
                        if (!UInt32.TryParse(ivaMadConfig.Properties[IVA_MAD_PluginDefinition.PropertyCollectionSkip],
                            out collectionSkip))
                        {
                            collectionSkip = 0;
                        }

                    }
                    catch (System.Exception ex)
                    {
                        EnvironmentManager.Instance.Log(true,
                            _thread.Name,
                            ex.Message);
                    }

                    string selectedDevices = ivaMadConfig.Properties["SelectedDevices"];

                    var doc = new System.Xml.XmlDocument();
                    // The XML needs a SelectedDevices root with Item children, each holding an
                    // FQID element; a SelectedDevices value that isn't XML makes this assignment
                    // throw.
                    doc.InnerXml = selectedDevices;
                    var devices = doc.SelectSingleNode("SelectedDevices");

                    foreach (System.Xml.XmlNode device in devices.SelectNodes("Item"))
                    {
                        FQID itemFQID = new VideoOS.Platform.FQID(device.SelectSingleNode("FQID"));
                        EnvironmentManager.Instance.Log(false,
                            _thread.Name,
                            "found item: " + itemFQID.ToString());
                        // A device that no longer resolves is left out of the tree and gets no
                        // worker; only the "found item" line is logged.
                        Item item = Configuration.Instance.GetItem(itemFQID);
                        if (item != null)
                        {
                            TreeNode node = new TreeNode(item.Name);
                            node.Tag = item;
                            configNode.Nodes.Add(node);
                            // Dictionary.Add throws on a duplicate key, so a camera listed twice
                            // in one configuration throws out of the constructor.
                            _workerThreads.Add(ivaMadConfig.Name + itemFQID.ToString(), new IVA_workerThreadMilestone());
                            // node.FullPath is read after node is added under a config node
                            // already in the tree. It reads as config name, backslash, camera
                            // name, the same path Run and ManageFeedback match on.
                            if (_workerThreads[ivaMadConfig.Name + itemFQID.ToString()].init(item,
                                    doCounters, counterSampleSeconds,
                                    doTaskTypes,collectInfoTasks,
                                    collectData,objectToCollect,collectionSkip,
                                    
                                    IVA_MAD_PluginDefinition.EventMessageHeartbeatAlarm,node.FullPath))
                            {
                                // A worker whose init returns true shows green (1); otherwise it
                                // shows red (0).
                                node.ImageIndex = node.SelectedImageIndex = 1;
                            }
                            else
                            {
                                node.ImageIndex = node.SelectedImageIndex = 0;
                            }
                            EnvironmentManager.Instance.Log(false,
                                _thread.Name,
                                "added worker thread for: " + item.Name);
                        }
                    }
                }
            }
            Thread.Sleep(500);
            // Timer.Interval is in milliseconds and sets how often _updateTimer_Tick polls the
            // workers.
            _updateTimer.Interval = CommonStrings.UpdateTimerStatus;
            _updateTimer.Start();
        }

        private void _buttonInjectEvent_Click(object sender, EventArgs e)
        {
            // createAnalyticsEvent returns null after showing its own message box, so nothing is
            // sent in that case.
            AnalyticsEvent analyticsEvent = createAnalyticsEvent();
            if (analyticsEvent != null)
            {
                EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message("Server.NewEventCommand") { Data = analyticsEvent });
            }
        }
        private void Run()
        {
            int count = 0;

            EnvironmentManager.Instance.Log(false,
                _thread.Name,
                "Now starting...");

            while (!_stop)
            {
                count++;
                _pictureBoxKeepAlive.Image = _imageListKeepAlive.Images[count % 2];
                // Count is checked without the lock so an empty pass skips locking. An entry added
                // just after the check waits for the next pass, one second later.
                if (_statusUpdates.Count > 0)
                {
                    _lock.WaitOne();
                    foreach (string key in _statusUpdates.Keys)
                    {
                        foreach (TreeNode configNode in treeViewSelected.Nodes)
                        {
                            foreach (TreeNode camNode in configNode.Nodes)
                            {
                                if (camNode.FullPath == key)
                                {
                                    // Note the inversion against _updateTimer_Tick: here a true
                                    // flag means error, so it picks red (0) and false picks green
                                    // (1).
                                    camNode.SelectedImageIndex = camNode.ImageIndex = _statusUpdates[key] ? 0 : 1;
                                }
                            }
                        }
                    }
                    // The dictionary is cleared while the lock is still held, so no report can
                    // arrive between applying the entries and clearing them.
                    _statusUpdates.Clear();
                    _lock.ReleaseMutex();
                }
                Thread.Sleep(1000);
            }

            EnvironmentManager.Instance.Log(false,
                _thread.Name,
                "Now stopping...");

            _thread = null;
        }

        private void ServiceMain_FormClosed(object sender, FormClosedEventArgs e)
        {
            this.Cleanup();
        }

        public void Cleanup()
        {
            // The communication thread stops first, then each worker is closed. After the clear,
            // any later tick finds no worker, logs the lookup error and shows every camera red.
            _communicationThread.Stop();
            foreach (string key in _workerThreads.Keys)
            {
                _workerThreads[key].close();
            }
            _workerThreads.Clear();
            _stop = true;
        }

        /// <summary>
        /// DB-Error-Callback
        /// </summary>
        /// <param name="error">if true: error, else all ok</param>
        /// <param name="treePath">treee path: Plugin_[pluginname]/CamerRef_x)/Name</param>
        /// <returns>0 on success</returns>
        private int ManageFeedback(bool error, string treePath)
        {
            // error true queues a red icon for treePath. The method always returns 0.
            if (_statusUpdates != null)
            {
                _lock.WaitOne();
                _statusUpdates.Add(treePath, error);
                _lock.ReleaseMutex();
            }
            return 0;
        }

        /// <summary>
        /// Builds one bundle from all workers each tick and sets each camera icon from isAlive. The
        /// config icon is green unless one of its cameras is not alive.
        /// </summary>
        private void _updateTimer_Tick(object sender, EventArgs e)
        {
            _keepAlive++;
            _pictureBoxKeepAlive.Image = _imageListKeepAlive.Images[_keepAlive % 2];
            // Each camera adds a tab, its name, "<>", whatever getEvents returns, "<>" and the
            // alive flag. An alive "Cam1" with 5 events gives "\tCam1<>5<>True".
            string bundle = "";
            foreach (TreeNode configNode in treeViewSelected.Nodes)
            {
                // A config node starts green each tick, and any camera that isn't alive turns it
                // red.
                configNode.SelectedImageIndex = configNode.ImageIndex = 1;
                foreach (TreeNode camNode in configNode.Nodes)
                {
                    // Config node children are plain TreeNodes tagged with an Item, so the as-cast
                    // gives the camera item.
                    Item camera = camNode.Tag as Item;
                    // Reset per camera, so a camera whose lookup throws is shown as not alive.
                    bool isAlive = false;
                    try
                    {
                        // A missing key or a null Tag throws. The catch logs it, and that
                        // camera is left out of the bundle.
                        isAlive = _workerThreads[configNode.Text + camera.FQID.ToString()]
                        .isAlive();
                        bundle += "\t";
                        // Rewrites "<>" in a camera name to "<.>", so the name can't be mistaken
                        // for a field separator.
                        string cameraName = camera.Name.Replace("<>", "<.>");
                        bundle += cameraName + "<>";
                        bundle += _workerThreads[configNode.Text + camera.FQID.ToString()].getEvents() + "<>";
                        // A bool appended to a string becomes "True" or "False".
                        bundle += isAlive;
                    }
                    catch (Exception ex)
                    {
                        EnvironmentManager.Instance.Log(true, _thread.Name, ex.Message);
                    }
                    if (isAlive)
                    {
                        camNode.SelectedImageIndex = camNode.ImageIndex = 1;
                    }
                    else
                    {
                        camNode.SelectedImageIndex = camNode.ImageIndex = 0;
                        configNode.SelectedImageIndex = configNode.ImageIndex = 0;
                    }
                }
            }
            // Sent every tick, even when there are no cameras and the bundle is "".
            _communicationThread.setMessage(bundle);
        }

        private void _buttonOpenSourceLicenses_Click(object sender, EventArgs e)
        {
            // %ProgramW6432% expands to the 64-bit Program Files folder, whatever the bitness of
            // this process.
            string path = System.Environment.ExpandEnvironmentVariables("%ProgramW6432%");
            string debugPath = path + @"\Milestone\MIPSDK\Bin\3rd_party_software_terms_and_conditions.txt";
            string productionPath = path + @"\VideoOS\MIPPlugins\IxdalinAnalyticsService(x64)\3rd_party_software_terms_and_conditions.txt";
            // The SDK's copy is preferred over the installed plugin's copy, and Process.Start
            // opens the file with the app associated with .txt.
            if (System.IO.File.Exists(debugPath))
            {
                System.Diagnostics.Process.Start(debugPath);
            }
            else if (System.IO.File.Exists(productionPath))
            {
                System.Diagnostics.Process.Start(productionPath);
            }
            else
            {
                MessageBox.Show("Can't neither open source licenses file: " + debugPath + " nor: " + productionPath,"Error",MessageBoxButtons.OK,MessageBoxIcon.Warning);
            }
        }

        private void button2_Click(object sender, EventArgs e)
        {
            AnalyticsEvent analyticsEvent = createAnalyticsEvent();
            MessageBox.Show("RuleLogger not supported right now");
        }

        private AnalyticsEvent createAnalyticsEvent()
        {
            VideoOS.Platform.Item selectedItem;
            // Nothing is built unless a node with a Tag is selected.
            if (treeViewSelected.SelectedNode == null || treeViewSelected.SelectedNode.Tag == null)
            {
                System.Windows.Forms.MessageBox.Show("Please select an event source first...");
                return null;
            }
            else
            {
                selectedItem = (treeViewSelected.SelectedNode.Tag as VideoOS.Platform.Item);
            }
            // Only an item whose FQID FolderType is No passes; any other folder type is refused
            // with a message.
            if (selectedItem.FQID.FolderType != VideoOS.Platform.FolderType.No)
            {
                System.Windows.Forms.MessageBox.Show("Please select an valid event source first...");
                return null;
            }
            VideoOS.Platform.Data.EventSource eventSource = new VideoOS.Platform.Data.EventSource();
            eventSource.FQID = selectedItem.FQID;
            eventSource.Name = selectedItem.Name;

            VideoOS.Platform.Data.EventHeader eventHeader = new VideoOS.Platform.Data.EventHeader();
            // Each event gets a new Guid and a local-time timestamp, so repeated injections count
            // as separate events.
            eventHeader.ID = Guid.NewGuid();
            eventHeader.Timestamp = DateTime.Now;
            eventHeader.Message = IVA_MAD_PluginDefinition.EventMessageAnalyticsAlarm;
            eventHeader.Source = eventSource;
            eventHeader.CustomTag = "IxdalinAnalyticsService";
            eventHeader.Class = "Analytics";

            VideoOS.Platform.Data.AnalyticsEvent analyticsEvent = new AnalyticsEvent();
            analyticsEvent.EventHeader = eventHeader;
            analyticsEvent.Description = "Analytics Test Event";
            analyticsEvent.Vendor = new Vendor();
            analyticsEvent.Vendor.Name = "Ixdalin Security Systems B.V.";
            return analyticsEvent;
        }
    }
}
