/*
 * A WinForms admin panel for one group item: it picks cameras into a selected list and sets
 * message-generation options. FillContent loads the item's name, builds a lazily expanded tree of
 * available cameras, restores the saved device selection from XML, and applies the stored flags
 * through the string properties. The selected list lives in two places at once: the
 * treeViewSelected nodes and the _selectedItems map keyed by FQID. Add and remove handlers update
 * both. Most edits go through OnUserChangeInternal, which shows a restart notice and raises
 * ConfigurationChangedByUser. Edits to the name text box only raise the event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using VideoOS.Platform;
using VideoOS.Platform.UI;
using IVA_MAD_Plugin.Properties;

namespace IVA_MAD_Plugin.Admin
{
    public class IVA_MAD_PluginUserControl : UserControl
    {
        private ImageList _imageList;
        /// <summary>
        /// These indexes must match the order in which the constructor adds images to _imageList.
        /// Reordering either side shows the wrong icon for each Kind.
        /// </summary>
        private int ServerIconIx = 0;
        private int FolderIconIx = 1;
        private int PresetIconIx = 2;
        private int CameraIconIx = 3;
        private int MetadataIconIx = 4;
        /// <summary>
        /// Backing values for the string properties below. The checkbox, radio and numeric handlers
        /// also write them, so they follow the controls after user edits.
        /// </summary>
        private bool _taskEvents;
        private bool _taskEventTypes;
        private bool _counterEvents;
        private string _sendMessage;
        /// <summary>
        /// Counter sample interval in seconds. The numeric control limits user input to 5 to 3600
        /// in steps of 5.
        /// </summary>
        private uint _counterSampleValue;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Maps a Kind value to its icon index. A lookup for an unmapped kind returns null, which
        /// is why most callers test before casting to int.
        /// </summary>
        private Hashtable _itemTypeToIx = new Hashtable();
        private Label label1;
        private TextBox textBoxName;
        private TreeView treeViewAvailable;
        private Button buttonAdd;
        private Button buttonRemove;
        private TreeView treeViewSelected;
        private Label label2;
        private Label label3;
        private GroupBox groupBox1;
        /// <summary>
        /// FQID to selected node. ItemsSelected is built from this map, not from the tree, so every
        /// change to treeViewSelected must be mirrored here.
        /// </summary>
        private Hashtable _selectedItems = new Hashtable();

        private CheckBox _checkBoxRuleEvents;
        private CheckBox _checkBoxCounter;
        private GroupBox _messageGroupBox;
        private Button _buttonCloseMessage;
        private Label label4;
        private Button _addAll;
        private Button _removeAll;
        private RadioButton _radioButtonGeneralEvents;
        private RadioButton _radioButtonSpecificEvents;
        private Label label6;
        private Label label5;
        private NumericUpDown _numericUpDownCounterSampleValue;

        //the below event indicates that the content of the panel has changed - usefull to enable "apply" button on client configuration plugins
        internal event EventHandler ConfigurationChangedByUser;

        public IVA_MAD_PluginUserControl()
        {
            InitializeComponent();

            // Both trees share one image list so that an ImageIndex copied from an available node
            // is also valid in the selected tree.
            _imageList = new ImageList();
            treeViewAvailable.ImageList = _imageList;
            treeViewSelected.ImageList = _imageList;

            _imageList.ImageSize = new Size(16, 16);

            _imageList.Images.Add(Util.ImageList.Images[Util.ServerIconIx]);
            _imageList.Images.Add(Util.ImageList.Images[Util.FolderIconIx]);
            _imageList.Images.Add(Util.ImageList.Images[Util.PresetIconIx]);
            _imageList.Images.Add(Util.ImageList.Images[Util.CameraIconIx]);
            _imageList.Images.Add(Util.ImageList.Images[Util.MetadataIx]);

            _itemTypeToIx[Kind.Server] = ServerIconIx;
            _itemTypeToIx[Kind.Folder] = FolderIconIx;
            _itemTypeToIx[Kind.Preset] = PresetIconIx;
            _itemTypeToIx[Kind.Camera] = CameraIconIx;
            _itemTypeToIx[Kind.Metadata] = MetadataIconIx;

            var tt = new ToolTip();
            tt.SetToolTip(_addAll, "Add all visible camera items.");
            tt.SetToolTip(_removeAll, "Remove all items.");
            tt.SetToolTip(buttonAdd, "Add selected camera item or all the camera items for a node.");
            tt.SetToolTip(buttonRemove, "Remove selected camera item.");

            // The counter caption is built from the plugin's counter message name and replaces the
            // designer text.
            _checkBoxRuleEvents.Text = "on Rule events send";
            _checkBoxCounter.Text = "on Counter events send \"" + IVA_MAD_PluginDefinition.EventMessageCounter + "\" Message";
            _checkBoxCounter.Visible = true;
            // Defaults for an item with no stored settings: rule events on and a 5-second counter
            // sample. FillContent overwrites these when the item carries the matching properties.
            _checkBoxRuleEvents.Checked = true;
            _taskEvents = true;
            _taskEventTypes = true;
            _counterSampleValue = 5;
        }

        internal string DisplayName
        {
            get { return textBoxName.Text; }
            set { textBoxName.Text = value; }
        }

        /// <summary>
        /// Used by the option and list handlers. It reveals the "restart the Event Server" notice
        /// before telling the host that the configuration changed.
        /// </summary>
        internal void OnUserChangeInternal(object sender, EventArgs e)
        {
            _messageGroupBox.Visible = true;
            OnUserChange(sender, e);
        }

        /// <summary>
        /// The sender passed in is ignored; the event is always raised with this control as sender.
        /// The null check skips raising when nobody has subscribed.
        /// </summary>
        internal void OnUserChange(object sender, EventArgs e)
        {
            if (ConfigurationChangedByUser != null)
            {
                ConfigurationChangedByUser(this, new EventArgs());
            }
        }

        /// <summary>
        /// Must be called before the panel is shown for an item. Later user actions rely on the
        /// trees and _selectedItems that it builds.
        /// </summary>
        internal void FillContent(Item inputItem)
        {
            textBoxName.Text = inputItem.Name;
            treeViewAvailable.Nodes.Clear();

            {
                // Each returned camera or server item becomes a root node. Its real children are
                // not fetched here.
                List<Item> configRoot = Configuration.Instance.GetItemsByKind(VideoOS.Platform.Kind.Camera);

                foreach (Item item in configRoot)
                {
                    if (item.FQID.Kind == Kind.Camera || item.FQID.Kind == VideoOS.Platform.Kind.Server)
                    {
                        TreeNode itemNode = new TreeNode(item.Name);
                        itemNode.Tag = item;

                        if (_itemTypeToIx[item.FQID.Kind] != null)
                        {
                            itemNode.ImageIndex = itemNode.SelectedImageIndex = (int)_itemTypeToIx[item.FQID.Kind];
                        }

                        // The placeholder child gives the node an expand glyph. OnBeforeExpand
                        // sees this text and replaces it with the real children.
                        itemNode.Nodes.Add("...building");
                        treeViewAvailable.Nodes.Add(itemNode);
                        treeViewAvailable.Sort();
                    }
                }
            }

            {
                // The stored selection is expected as a SelectedDevices root holding Item
                // elements, each with an FQID child.
                treeViewSelected.Nodes.Clear();
                //add selected camera
                if (inputItem.Properties.ContainsKey("SelectedDevices"))
                {
                    string selectedDevicesString = inputItem.Properties["SelectedDevices"];
                    XmlDocument doc = new XmlDocument();
                    // With no resolver, the parser does not fetch external DTDs or entities
                    // referenced by the stored XML.
                    doc.XmlResolver = null;
                    doc.InnerXml = selectedDevicesString;
                    XmlNode devicesRootNode = doc.SelectSingleNode("SelectedDevices");

                    XmlNodeList itemsXmlList = devicesRootNode.SelectNodes("Item");
                    foreach (XmlNode itemNode in itemsXmlList)
                    {
                        FQID fqid = new FQID(itemNode.SelectSingleNode("FQID"));

                        // Devices that the configuration no longer knows (GetItem returns null)
                        // are dropped from the selected list without notice.
                        Item item = VideoOS.Platform.Configuration.Instance.GetItem(fqid);
                        if (item != null)
                        {
                            IVAServiceTreeNode selectedNode = new IVAServiceTreeNode(item);
                            _selectedItems[item.FQID] = selectedNode;

                            selectedNode.Tag = item;
                            selectedNode.ImageIndex = selectedNode.SelectedImageIndex = (int)_itemTypeToIx[item.FQID.Kind];
                            treeViewSelected.Nodes.Add(selectedNode);
                        }
                    }
                }
            }

            // The message is read only when the rule-events flag is present. Each setter below
            // also moves its control to the stored value.
            if (inputItem.Properties.ContainsKey(IVA_MAD_PluginDefinition.PropertyTasks))
            {
                SelectedMessage = inputItem.Properties[IVA_MAD_PluginDefinition.PropertyMessage];
                TaskEvents = inputItem.Properties[IVA_MAD_PluginDefinition.PropertyTasks];
            }
            if (inputItem.Properties.ContainsKey(IVA_MAD_PluginDefinition.PropertyTaskTypes))
            {
                TaskEventTypes = inputItem.Properties[IVA_MAD_PluginDefinition.PropertyTaskTypes];
            }

            if (inputItem.Properties.ContainsKey(IVA_MAD_PluginDefinition.PropertyCounters))
            {
                CounterEvents = inputItem.Properties[IVA_MAD_PluginDefinition.PropertyCounters];
            }
            if (inputItem.Properties.ContainsKey(IVA_MAD_PluginDefinition.PropertyCounterSampleSeconds))
            {
                CounterSampleValue = inputItem.Properties[IVA_MAD_PluginDefinition.PropertyCounterSampleSeconds];
            }

            // Applying the stored values above can fire the check-changed handlers, which show the
            // notice. Hiding it last means a freshly loaded item opens without it.
            _messageGroupBox.Visible = false;
        }

        /// <summary>
        /// Only the name is written back here. The selection and flags must be read by the caller
        /// through ItemsSelected and the string properties.
        /// </summary>
        internal void UpdateItem(Item item)
        {
            item.Name = DisplayName;
        }

        /// <summary>
        /// The flags are reset through their string setters so that the checkboxes and radio
        /// buttons follow.
        /// </summary>
        internal void ClearContent()
        {
            textBoxName.Text = "";
            CounterEvents = "False";
            TaskEvents = "False";
            TaskEventTypes = "False";
            _selectedItems.Clear();
            ClearUserControl();
        }

        internal void ClearUserControl()
        {
            treeViewAvailable.Nodes.Clear();
            treeViewSelected.Nodes.Clear();
            textBoxName.Text = "";
        }

        internal string IVAServiceName
        {
            get { return textBoxName.Text; }
            set { textBoxName.Text = value; }
        }

        /// <summary>
        /// Exposed as "True"/"False" text for storage in item properties. bool.TryParse is
        /// case-insensitive and yields false on anything else, e.g. "true" gives true and "yes" or
        /// null gives false.
        /// </summary>
        internal string TaskEvents
        {
            get { return _taskEvents.ToString(); }
            set
            {
                bool.TryParse(value, out _taskEvents);
                _checkBoxRuleEvents.Checked = _taskEvents;
            }
        }
        /// <summary>
        /// Specific and general are stored as one flag: true checks the type-specific radio, false
        /// checks the general one.
        /// </summary>
        internal string TaskEventTypes
        {
            get { return _taskEventTypes.ToString(); }
            set
            {
                bool.TryParse(value, out _taskEventTypes);
                _radioButtonSpecificEvents.Checked = _taskEventTypes;
                _radioButtonGeneralEvents.Checked = !_taskEventTypes;
            }
        }

        internal string CounterEvents
        {
            get { return _counterEvents.ToString(); }
            set
            {
                bool.TryParse(value, out _counterEvents);
                _checkBoxCounter.Checked = _counterEvents;
            }
        }

        /// <summary>
        /// The getter never returns null, so callers can store the value directly.
        /// </summary>
        internal string SelectedMessage {
            get { return _sendMessage ?? ""; }
            set { _sendMessage = value; }
        }

        /// <summary>
        /// "60" becomes 60 and moves the numeric control to 60. That fires its ValueChanged
        /// handler, which writes the same value back.
        /// </summary>
        internal string CounterSampleValue
        {
            get { return _counterSampleValue.ToString(); }
            set
            {
                uint.TryParse(value, out _counterSampleValue);
                _numericUpDownCounterSampleValue.Value = _counterSampleValue;
            }
        }

        /// <summary>
        /// Each get returns a new list in Hashtable order, which need not match the order shown in
        /// treeViewSelected.
        /// </summary>
        internal List<IVAServiceTreeNode> ItemsSelected
        {
            get
            {
                List<IVAServiceTreeNode> list = new List<IVAServiceTreeNode>();
                foreach (IVAServiceTreeNode item in _selectedItems.Values)
                {
                    list.Add(item);
                }
                return list;
            }
            // The given node instances themselves are placed in the tree. Two nodes with the same
            // FQID make Hashtable.Add throw ArgumentException.
            set
            {
                _selectedItems = new Hashtable();
                treeViewSelected.Nodes.Clear();
                if (value != null)
                {
                    foreach (IVAServiceTreeNode itemNode in value)
                    {
                        itemNode.Tag = itemNode.Item;
                        if (_itemTypeToIx[itemNode.Item.FQID.Kind] != null)
                        {
                            itemNode.ImageIndex = itemNode.SelectedImageIndex = (int)_itemTypeToIx[itemNode.Item.FQID.Kind];
                        }
                        treeViewSelected.Nodes.Add(itemNode);
                        _selectedItems.Add(itemNode.Item.FQID, itemNode);
                    }
                }
            }
        }

        /// <summary>
        /// All four list buttons are disabled while children load. Only a node that is empty or
        /// still holds the placeholder triggers a fetch, so a node expanded once is not fetched
        /// again.
        /// </summary>
        void OnBeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            if (e.Node.Tag != null && e.Node.Tag is Item)
            {
                Item item = e.Node.Tag as Item;
                _removeAll.Enabled = buttonRemove.Enabled = false;
                _addAll.Enabled = buttonAdd.Enabled = false;

                if (e.Node.Nodes.Count == 0 || e.Node.Nodes[0].Text == "...building")
                {
                    //async call so that the UI is not getting hung calling GetChildren()
                    item.GetChildrenAsync(OnBeforeExpandHandler, this, e.Node);
                }
            }
        }

        /// <summary>
        /// The callerReference is the TreeNode passed to GetChildrenAsync. Clearing it first
        /// removes the placeholder even when no children come back.
        /// </summary>
        void OnBeforeExpandHandler(List<Item> children, object callerReference)
        {
            TreeNode node = (TreeNode)callerReference;

            node.Nodes.Clear();
            if (children != null && children.Count > 0)
            {
                foreach (Item child in children)
                {
                    if ((child.FQID.Kind == VideoOS.Platform.Kind.Camera) || (child.FQID.Kind == VideoOS.Platform.Kind.Server))
                    {
                        // Server children pass the outer test but never set showItem, so they are
                        // not listed under an expanded node. Camera-kind folders are always
                        // listed.
                        var showItem = false;

                        if (child.FQID.Kind == VideoOS.Platform.Kind.Camera)
                        {
                            var isFolder = false;
                            if (child.FQID.FolderType != FolderType.No)
                            {
                                isFolder = true;
                                showItem = true;
                            }

                            if (!isFolder)
                            {
                                string productId;
                                // Only cameras whose ProductID starts with "Ixdalin" are listed.
                                // Cameras without a ProductID are hidden.
                                if (child.Properties.TryGetValue("ProductID", out productId) && productId.StartsWith("Ixdalin"))
                                    showItem = true;
                            }
                        }

                        if (showItem)
                        {
                            TreeNode childItemNode = new TreeNode(child.Name);
                            childItemNode.Tag = child;
                            if (_itemTypeToIx[child.FQID.Kind] != null)
                            {
                                childItemNode.ImageIndex = childItemNode.SelectedImageIndex = (int)_itemTypeToIx[child.FQID.Kind];
                            }
                            if (child.FQID.FolderType != FolderType.No)
                            {
                                // Folders get their own placeholder so that they also expand
                                // lazily through OnBeforeExpand.
                                childItemNode.Nodes.Add("...building");
                            }
                            else if (child.FQID.Kind == VideoOS.Platform.Kind.Camera)
                            {
                                // Leaf cameras load their children synchronously here and show
                                // them as fixed nodes with their own icons.
                                List<Item> metas = child.GetChildren();
                                if (metas != null)
                                {
                                    foreach (Item meta in metas)
                                    {
                                        TreeNode metaNode = new TreeNode(meta.Name);
                                        metaNode.Tag = meta;
                                        if (_itemTypeToIx[meta.FQID.Kind] != null)
                                        {
                                            metaNode.ImageIndex = metaNode.SelectedImageIndex = (int)_itemTypeToIx[meta.FQID.Kind];
                                        }
                                        childItemNode.Nodes.Add(metaNode);
                                    }
                                }
                            }
                            node.Nodes.Add(childItemNode);
                        }
                    }
                }
            }
        }

        private static void SearchForMetadata(string cameraIP, List<Item> itemsMeta)
        {
            foreach (Item meta in itemsMeta)
            {
                if (meta.FQID.Kind == VideoOS.Platform.Kind.Metadata && meta.FQID.FolderType == FolderType.No)
                {
                    var addressMeta = "";
                    meta.Properties.TryGetValue("Address", out addressMeta);
                }
            }
        }

        /// <summary>
        /// Add is enabled only for an item that is not yet selected, has an object id (Guid or
        /// string), and is of Camera or Preset kind. Remove is disabled because this click is in
        /// the available tree.
        /// </summary>
        void OnNodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Node.Tag != null && e.Node.Tag is Item)
            {
                Item item = e.Node.Tag as Item;
                _removeAll.Enabled = buttonRemove.Enabled = false;
                _addAll.Enabled = buttonAdd.Enabled = ((_selectedItems[item.FQID] == null) && ((item.FQID.ObjectId != Guid.Empty)
                                           || (item.FQID.ObjectIdString != null)) && ((item.FQID.Kind == VideoOS.Platform.Kind.Camera)
                                           || (item.FQID.Kind == VideoOS.Platform.Kind.Preset)));
            }
        }

        /// <summary>
        /// Any selection in the selected tree makes removal possible and turns adding off until a
        /// node in the available tree is clicked.
        /// </summary>
        void OnAfterSelect(object sender, TreeViewEventArgs e)
        {
            //Update buttons
            _addAll.Enabled = buttonAdd.Enabled = false;
            _removeAll.Enabled = buttonRemove.Enabled = true;
        }

        /// <summary>
        /// Walks only the nodes that already exist under inputNode. A folder that was never
        /// expanded holds just the untagged placeholder, so it adds nothing.
        /// </summary>
        private void addChildren(TreeNode inputNode)
        {
            foreach (TreeNode node in inputNode.Nodes)
            {
                Item item = (Item)node.Tag;
                if (node != null && item != null)
                {
                    // The new node is built before the folder test. For a folder it is discarded,
                    // and the recursion adds the folder's children instead.
                    TreeNode childItemNode = new IVAServiceTreeNode(item);
                    childItemNode.Tag = item;
                    childItemNode.ImageIndex = childItemNode.SelectedImageIndex = node.ImageIndex;

                    // Recursing on node, not inputNode, descends into the subfolder. Folders
                    // themselves never enter the selected list.
                    if (item.FQID.FolderType != FolderType.No)
                    {
                        addChildren(node);
                        continue;
                    }

                    bool alreadyAdded = false;
                    // The scan over the selected tree costs one pass per candidate, so adding n
                    // cameras to m selected items is about n·m comparisons.
                    foreach (TreeNode node1 in treeViewSelected.Nodes)
                    {
                        // Duplicates are found by FQID, so the same device from another Item
                        // instance is not added twice.
                        if (((Item)node1.Tag).FQID.Equals(item.FQID))
                        {
                            alreadyAdded = true;
                            break;
                        }
                    }
                    if (!alreadyAdded)
                    {
                        treeViewSelected.Nodes.Add(childItemNode);
                        _selectedItems[item.FQID] = childItemNode;
                    }
                }
            }
        }

        /// <summary>
        /// A folder adds its loaded descendants through addChildren. A single item is added
        /// directly without the duplicate scan, relying on OnNodeMouseClick having enabled Add only
        /// for unselected items.
        /// </summary>
        private void buttonAdd_Click(object sender, EventArgs e)
        {
            if (treeViewAvailable.SelectedNode != null && treeViewAvailable.SelectedNode.Tag is Item)
            {
                Item item = (Item)treeViewAvailable.SelectedNode.Tag;
                TreeNode itemNode = new IVAServiceTreeNode(item);
                itemNode.Tag = item;
                itemNode.ImageIndex = itemNode.SelectedImageIndex = treeViewAvailable.SelectedNode.ImageIndex;
                if (item.FQID.FolderType != FolderType.No)
                {
                    addChildren(treeViewAvailable.SelectedNode);
                }
                else
                {
                    treeViewSelected.Nodes.Add(itemNode);
                    _selectedItems[item.FQID] = itemNode;
                }
            }

            // Add stays off afterwards so the same node cannot be added twice with repeated
            // clicks.
            _addAll.Enabled = buttonAdd.Enabled = false;
            OnUserChangeInternal(null, null);
        }

        private void buttonRemove_Click(object sender, EventArgs e)
        {
            if (treeViewSelected.SelectedNode != null)
            {
                // Both the map entry and the tree node are removed, keeping ItemsSelected in step
                // with the tree.
                Item item = (Item)treeViewSelected.SelectedNode.Tag;
                if (item != null && _selectedItems[item.FQID] != null)
                {
                    _selectedItems.Remove(item.FQID);
                }
                treeViewSelected.Nodes.Remove(treeViewSelected.SelectedNode);
                _removeAll.Enabled = buttonRemove.Enabled = false;
                treeViewSelected.Sort();
            }
            OnUserChangeInternal(null, null);
        }

        /// <summary>
        /// The event-type radio buttons only make sense with rule events on, so they are enabled
        /// and disabled with this box.
        /// </summary>
        private void _checkBoxRuleEvents_CheckedChanged(object sender, EventArgs e)
        {
            _taskEvents = _checkBoxRuleEvents.Checked;
            _radioButtonGeneralEvents.Enabled = _checkBoxRuleEvents.Checked;
            _radioButtonSpecificEvents.Enabled = _checkBoxRuleEvents.Checked;
            OnUserChangeInternal(null, null);
        }

        private void _checkBoxCounter_CheckedChanged(object sender, EventArgs e)
        {
            _counterEvents = _checkBoxCounter.Checked;
            OnUserChangeInternal(null, null);
        }

        private void _comboBoxMessages_SelectedIndexChanged(object sender, EventArgs e)
        {
            OnUserChangeInternal(null, null);
        }

        private void _buttonCloseMessage_Click(object sender, EventArgs e)
        {
            _messageGroupBox.Visible = false;
        }

        private void _removeAll_Click(object sender, EventArgs e)
        {
            _selectedItems.Clear();
            treeViewSelected.Nodes.Clear();
            OnUserChangeInternal(null, null);
        }

        private void _addAll_Click(object sender, EventArgs e)
        {
            // Only root nodes and what has been expanded beneath them are walked, so "all visible"
            // means loaded nodes, not the whole configuration.
            foreach (TreeNode node in treeViewAvailable.Nodes)
            {
                addChildren(node);
            }
            OnUserChangeInternal(null, null);
        }

        /// <summary>
        /// Only the general radio has this handler. Checking either radio in the group changes the
        /// general radio's Checked state, so one handler covers both. The stored flag is read from
        /// the specific radio.
        /// </summary>
        private void _radioButtonGeneralEvents_CheckedChanged(object sender, EventArgs e)
        {
            _taskEventTypes = _radioButtonSpecificEvents.Checked;
            OnUserChangeInternal(null, null);
        }

        private void _numericUpDownCounterSampleValue_ValueChanged(object sender, EventArgs e)
        {
            // The control's 5 to 3600 range keeps the decimal-to-uint cast within range.
            _counterSampleValue = (uint)_numericUpDownCounterSampleValue.Value;
            OnUserChangeInternal(null, null);
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components holds designer-created components; the tree image list is not registered
            // there.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.treeViewAvailable = new System.Windows.Forms.TreeView();
            this.treeViewSelected = new System.Windows.Forms.TreeView();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this._numericUpDownCounterSampleValue = new System.Windows.Forms.NumericUpDown();
            this._radioButtonSpecificEvents = new System.Windows.Forms.RadioButton();
            this._radioButtonGeneralEvents = new System.Windows.Forms.RadioButton();
            this._checkBoxRuleEvents = new System.Windows.Forms.CheckBox();
            this._checkBoxCounter = new System.Windows.Forms.CheckBox();
            this._messageGroupBox = new System.Windows.Forms.GroupBox();
            this._buttonCloseMessage = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.buttonRemove = new System.Windows.Forms.Button();
            this.buttonAdd = new System.Windows.Forms.Button();
            this._addAll = new System.Windows.Forms.Button();
            this._removeAll = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._numericUpDownCounterSampleValue)).BeginInit();
            this._messageGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(10, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(39, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Group:";
            // 
            // textBoxName
            // 
            this.textBoxName.Location = new System.Drawing.Point(55, 17);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new System.Drawing.Size(305, 20);
            this.textBoxName.TabIndex = 1;
            this.textBoxName.TextChanged += new System.EventHandler(this.OnUserChange);
            // 
            // treeViewAvailable
            // 
            this.treeViewAvailable.HideSelection = false;
            this.treeViewAvailable.Location = new System.Drawing.Point(55, 98);
            this.treeViewAvailable.Name = "treeViewAvailable";
            this.treeViewAvailable.Size = new System.Drawing.Size(275, 383);
            this.treeViewAvailable.TabIndex = 2;
            this.treeViewAvailable.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.OnBeforeExpand);
            this.treeViewAvailable.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.OnNodeMouseClick);
            // 
            // treeViewSelected
            // 
            this.treeViewSelected.HideSelection = false;
            this.treeViewSelected.Location = new System.Drawing.Point(417, 98);
            this.treeViewSelected.Name = "treeViewSelected";
            this.treeViewSelected.Size = new System.Drawing.Size(275, 383);
            this.treeViewSelected.TabIndex = 5;
            this.treeViewSelected.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.OnAfterSelect);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(52, 82);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(150, 13);
            this.label2.TabIndex = 7;
            this.label2.Text = "Available Ixdalin Cameras";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(414, 82);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(109, 13);
            this.label3.TabIndex = 8;
            this.label3.Text = "Selected Cameras";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this._numericUpDownCounterSampleValue);
            this.groupBox1.Controls.Add(this._radioButtonSpecificEvents);
            this.groupBox1.Controls.Add(this._radioButtonGeneralEvents);
            this.groupBox1.Controls.Add(this._checkBoxRuleEvents);
            this.groupBox1.Controls.Add(this._checkBoxCounter);
            this.groupBox1.Location = new System.Drawing.Point(55, 514);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(637, 106);
            this.groupBox1.TabIndex = 9;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Message generation";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(400, 84);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(33, 13);
            this.label6.TabIndex = 7;
            this.label6.Text = "every";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(504, 84);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(47, 13);
            this.label5.TabIndex = 6;
            this.label5.Text = "seconds";
            // 
            // _numericUpDownCounterSampleValue
            // 
            this._numericUpDownCounterSampleValue.Increment = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this._numericUpDownCounterSampleValue.Location = new System.Drawing.Point(439, 82);
            this._numericUpDownCounterSampleValue.Maximum = new decimal(new int[] {
            3600,
            0,
            0,
            0});
            this._numericUpDownCounterSampleValue.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this._numericUpDownCounterSampleValue.Name = "_numericUpDownCounterSampleValue";
            this._numericUpDownCounterSampleValue.Size = new System.Drawing.Size(59, 20);
            this._numericUpDownCounterSampleValue.TabIndex = 5;
            this._numericUpDownCounterSampleValue.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this._numericUpDownCounterSampleValue.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this._numericUpDownCounterSampleValue.ValueChanged += new System.EventHandler(this._numericUpDownCounterSampleValue_ValueChanged);
            // 
            // _radioButtonSpecificEvents
            // 
            this._radioButtonSpecificEvents.AutoSize = true;
            this._radioButtonSpecificEvents.Location = new System.Drawing.Point(131, 49);
            this._radioButtonSpecificEvents.Name = "_radioButtonSpecificEvents";
            this._radioButtonSpecificEvents.Size = new System.Drawing.Size(273, 17);
            this._radioButtonSpecificEvents.TabIndex = 4;
            this._radioButtonSpecificEvents.Text = "type specific events (e,g, Line Crossing, Loitering, ...)";
            this._radioButtonSpecificEvents.UseVisualStyleBackColor = true;
            // 
            // _radioButtonGeneralEvents
            // 
            this._radioButtonGeneralEvents.AutoSize = true;
            this._radioButtonGeneralEvents.Checked = true;
            this._radioButtonGeneralEvents.Location = new System.Drawing.Point(131, 26);
            this._radioButtonGeneralEvents.Name = "_radioButtonGeneralEvents";
            this._radioButtonGeneralEvents.Size = new System.Drawing.Size(203, 17);
            this._radioButtonGeneralEvents.TabIndex = 3;
            this._radioButtonGeneralEvents.TabStop = true;
            this._radioButtonGeneralEvents.Text = "general event (Ixdalin Analytics Alarm)";
            this._radioButtonGeneralEvents.UseVisualStyleBackColor = true;
            this._radioButtonGeneralEvents.CheckedChanged += new System.EventHandler(this._radioButtonGeneralEvents_CheckedChanged);
            // 
            // _checkBoxRuleEvents
            // 
            this._checkBoxRuleEvents.AutoSize = true;
            this._checkBoxRuleEvents.Checked = true;
            this._checkBoxRuleEvents.CheckState = System.Windows.Forms.CheckState.Checked;
            this._checkBoxRuleEvents.Location = new System.Drawing.Point(6, 26);
            this._checkBoxRuleEvents.Name = "_checkBoxRuleEvents";
            this._checkBoxRuleEvents.Size = new System.Drawing.Size(124, 17);
            this._checkBoxRuleEvents.TabIndex = 1;
            this._checkBoxRuleEvents.Text = "on Rule events send";
            this._checkBoxRuleEvents.UseVisualStyleBackColor = true;
            this._checkBoxRuleEvents.CheckedChanged += new System.EventHandler(this._checkBoxRuleEvents_CheckedChanged);
            // 
            // _checkBoxCounter
            // 
            this._checkBoxCounter.AutoSize = true;
            this._checkBoxCounter.Location = new System.Drawing.Point(6, 83);
            this._checkBoxCounter.Name = "_checkBoxCounter";
            this._checkBoxCounter.Size = new System.Drawing.Size(113, 17);
            this._checkBoxCounter.TabIndex = 0;
            this._checkBoxCounter.Text = "on Counter events";
            this._checkBoxCounter.UseVisualStyleBackColor = true;
            this._checkBoxCounter.CheckedChanged += new System.EventHandler(this._checkBoxCounter_CheckedChanged);
            // 
            // _messageGroupBox
            // 
            this._messageGroupBox.Controls.Add(this._buttonCloseMessage);
            this._messageGroupBox.Controls.Add(this.label4);
            this._messageGroupBox.Location = new System.Drawing.Point(55, 626);
            this._messageGroupBox.Name = "_messageGroupBox";
            this._messageGroupBox.Size = new System.Drawing.Size(636, 52);
            this._messageGroupBox.TabIndex = 10;
            this._messageGroupBox.TabStop = false;
            this._messageGroupBox.Text = "Information";
            this._messageGroupBox.Visible = false;
            // 
            // _buttonCloseMessage
            // 
            this._buttonCloseMessage.BackgroundImage = global::IVA_MAD_Plugin.Properties.Resources.icon_x;
            this._buttonCloseMessage.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this._buttonCloseMessage.Location = new System.Drawing.Point(590, 16);
            this._buttonCloseMessage.Name = "_buttonCloseMessage";
            this._buttonCloseMessage.Size = new System.Drawing.Size(25, 25);
            this._buttonCloseMessage.TabIndex = 1;
            this._buttonCloseMessage.UseVisualStyleBackColor = true;
            this._buttonCloseMessage.Click += new System.EventHandler(this._buttonCloseMessage_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(15, 22);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(559, 13);
            this.label4.TabIndex = 0;
            this.label4.Text = "Please make sure to restart the Event Server after configuration changes for a pr" +
    "oper population.";
            // 
            // buttonRemove
            // 
            this.buttonRemove.BackgroundImage = global::IVA_MAD_Plugin.Properties.Resources.icon_remove;
            this.buttonRemove.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.buttonRemove.Location = new System.Drawing.Point(379, 411);
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.Size = new System.Drawing.Size(32, 32);
            this.buttonRemove.TabIndex = 4;
            this.buttonRemove.UseVisualStyleBackColor = true;
            this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
            // 
            // buttonAdd
            // 
            this.buttonAdd.BackgroundImage = global::IVA_MAD_Plugin.Properties.Resources.icon_add;
            this.buttonAdd.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.buttonAdd.Location = new System.Drawing.Point(336, 136);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new System.Drawing.Size(32, 32);
            this.buttonAdd.TabIndex = 3;
            this.buttonAdd.UseVisualStyleBackColor = true;
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            // 
            // _addAll
            // 
            this._addAll.BackgroundImage = global::IVA_MAD_Plugin.Properties.Resources.icon_add_all;
            this._addAll.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this._addAll.Location = new System.Drawing.Point(336, 98);
            this._addAll.Name = "_addAll";
            this._addAll.Size = new System.Drawing.Size(32, 32);
            this._addAll.TabIndex = 11;
            this._addAll.UseVisualStyleBackColor = true;
            this._addAll.Click += new System.EventHandler(this._addAll_Click);
            // 
            // _removeAll
            // 
            this._removeAll.BackgroundImage = global::IVA_MAD_Plugin.Properties.Resources.icon_remove_all;
            this._removeAll.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this._removeAll.Location = new System.Drawing.Point(379, 449);
            this._removeAll.Name = "_removeAll";
            this._removeAll.Size = new System.Drawing.Size(32, 32);
            this._removeAll.TabIndex = 12;
            this._removeAll.UseVisualStyleBackColor = true;
            this._removeAll.Click += new System.EventHandler(this._removeAll_Click);
            // 
            // IVA_MAD_PluginUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.Controls.Add(this._removeAll);
            this.Controls.Add(this._addAll);
            this.Controls.Add(this._messageGroupBox);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.treeViewSelected);
            this.Controls.Add(this.buttonRemove);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.treeViewAvailable);
            this.Controls.Add(this.textBoxName);
            this.Controls.Add(this.label1);
            this.Name = "IVA_MAD_PluginUserControl";
            this.Size = new System.Drawing.Size(718, 692);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._numericUpDownCounterSampleValue)).EndInit();
            this._messageGroupBox.ResumeLayout(false);
            this._messageGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
