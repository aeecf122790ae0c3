/*
 * Manages the configuration items of one kind for an admin plugin built on VideoOS.Platform, and
 * declares the events those items can raise. The platform asks it for a detail control and fills
 * that control from the selected item. It then calls ValidateAndSaveUserControl, which copies the
 * control's values into the item's properties and stores them through Configuration.Instance.
 * Create, delete and lookup calls go straight to the same configuration store, keyed by the plugin
 * ID and scoped by the kind given to the constructor. The detail control sits in one field shared
 * by the fill, name and save methods, so they use it only between GenerateDetailUserControl and
 * ReleaseUserControl.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using VideoOS.Platform;
using VideoOS.Platform.UI;
using VideoOS.Platform.Admin;
using VideoOS.Platform.Data;

namespace IVA_MAD_Plugin.Admin
{
    public class IVA_MAD_PluginItemManager : ItemManager
    {
        /// <summary>
        /// Set by GenerateDetailUserControl and cleared by ReleaseUserControl; while it is null,
        /// the fill, clear and name calls leave it alone and GetItemName returns an empty string.
        /// </summary>
        private IVA_MAD_PluginUserControl _userControl = null;

        /// <summary>
        /// Kind passed in by the constructor; every item lookup and listing below filters on it, so
        /// items of other kinds under the same plugin ID are not returned.
        /// </summary>
        private Guid _kind;
        /// <summary>
        /// Used by the group object below and by every event type built in GetKnownEventTypes,
        /// which is how all those types are listed under this single group.
        /// </summary>
        internal static Guid IxdalinEventGroupId = new Guid("140430A9-8776-4E91-A8FD-65BD1D2E3294");
        internal EventGroup IxdalinEventGroup = new EventGroup() {ID = IxdalinEventGroupId, Name = "Ixdalin Analytics Service"};
        
        /// <summary>
        /// Fixed event type IDs used in GetKnownEventTypes, so the same type gets the same ID on
        /// every call.
        /// </summary>
        private Guid IdIxdalinAnalyticAlarm = new Guid("1D54911B-D439-4153-948D-2E638A66ECEC");
        private Guid IdIxdalinCounterEvent = new Guid("F73EDD45-91C8-4F61-8464-E6A99D650981");
        private Guid IdIxdalinMetadataHeartbeat = new Guid("E5D46A3B-0789-471E-B57E-C9D47B7FB3D0");
        private Guid IdIxdalinCameraMalfunction = new Guid("2475E177-FE25-4AEF-AE9B-11F105642E57");

        public IVA_MAD_PluginItemManager(Guid kind)
        {
            _kind = kind;
        }
        public override void Init()
        {
        }

        public override void Close()
        {
        }

        public override UserControl GenerateDetailUserControl()
        {
            _userControl = new IVA_MAD_PluginUserControl();
            // Subscribed here and removed in ReleaseUserControl, so each generated control is
            // wired to ConfigurationChangedByUserHandler once.
            _userControl.ConfigurationChangedByUser += new EventHandler(ConfigurationChangedByUserHandler);
            return _userControl;
        }

        public override ItemNodeUserControl GenerateOverviewUserControl()
        {
            return new HelpUserControl(Properties.Resources.icon_video_IVA_LowRes_11838, "Ixdalin Analytics Service", new IVA_MAD__PluginOverviewHelp());
        }

        public override void ReleaseUserControl()
        {
            if (_userControl != null)
            {
                // A new delegate still removes the earlier subscription, because delegates compare
                // equal when they share the same target and method.
                _userControl.ConfigurationChangedByUser -= new EventHandler(ConfigurationChangedByUserHandler);
                _userControl = null;
            }
        }

        public override void ClearUserControl()
        {
            // CurrentItem is reset first, so a later save writes nothing until FillUserControl or
            // CreateItem sets an item again.
            CurrentItem = null;
            if (_userControl != null)
            {
               _userControl.ClearContent();
            }
        }

        public override void FillUserControl(Item item)
        {
            // Remembered so ValidateAndSaveUserControl knows which item receives the edited
            // values.
            CurrentItem = item;
            if (_userControl != null)
            {
                _userControl.FillContent(item);
            }
        }

        public override UserControl GenerateAddUserControl(Item parentItem, FQID suggestedFQID)
        {
            // The two-argument CreateItem casts the control returned here back to this type to
            // read its ItemName.
            return new IVA_MAD_PluginAddUserControl();
        }

        public override bool ValidateAddUserControl(UserControl addUserControl)
        {
            // There are no strict rules about what should or shouldn't happen in this method.
            // Usually you trust the user and any normal checking (like empty strings) is done in the
            // wizard page classes directly

            // Return true if everything is ok
            return true;
        }

        public override string GetItemName()
        {
            if (_userControl != null)
            {
                return _userControl.DisplayName;
            }
            return "";
        }

        public override void SetItemName(string name)
        {
            if (_userControl != null)
            {
                _userControl.DisplayName = name;
            }
        }


        /// <summary>
        /// Validates and saves data from usercontrol
        /// </summary>
        /// <returns>True if save is successfull, returns false if validation fails</returns>
        public override bool ValidateAndSaveUserControl()
        {
            // With no current item nothing is written, yet the method still reports success. With
            // one, the name is always copied, while the device list and event settings are written
            // only when the control has a selection list.
            if (CurrentItem != null)
            {
                CurrentItem.Name = _userControl.IVAServiceName;

                //save selected devices
                if (_userControl.ItemsSelected != null)
                {
                    //save selected devices
                    StringBuilder builder = new StringBuilder();

                    // The StringWriter gets the invariant culture as its format provider, so the
                    // text does not depend on the machine's regional settings.
                    XmlTextWriter xmlTextWriterPluginFQIDs =
                        new XmlTextWriter(new StringWriter(builder, System.Globalization.CultureInfo.InvariantCulture));
                    xmlTextWriterPluginFQIDs.WriteStartElement("SelectedDevices");
                    // Each selected node adds one Item element holding its serialized FQID. Two
                    // nodes give SelectedDevices with two Item children, and an empty list gives
                    // an empty SelectedDevices element.
                    foreach (IVAServiceTreeNode eventTreeNode in _userControl.ItemsSelected)
                    {
                        xmlTextWriterPluginFQIDs.WriteStartElement("Item");

                        eventTreeNode.Item.FQID.Serialize(xmlTextWriterPluginFQIDs);
                        
                        xmlTextWriterPluginFQIDs.WriteEndElement();
                    }
                    xmlTextWriterPluginFQIDs.WriteEndElement();
                    // Closing flushes the writer into the builder, so the string is read only
                    // after this call.
                    xmlTextWriterPluginFQIDs.Close();
                    CurrentItem.Properties["SelectedDevices"] = builder.ToString();
                    CurrentItem.Properties[IVA_MAD_PluginDefinition.PropertyTasks] = _userControl.TaskEvents;
                    CurrentItem.Properties[IVA_MAD_PluginDefinition.PropertyCounters] = _userControl.CounterEvents;
                    // The message property is always set to the analytics alarm message, whatever
                    // the control shows.
                    CurrentItem.Properties[IVA_MAD_PluginDefinition.PropertyMessage] = IVA_MAD_PluginDefinition.EventMessageAnalyticsAlarm;
                    CurrentItem.Properties[IVA_MAD_PluginDefinition.PropertyTaskTypes] = _userControl.TaskEventTypes;
                    CurrentItem.Properties[IVA_MAD_PluginDefinition.PropertyCounterSampleSeconds] = _userControl.CounterSampleValue;
                }
                // Stores the item under the plugin ID; in this method, this is the only step that
                // sends the edits to the configuration store.
                Configuration.Instance.SaveItemConfiguration(IVA_MAD_PluginDefinition.IVA_MAD_PluginPluginId, CurrentItem);

            }
       
            return true;
        }

        /// <summary>
        /// Creates and saves a placeholder item named "Enter a name" at once, and loads it into the
        /// detail control when one exists so the user can edit it.
        /// </summary>
        public override Item CreateItem(Item parentItem, FQID suggestedFQID)
        {
            /// Create a new item (no configuration saved on the server yet)...
            CurrentItem = new Item(suggestedFQID, "Enter a name");
            if (_userControl != null)
            {
                _userControl.FillContent(CurrentItem);
            }
            Configuration.Instance.SaveItemConfiguration(IVA_MAD_PluginDefinition.IVA_MAD_PluginPluginId, CurrentItem);
            return CurrentItem;
        }

        /// <summary>
        /// Precondition: addUserControl must be the control from GenerateAddUserControl, or the
        /// cast throws InvalidCastException; the item is saved with the name typed there.
        /// </summary>
        public override Item CreateItem(Item parentItem, FQID suggestedFQID, UserControl addUserControl)
        {
            ////  Create a new item using the usercontrol
            CurrentItem = new Item(suggestedFQID, ((IVA_MAD_PluginAddUserControl)addUserControl).ItemName);
            Configuration.Instance.SaveItemConfiguration(IVA_MAD_PluginDefinition.IVA_MAD_PluginPluginId, CurrentItem);
            return CurrentItem;
        }

        public override void DeleteItem(Item item)
        {
            if (item != null)
            {
                // A null item is ignored rather than passed to the store.
                Configuration.Instance.DeleteItemConfiguration(IVA_MAD_PluginDefinition.IVA_MAD_PluginPluginId, item);
            }
        }

        /// <summary>
        /// Passing null as the parent asks the store for root-level items only.
        /// </summary>
        public override List<Item> GetItems()
        {
            /// Retrieves all items on the corerct level (Root level)
            return Configuration.Instance.GetItemConfigurations(IVA_MAD_PluginDefinition.IVA_MAD_PluginPluginId, null, _kind);
        }

        public override List<Item> GetItems(Item parentItem)
        {
            // Retrieve all child items for the given parentItem.
            return Configuration.Instance.GetItemConfigurations(IVA_MAD_PluginDefinition.IVA_MAD_PluginPluginId, parentItem, _kind);
        }

        public override Item GetItem(FQID fqid)
        {
            // Only the ObjectId of the FQID is used; the kind comes from _kind.
            return Configuration.Instance.GetItemConfiguration(IVA_MAD_PluginDefinition.IVA_MAD_PluginPluginId, _kind, fqid.ObjectId);
        }

        public override Collection<EventGroup> GetKnownEventGroups(System.Globalization.CultureInfo culture)
        {
            Collection<EventGroup> collection = new Collection<EventGroup>();
            collection.Add(IxdalinEventGroup);
            return collection;
        }

        public override Collection<VideoOS.Platform.Data.EventType> GetKnownEventTypes(System.Globalization.CultureInfo culture)
        {
            Collection<EventType> collection = new Collection<EventType>();
            // Three fixed types come first, each in the Ixdalin group with the camera as default
            // source; the counter type also accepts trigger events as a source.
            collection.Add(new EventType()
                { GroupID = IxdalinEventGroupId,
                  ID = IdIxdalinAnalyticAlarm,
                  DefaultSourceKind = Kind.Camera,
                  Message = IVA_MAD_PluginDefinition.EventMessageAnalyticsAlarm,
                  SourceKinds = new List<Guid>() {Kind.Camera }});

            collection.Add(new EventType()
            {
                GroupID = IxdalinEventGroupId,
                ID = IdIxdalinMetadataHeartbeat,
                DefaultSourceKind = Kind.Camera,
                Message = IVA_MAD_PluginDefinition.EventMessageHeartbeatAlarm,
                SourceKinds = new List<Guid>() { Kind.Camera }
            });

            collection.Add(new EventType()
            {
                GroupID = IxdalinEventGroupId,
                ID = IdIxdalinCounterEvent,
                DefaultSourceKind = Kind.Camera,
                Message = IVA_MAD_PluginDefinition.EventMessageCounter,
                SourceKinds = new List<Guid>() { Kind.Camera, Kind.TriggerEvent }
            });

            // One more event type is added per entry from the decoder's alarm type table, using
            // the entry's ID as the type ID and its name as the message.
            foreach (var item in ipp_dotnet__vcd_decoder.CVCDAlarmTypeHelper.getAlarmTypes())
            {
                collection.Add(new EventType()
                {
                    GroupID = IxdalinEventGroupId,
                    ID = item.Value.m_uid,
                    DefaultSourceKind = Kind.Camera,
                    Message = item.Value.m_name,
                    SourceKinds = new List<Guid>() { Kind.Camera }
                });
            }
            return collection;
        }

        public override OperationalState GetOperationalState(Item item)
        {
            // Always reports Ok; the item's state is not checked.
            return OperationalState.Ok;
        }

        public override bool IsContextMenuValid(string command)
        {
            /// If the contextmenu is created in code and is used on all items, you alwayse return true here.
            /// If the context menu is specific for a certain kind, you can use the command name in XProtect to validate
            return true;
        }
    }
}
