// The host example: does the host's part for the plugins beside it, and no more. As the event server
// it logs the plugins' known event groups and types; as the management server it runs their
// background plugins; as the management client it shows one window with the plugins, their kind
// nodes and items, and Add, Save and Delete.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Admin;
using VideoOS.Platform.Background;
using VideoOS.Platform.Data;

namespace PluginHost
{
    /// <summary>
    /// The host's whole run: it instantiates plugins from the dlls beside the executable and calls
    /// Init on each. It logs their event groups and types, and starts their management-server
    /// background plugins. It then shows the window and blocks until the window closes. Last, it
    /// closes everything in the reverse of that order.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// WinForms needs a single-threaded apartment on the UI thread, for the tree, the modal add
        /// dialog and the controls that the plugins generate.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            var plugins = new List<PluginDefinition>();
            // Plugins are found only in the executable's own folder, not in subfolders.
            string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            foreach (string dll in Directory.GetFiles(folder, "*.dll"))
            {
                // Every .dll in the folder is loaded, including the SDK's own, so the filter below
                // decides what counts as a plugin.
                foreach (Type type in Assembly.LoadFrom(dll).GetTypes())
                {
                    // IsSubclassOf is false for PluginDefinition itself, and abstract subclasses
                    // are skipped. CreateInstance needs a public parameterless constructor on each
                    // one kept.
                    if (type.IsSubclassOf(typeof(PluginDefinition)) && !type.IsAbstract)
                        plugins.Add((PluginDefinition)Activator.CreateInstance(type));
                }
            }

            var backgroundPlugins = new List<BackgroundPlugin>();
            foreach (PluginDefinition plugin in plugins)
            {
                // ItemNodes and BackgroundPlugins are read only after Init has run.
                plugin.Init();
                // A plugin that does not override ItemNodes gives null, which the ?? turns into no
                // nodes. BackgroundPlugins below is handled the same way.
                foreach (ItemNode itemNode in plugin.ItemNodes ?? new List<ItemNode>())
                {
                    foreach (EventGroup group in itemNode.ItemManager.GetKnownEventGroups(CultureInfo.CurrentCulture))
                        EnvironmentManager.Instance.Log(false, "Event Server", "event group " + group.ID + " " + group.Name);
                    foreach (EventType eventType in itemNode.ItemManager.GetKnownEventTypes(CultureInfo.CurrentCulture))
                        EnvironmentManager.Instance.Log(false, "Event Server", "event type " + eventType.ID + " " + eventType.Message);
                }
                foreach (BackgroundPlugin backgroundPlugin in plugin.BackgroundPlugins ?? new List<BackgroundPlugin>())
                {
                    // Only background plugins that list ManagementServer get Init. Only those are
                    // kept for Close, so the others are never started or stopped.
                    if (backgroundPlugin.TargetEnvironments.Contains(EnvironmentType.ManagementServer))
                    {
                        backgroundPlugin.Init();
                        backgroundPlugins.Add(backgroundPlugin);
                    }
                }
            }

            // Blocks until the window is closed. The Close calls below run only after that.
            Application.Run(new ManagementClientForm(plugins));

