using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using IVA_MAD_Plugin.Admin;
using IVA_MAD_Plugin.Background;
using VideoOS.Platform;
using VideoOS.Platform.Admin;
using VideoOS.Platform.Background;
using VideoOS.Platform.Client;

namespace IVA_MAD_Plugin
{
    /// <summary>
    /// This class is the definition of the IVA Trigger Recording plugin.
    /// </summary>
    public class IVA_MAD_PluginDefinition : PluginDefinition
    {
        /// <summary>
        /// Empty, and not referenced by VersionString, which returns VersionInfo.VersionInfoString
        /// unchanged.
        /// </summary>
        private const string VersionAddendum = "";

        /// <summary>
        /// Filled once in Init and emptied in Close; the host reads it through BackgroundPlugins.
        /// </summary>
        private List<BackgroundPlugin> _backgroundPlugins = new List<BackgroundPlugin>();

        // Note: _itemNodes, _messageIdStrings, _securityActions and _treeNodeInfoUserControl
        // could have been declared static since they do not depend on the plug-in instance.
        // If you have several kinds of plug-ins in the same assembly, you must move them to the
        // kind specific class in order to not share them - since this class will only be instanced
        // once regardless of the number of kinds of plug-ins.

        private List<ItemNode> _itemNodes = new List<ItemNode>();
        /// <summary>
        /// Both lists stay empty, so the plugin registers no message ids and no security actions.
        /// </summary>
        private List<string> _messageIdStrings = new List<string>();
        private List<SecurityAction> _securityActions = new List<SecurityAction>();
        private UserControl _treeNodeInfoUserControl;
        private static Image _treeNodeImage;
        private static Image _topTreeNodeImage;

        /// <summary>
        /// PluginId for the IVA Trigger Recording plugin.
        /// </summary>
        public static Guid IVA_MAD_PluginPluginId = new Guid("866f043b-ef17-4279-97ec-dc44a0ae57d9");

        /// <summary>
        /// PluginId for the Kind object.
        /// </summary>
        public static Guid IVA_MAD_PluginKind = new Guid("959e2746-03ca-4353-b92d-bfcaf82c64b3");

        /// <summary>
        /// PluginId for the background plug-ins.
        /// </summary>
        internal static Guid IVA_MAD_PluginBackgroundPlugin = new Guid("82d2f3e2-4063-4ec9-8383-867adc6c6a30");        

        /// <summary>
        /// Message ids used for the plugin events.
        /// </summary>
        public static string EventMessageCounter = "Ixdalin Analytics Counter";
        /// <summary>
        /// These strings are the message ids for the events the plugin raises; changing one changes
        /// the id and no longer matches anything already configured against it.
        /// </summary>
        public static string EventMessageAnalyticsAlarm = "Ixdalin Analytics Alarm";
        public static string EventMessageHeartbeatAlarm = "No metadata available";
        public static string EventMessageMalfunction = "Camera malfunction";
        public static string EventMessageGeneralMetadata = "Metadata reception";
        /// <summary>
        /// Message id used to identify a string property message.
        /// </summary>
        public static string PropertyMessage = "Message";
        /// <summary>
        /// Property keys under which item settings are stored; renaming a key stops existing
        /// configuration from being read back under the new name.
        /// </summary>
        public static string PropertyCounters = "Counters";
        public static string PropertyTasks = "Tasks";
        public static string PropertyTaskTypes = "TaskTypes";

        /// <summary>
        /// Key for the counter sampling interval, which reaches the worker as counterSampleSeconds.
        /// </summary>
        public static string PropertyCounterSampleSeconds = "CounterSampleSeconds";
        public static string PropertyObjectProperties = "ObjectProperties";
        public static string PropertyCollectData = "CollectData";
          /// <summary>
          /// Key for how many samples collection skips, passed to the worker as
          /// collectionSampleSkip.
          /// </summary>
          public static string PropertyCollectionSkip = "CollectionSkip";

          /// <summary>
          /// The ActionItemId for the plugin executed id.
          /// </summary>
          public static Guid ExecuteActionItemId = new Guid("A9D6693A-A647-4EDD-B77F-2C9336D356B5");

          /// <summary>
          /// Constructor for the plugin definition.  Here the TreeNodeImage for the top node (Kind node) and
          /// child node is initialized.
          /// </summary>
          static IVA_MAD_PluginDefinition()
          {      
              Assembly myAssembly = Assembly.GetExecutingAssembly();
              string name = myAssembly.GetName().Name;
              // The manifest resource name is built from the assembly name, so renaming the
              // assembly changes the lookup key; a missing resource only leaves the field unset.
              Stream stream = myAssembly.GetManifestResourceStream(name + ".Resources.ixdalinAnalytics_32.png");
              if (stream != null)
              {
                  _treeNodeImage = Image.FromStream(stream);
              }
              Stream streamTop = myAssembly.GetManifestResourceStream(name + ".Resources.Server.png");
              if (streamTop != null)
              {
                  _topTreeNodeImage = Image.FromStream(streamTop);
              }
              // These assignments always run and replace any image loaded from the manifest
              // streams above, so the tree icons come from the strongly-typed resources.
              _treeNodeImage = new Bitmap(Properties.Resources.icon_video_IVA_LowRes_11838);
              _topTreeNodeImage = new Bitmap(Ixdalin_CommonPluginFiles.Properties.Resources.Ixdalin_TopNode_Single_Small);
          }

          /// <summary>
          /// Exposes the static child-node image so other classes reuse one instance instead of
          /// creating a new Image.
          /// </summary>
          internal static Image TreeNodeImage
          {
              get { return _treeNodeImage; }
          }

          /// <summary>
        /// Init is called once when the plugin is loaded.  Place one time initialization in here.
        /// </summary>
        public override void Init()
        {
            // A single Kind node with Guid.Empty as parent, many items allowed, managed by
            // IVA_MAD_PluginItemManager; it uses the images set in the static constructor.
            _itemNodes.Add(new ItemNode(IVA_MAD_PluginKind,
                Guid.Empty, "Analytics Service Plugin", _treeNodeImage, "Analytics Service Plugins",
                _topTreeNodeImage,
                Category.Server,
                true,
                ItemsAllowed.Many,
                new IVA_MAD_PluginItemManager(IVA_MAD_PluginKind) ,null)
                {MapIcon = IVA_MAD_Plugin.Properties.Resources.MapIcon}
            );
          
            // One background plugin instance per loaded plugin; Close clears it again.
            _backgroundPlugins.Add(new IVA_MAD_PluginBackgroundPlugin());
        }

        /// <summary>
        /// Close is called once when the plugin is unloaded.  If you have any one time plugin cleanup
        /// place it here.
        /// </summary>
        public override void Close()
        {
            // Clearing both lists lets a later Init start from empty instead of adding duplicate
            // nodes and background plugins.
            _itemNodes.Clear();
            _backgroundPlugins.Clear();
        }

        /// <summary>
        /// This method provides a list of messageId (strings) that the plugin will use for message communication.
        /// Examples include sending plugin generated messages (you need to supply the messageId strings that
        /// are attached to the outgoing messageId property.
        /// Also include messageId for incoming messages the plugin should receive
        /// </summary>
        public override List<string> PluginDefinedMessageIds
        {
            get { return _messageIdStrings; }
        }

        /// <summary>
        /// This method provides a list of SecurityActions that are used to represent views plugin
        /// specific capabilities in the Smart Client and Administrator management application (Security).
        /// </summary>
        public override List<SecurityAction> SecurityActions
        {
            get { return _securityActions; }
            // The setter discards the assigned value, so the list always stays the one held here.
            set { }
        }

        /// <summary>
        /// This Guid uniquely identifies this plugin.  PluginId can be any valid Guid - it just has to be unique across all plugins.
        /// </summary>
        public override Guid Id
        {
            get { return IVA_MAD_PluginPluginId; }
        }