            // Background plugins close before the plugin definitions that supplied them, the
            // reverse of the order they were started in.
            foreach (BackgroundPlugin backgroundPlugin in backgroundPlugins)
                backgroundPlugin.Close();
            foreach (PluginDefinition plugin in plugins)
                plugin.Close();
        }
    }

    /// <summary>
    /// The management client's window: a tree of plugins, kind nodes and items, and the panel of the
    /// selected node.
    /// </summary>
    internal class ManagementClientForm : Form
    {
        /// <summary>
        /// HideSelection is false, so the selected node stays highlighted while focus is in the
        /// panel or on the buttons.
        /// </summary>
        private readonly TreeView _tree = new TreeView { Dock = DockStyle.Left, Width = 260, HideSelection = false };
        private readonly Panel _panel = new Panel { Dock = DockStyle.Fill, AutoScroll = true };

        public ManagementClientForm(List<PluginDefinition> plugins)
        {
            Text = "Plugin Host";
            ClientSize = new Size(1000, 760);
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34 };
            buttons.Controls.Add(NewButton("Add", Add));
            buttons.Controls.Add(NewButton("Save", Save));
            buttons.Controls.Add(NewButton("Delete", Delete));
            // WinForms docks the controls from the last-added to the first-added. The buttons
            // therefore take the full-width bottom strip, the tree takes the left side of what
            // remains, and the Fill panel gets the rest.
            Controls.Add(_panel);
            Controls.Add(_tree);
            Controls.Add(buttons);

            foreach (PluginDefinition plugin in plugins)
            {
                // The tree has three levels, told apart by Tag: a PluginDefinition, then an
                // ItemNode per kind, then an Item. ShowSelected and SelectedKindNode depend on
                // this layout.
                TreeNode pluginNode = _tree.Nodes.Add(plugin.Name);
                pluginNode.Tag = plugin;
                foreach (ItemNode itemNode in plugin.ItemNodes ?? new List<ItemNode>())
                {
                    TreeNode kindNode = pluginNode.Nodes.Add(itemNode.NamePlural);
                    kindNode.Tag = itemNode;
                    // Each kind node is filled once here. After that it is refilled only by Add
                    // and Delete.
                    FillItems(kindNode);
                }
                pluginNode.Expand();
            }
            // Selecting a node replaces the panel's content with that node's control.
            _tree.AfterSelect += ShowSelected;
        }

        private static Button NewButton(string text, EventHandler click)
        {
            var button = new Button { Text = text };
            button.Click += click;
            return button;
        }

        private static void FillItems(TreeNode kindNode)
        {
            // All item nodes are rebuilt from GetItems, so the tree shows the manager's current
            // list. Any item node that was selected before is gone afterwards.
            kindNode.Nodes.Clear();
            foreach (Item item in ((ItemNode)kindNode.Tag).ItemManager.GetItems())
                kindNode.Nodes.Add(item.Name).Tag = item;
            kindNode.Expand();
        }

        /// <summary>
        /// The kind node of the selection: the selected kind node, or the kind node above an item.
        /// </summary>
        private TreeNode SelectedKindNode()
        {
            TreeNode node = _tree.SelectedNode;
            if (node != null && node.Tag is Item)
                return node.Parent;
            // A plugin node, or no selection at all, gives null. Add, Save and Delete then do
            // nothing.
            return node != null && node.Tag is ItemNode ? node : null;
        }

        /// <summary>
        /// Disposes the panel's controls, so that a panel no longer shown stops its timers.
        /// </summary>
        private void ClearPanel()
        {
            // Disposing a control also removes it from _panel.Controls, so index 0 moves to the
            // next control and the loop ends. Clear alone would remove the controls without
            // disposing them.
            while (_panel.Controls.Count > 0)
                _panel.Controls[0].Dispose();
        }

        private void ShowSelected(object sender, TreeViewEventArgs e)
        {
            ClearPanel();
            if (e.Node.Tag is PluginDefinition)
            {
                // A plugin that does not override GenerateUserControl returns null.
                // ControlCollection.Add ignores null, so the panel stays empty.
                _panel.Controls.Add(((PluginDefinition)e.Node.Tag).GenerateUserControl());
            }
            else if (e.Node.Tag is ItemNode)
            {
                _panel.Controls.Add(((ItemNode)e.Node.Tag).ItemManager.GenerateOverviewUserControl());
            }
            else
            {
                // Any other node is an item node, whose parent is always a kind node holding the
                // ItemManager.
                ItemManager itemManager = ((ItemNode)e.Node.Parent.Tag).ItemManager;
                _panel.Controls.Add(itemManager.GenerateDetailUserControl());
                // The detail control has to exist before FillUserControl, which loads the item
                // into the control the manager just generated.
                itemManager.FillUserControl((Item)e.Node.Tag);
            }
        }

        private void Add(object sender, EventArgs e)
        {
            TreeNode kindNode = SelectedKindNode();
            if (kindNode == null)
                return;
            var itemNode = (ItemNode)kindNode.Tag;
            // A new ObjectId is made for each Add. ParentId stays Guid.Empty because the item is
            // created with no parent item.
            var fqid = new FQID
            {
                ServerId = EnvironmentManager.Instance.CurrentSite.ServerId,
                ObjectId = Guid.NewGuid(),
                Kind = itemNode.Kind,
                FolderType = FolderType.No
            };
            // A null add control means the manager needs no input, so the item is created at once
            // with the suggested FQID.
            UserControl addUserControl = itemNode.ItemManager.GenerateAddUserControl(null, fqid);
            if (addUserControl == null)
            {
                itemNode.ItemManager.CreateItem(null, fqid);
            }
            else
            {
                // The extra 30 pixels of height are for the OK button docked at the bottom. For
                // example, a 380 by 50 add control gives a 380 by 80 dialog.
                using (var dialog = new Form { Text = "Add " + itemNode.Name, ClientSize = new Size(addUserControl.Width, addUserControl.Height + 30) })
                {
                    var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                    dialog.Controls.Add(addUserControl);
                    dialog.Controls.Add(ok);
                    dialog.AcceptButton = ok;
                    // Closing the dialog without OK, or failing the manager's validation, returns
                    // before CreateItem, so nothing is created and the tree is not refilled.
                    if (dialog.ShowDialog(this) != DialogResult.OK || !itemNode.ItemManager.ValidateAddUserControl(addUserControl))
                        return;
                }
                itemNode.ItemManager.CreateItem(null, fqid, addUserControl);
            }
            // The kind node is refilled so that the new item appears under it.
            FillItems(kindNode);
        }

        private void Save(object sender, EventArgs e)
        {
            TreeNode kindNode = SelectedKindNode();
            // Save acts only when an item node is selected and the manager accepts the values. The
            // node's text then takes the saved name from CurrentItem.
            if (kindNode != null && _tree.SelectedNode.Tag is Item && ((ItemNode)kindNode.Tag).ItemManager.ValidateAndSaveUserControl())
                _tree.SelectedNode.Text = ((ItemNode)kindNode.Tag).ItemManager.CurrentItem.Name;
        }

        private void Delete(object sender, EventArgs e)
        {
            TreeNode kindNode = SelectedKindNode();
            if (kindNode == null || !(_tree.SelectedNode.Tag is Item))
                return;
            ((ItemNode)kindNode.Tag).ItemManager.DeleteItem((Item)_tree.SelectedNode.Tag);
            // The panel still shows the deleted item's detail control, so it is cleared before the
            // item nodes are rebuilt.
            ClearPanel();
            FillItems(kindNode);
        }
    }
}