        /// <summary>
        /// Access to a node that can be shared across plug-ins provided by the same manufacturer.
        /// </summary>
        public override Guid SharedNodeId
        {
            // Shared with the other plugins of this manufacturer, so they appear under one common
            // top node.
            get { return SolreNia.IxdalinCommons.IxdalinTopNode; }
        }

        /// <summary>
        /// The Plugin Name. 
        /// </summary>
        public override string Name
        {
            get { return @"Ixdalin MIP Plugins"; }
        }

        /// <summary>
        /// The Manufacturer name for this plugin
        /// </summary>
        public override string Manufacturer
        {
            get { return @"Ixdalin Security Systems B.V."; }
        }

        /// <summary>
        /// The version string for this plugin
        /// </summary>
        public override string VersionString
        {
            get { return VersionInfo.VersionInfoString; }
        }

        /// <summary>
        /// On Top Node = TRUE the node will be placed at top level directly under servers (leave Icon
        /// as null to get the default Kind Icon at this position).  
        /// On Top Node = FALSE the node will be placed under their parent node.
        /// 
        /// NOTE:  this is a static Image that is created once in the static constructor.  Never
        /// create a new Image() object in this method because it will be called frequently.
        /// For example:  Icon = _topTreeNodeImage; 
        /// Icon = new Image(name); // This is incorrect because it will create a new
        /// Image() object every time the Icon property is called.
        /// </summary>
        public override Image Icon
        {
            // Returns the static image from the static constructor; no new Image is made on each
            // call.
            get { return _topTreeNodeImage; }
        }

        /// <summary>
        /// List defining plugin kind nodes to be created in the management application tree.
        /// </summary>
        public override List<ItemNode> ItemNodes
        {
            get { return _itemNodes; }
        }

        /// <summary>
        /// Method called by the Management Application to get the plugin user control to show when
        /// the TreeNode for the plugin is clicked.
        /// </summary>
        /// <returns>A UserControl to show in the Management Application when the TreeNode is clicked</returns>
        public override UserControl GenerateUserControl()
        {
            // A new overview panel is created on every call; the field keeps only the latest one.
            _treeNodeInfoUserControl = new IVA_MAD__PluginOverviewHelp();
            return _treeNodeInfoUserControl;
        }

        /// <summary>
        /// Indicates if the plugin's user (GenerateUserControl) control would like to fill the entire 
        /// property/information area of the Management Application.  If this value is true, the Management
        /// Application will not provide space to display the Information, Help and Setup Instructions tabs.
        /// 
        /// NOTE: most plugins should return false.
        /// </summary>
        public override bool UserControlFillEntirePanel
        {
            // False keeps the Information, Help and Setup Instructions tabs visible beside the
            // help page.
            get { return false; }
        }

        /// <summary>
        /// List defining ViewItemPlugins to be used in Milestone's Smart Client.
        /// </summary>
        public override List<ViewItemPlugin> ViewItemPlugins
        {
            get
            {
                // Null means no Smart Client view items are provided; the following null getters
                // mean the same for their plugin types.
                return null;
            }
        }

        /// <summary>
        /// List defining OptionDialogPlugins to be used in Milestone's Smart Client.
        /// </summary>
        public override List<OptionsDialogPlugin> OptionsDialogPlugins
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// List defining SidePanelPlugins to be used in Milestone's Smart Client.
        /// </summary>
        public override List<SidePanelPlugin> SidePanelPlugins
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// List defining WorkSpacePlugins to be used in Milestone's Smart Client.
        /// </summary>
        public override List<WorkSpacePlugin> WorkSpacePlugins
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// List defining background plugins which run on the server machine.
        /// </summary>
        public override List<BackgroundPlugin> BackgroundPlugins
        {
            get
            {
                return _backgroundPlugins;
            }
        }
    }
}
