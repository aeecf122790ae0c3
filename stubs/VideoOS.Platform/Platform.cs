// Stand-in for the host SDK (VideoOS.Platform): items, their ids and the site's configuration.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using VideoOS.Platform.Admin;
using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;

namespace VideoOS.Platform
{
    public static class Kind
    {
        public static readonly Guid Server = new Guid("2d1f6a10-8a6b-4b1c-9f4e-000000000001");
        public static readonly Guid Folder = new Guid("2d1f6a10-8a6b-4b1c-9f4e-000000000002");
        public static readonly Guid Camera = new Guid("2d1f6a10-8a6b-4b1c-9f4e-000000000003");
        public static readonly Guid Preset = new Guid("2d1f6a10-8a6b-4b1c-9f4e-000000000004");
        public static readonly Guid Metadata = new Guid("2d1f6a10-8a6b-4b1c-9f4e-000000000005");
        public static readonly Guid TriggerEvent = new Guid("2d1f6a10-8a6b-4b1c-9f4e-000000000006");
    }

    public enum FolderType
    {
        No,
        SystemDefined,
        UserDefined
    }

    public enum Category
    {
        Server
    }

    public enum ItemsAllowed
    {
        Many
    }

    public enum OperationalState
    {
        Ok
    }

    public enum EnvironmentType
    {
        ManagementServer
    }

    public class SecurityAction
    {
    }

    /// <summary>
    /// The server of an item; the site has one, at http://localhost.
    /// </summary>
    public class ServerId
    {
        internal static readonly ServerId Local = new ServerId();
    }

    /// <summary>
    /// The id of an item; Serialize writes an FQID element that FQID(XmlNode) reads back.
    /// </summary>
    public class FQID
    {
        public FQID()
        {
        }

        public FQID(XmlNode node)
        {
            ServerId = ServerId.Local;
            ParentId = new Guid(node.SelectSingleNode("ParentId").InnerText);
            ObjectId = new Guid(node.SelectSingleNode("ObjectId").InnerText);
            FolderType = (FolderType)Enum.Parse(typeof(FolderType), node.SelectSingleNode("FolderType").InnerText);
            Kind = new Guid(node.SelectSingleNode("Kind").InnerText);
        }

        public ServerId ServerId { get; set; }
        public Guid ParentId { get; set; }
        public Guid ObjectId { get; set; }
        public string ObjectIdString { get; set; }
        public FolderType FolderType { get; set; }
        public Guid Kind { get; set; }

        public void Serialize(XmlWriter writer)
        {
            writer.WriteStartElement("FQID");
            writer.WriteElementString("ParentId", ParentId.ToString());
            writer.WriteElementString("ObjectId", ObjectId.ToString());
            writer.WriteElementString("FolderType", FolderType.ToString());
            writer.WriteElementString("Kind", Kind.ToString());
            writer.WriteEndElement();
        }

        public override string ToString()
        {
            return string.Format("Kind:{0}, ObjectId:{1}, FolderType:{2}", Kind, ObjectId, FolderType);
        }

        /// <summary>
        /// Two FQIDs of the same item are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is FQID && obj.ToString() == ToString();
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }
    }

    public class Item
    {
        internal XmlElement Element;

        public Item(FQID fqid, string name)
        {
            FQID = fqid;
            Name = name;
            Properties = new Dictionary<string, string>();
        }

        public FQID FQID { get; set; }
        public string Name { get; set; }
        public Dictionary<string, string> Properties { get; set; }

        public List<Item> GetChildren()
        {
            return Element == null ? new List<Item>() : Site.ItemsOf(Element);
        }

        /// <summary>
        /// Reads the children on a pool thread and calls back on the UI thread of the control.
        /// </summary>
        public void GetChildrenAsync(Action<List<Item>, object> callback, Control control, object callerReference)
        {
            ThreadPool.QueueUserWorkItem(state => control.BeginInvoke(callback, GetChildren(), callerReference));
        }

        public List<Item> GetRelated()
        {
            var related = new List<Item>();
            if (Element != null)
            {
                foreach (string id in Element.GetAttribute("related").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    Item item = Site.Find(new Guid(id));
                    if (item != null)
                        related.Add(item);
                }
            }
            return related;
        }
    }

    /// <summary>
    /// The site's items (site.xml) and the plugin configuration items (items.xml).
    /// </summary>
    public class Configuration
    {
        private static readonly Configuration _instance = new Configuration();

        public static Configuration Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The site's top items: its servers.
        /// </summary>
        public List<Item> GetItemsByKind(Guid kind)
        {
            // In this stub the kind argument is ignored, and every kind returns the same top
            // items. The SDK returns the items of the kind that is asked for.
            return Site.TopItems();
        }

        public Item GetItem(FQID fqid)
        {
            return Site.Find(fqid.ObjectId);
        }

        /// <summary>
        /// In this stub the item is written to items.xml in the site folder, replacing any entry
        /// with the same plugin id and object id. The SDK saves the item in the management server's
        /// configuration.
        /// </summary>
        public void SaveItemConfiguration(Guid pluginId, Item item)
        {
            lock (Site.Lock)
            {
                XmlDocument doc = Site.Load("items.xml", "items");
                RemoveItem(doc, pluginId, item.FQID.ObjectId);
                XmlElement element = doc.CreateElement("item");
                element.SetAttribute("plugin", pluginId.ToString());
                element.SetAttribute("name", item.Name);
                using (XmlWriter writer = element.CreateNavigator().AppendChild())
                {
                    item.FQID.Serialize(writer);
                }
                foreach (var property in item.Properties)
                {
                    XmlElement propertyElement = doc.CreateElement("property");
                    propertyElement.SetAttribute("key", property.Key);
                    propertyElement.SetAttribute("value", property.Value);
                    element.AppendChild(propertyElement);
                }
                doc.DocumentElement.AppendChild(element);
                doc.Save(Site.PathOf("items.xml"));
            }
        }

        public void DeleteItemConfiguration(Guid pluginId, Item item)
        {
            lock (Site.Lock)
            {
                XmlDocument doc = Site.Load("items.xml", "items");
                RemoveItem(doc, pluginId, item.FQID.ObjectId);
                doc.Save(Site.PathOf("items.xml"));
            }
        }

        /// <summary>
        /// The plugin's items of that kind under the parent; a null parent gives the top items.
        /// </summary>
        public List<Item> GetItemConfigurations(Guid pluginId, Item parent, Guid kind)
        {
            Guid parentId = parent == null ? Guid.Empty : parent.FQID.ObjectId;
            return ConfigurationItems(pluginId).FindAll(item => item.FQID.Kind == kind && item.FQID.ParentId == parentId);
        }

        public Item GetItemConfiguration(Guid pluginId, Guid kind, Guid objectId)
        {
            return ConfigurationItems(pluginId).Find(item => item.FQID.Kind == kind && item.FQID.ObjectId == objectId);
        }

        private static List<Item> ConfigurationItems(Guid pluginId)
        {
            var items = new List<Item>();
            lock (Site.Lock)
            {
                foreach (XmlElement element in Site.Load("items.xml", "items").SelectNodes("/items/item[@plugin='" + pluginId + "']"))
                {
                    var item = new Item(new FQID(element.SelectSingleNode("FQID")), element.GetAttribute("name"));
                    foreach (XmlElement property in element.SelectNodes("property"))
                        item.Properties[property.GetAttribute("key")] = property.GetAttribute("value");
                    items.Add(item);
                }
            }
            return items;
        }

        private static void RemoveItem(XmlDocument doc, Guid pluginId, Guid objectId)
        {
            foreach (XmlElement element in doc.SelectNodes("/items/item[@plugin='" + pluginId + "'][FQID/ObjectId='" + objectId + "']"))
                element.ParentNode.RemoveChild(element);
        }
    }

    /// <summary>
    /// The host environment: its log (standard error) and its event server (events.log of the site).
    /// </summary>
    public class EnvironmentManager
    {
        private static readonly EnvironmentManager _instance = new EnvironmentManager();

        public static EnvironmentManager Instance
        {
            get { return _instance; }
        }

        public FQID CurrentSite
        {
            get { return new FQID { ServerId = ServerId.Local, Kind = Kind.Server }; }
        }

        public void Log(bool error, string source, string message, Exception exception = null)
        {
            Console.Error.WriteLine("{0:HH:mm:ss} {1} {2}: {3}{4}", DateTime.Now, error ? "ERROR" : "INFO", source, message,
                exception == null ? "" : " " + exception.Message);
        }

        /// <summary>
        /// In this stub only NewEventCommand is acted on, and all other message ids are dropped.
        /// The SDK delivers each message to the receivers registered for its id.
        /// </summary>
        public void SendMessage(Messaging.Message message)
        {
            if (message.MessageId == MessageId.Server.NewEventCommand)
                ReceiveEvent((BaseEvent)message.Data);
        }

        /// <summary>
        /// The event server's part: appends the event to events.log, one entry per event.
        /// </summary>
        private static void ReceiveEvent(BaseEvent baseEvent)
        {
            EventHeader header = baseEvent.EventHeader;
            var text = new System.Text.StringBuilder();
            text.AppendFormat(CultureInfo.InvariantCulture,
                "{0:yyyy-MM-dd HH:mm:ss} Message=\"{1}\" Name=\"{2}\" Type=\"{3}\" Class=\"{4}\" CustomTag=\"{5}\" Source=\"{6}\"\n",
                header.Timestamp, header.Message, header.Name, header.Type, header.Class, header.CustomTag,
                header.Source == null ? null : header.Source.Name);
            var analyticsEvent = baseEvent as AnalyticsEvent;
            if (analyticsEvent != null)
            {
                text.AppendFormat("  Description: {0}\n", analyticsEvent.Description);
                foreach (Rule rule in analyticsEvent.RuleList ?? new RuleList())
                    text.AppendFormat("  Rule: {0} ({1})\n", rule.Name, rule.Type);
                foreach (AnalyticsObject analyticsObject in analyticsEvent.ObjectList ?? new AnalyticsObjectList())
                {
                    text.AppendFormat("  Object: {0} ({1})", analyticsObject.Name, analyticsObject.Description);
                    if (analyticsObject.Polygon != null)
                        text.Append(" polygon").Append(Points(analyticsObject.Polygon.PointList));
                    if (analyticsObject.Motion != null)
                        text.Append(" path").Append(Points(analyticsObject.Motion.Path.PointList))
                            .AppendFormat(CultureInfo.InvariantCulture, " speed {0} {1}", analyticsObject.Motion.Speed, analyticsObject.Motion.SpeedUnit);
                    text.Append('\n');
                }
            }
            lock (Site.Lock)
            {
                System.IO.File.AppendAllText(Site.PathOf("events.log"), text.ToString());
            }
        }

        private static string Points(PointList points)
        {
            var text = new System.Text.StringBuilder();
            foreach (TPoint point in points)
                text.AppendFormat(CultureInfo.InvariantCulture, " {0:0.###},{1:0.###}", point.X, point.Y);
            return text.ToString();
        }
    }

    public class ItemNode
    {
        public ItemNode(Guid kind, Guid parentKind, string name, Image image, string namePlural, Image imagePlural,
            Category category, bool includeInExport, ItemsAllowed itemsAllowed, ItemManager itemManager, List<ItemNode> childItemNodes)
        {
            Kind = kind;
            Name = name;
            NamePlural = namePlural;
            ItemManager = itemManager;
        }

        public Guid Kind { get; private set; }
        public string Name { get; private set; }
        public string NamePlural { get; private set; }
        public ItemManager ItemManager { get; private set; }
        public Icon MapIcon { get; set; }
    }

    /// <summary>
    /// What a plugin gives the host; the host creates it and calls Init.
    /// </summary>
    public abstract class PluginDefinition
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public abstract void Init();
        public abstract void Close();
        public virtual string Manufacturer { get { return ""; } }
        public virtual string VersionString { get { return ""; } }
        public virtual Guid SharedNodeId { get { return Guid.Empty; } }
        public virtual Image Icon { get { return null; } }
        public virtual List<string> PluginDefinedMessageIds { get { return null; } }
        public virtual List<SecurityAction> SecurityActions { get; set; }
        public virtual List<ItemNode> ItemNodes { get { return null; } }
        public virtual UserControl GenerateUserControl() { return null; }
        public virtual bool UserControlFillEntirePanel { get { return false; } }
        public virtual List<Client.ViewItemPlugin> ViewItemPlugins { get { return null; } }
        public virtual List<Client.OptionsDialogPlugin> OptionsDialogPlugins { get { return null; } }
        public virtual List<Client.SidePanelPlugin> SidePanelPlugins { get { return null; } }
        public virtual List<Client.WorkSpacePlugin> WorkSpacePlugins { get { return null; } }
        public virtual List<Background.BackgroundPlugin> BackgroundPlugins { get { return null; } }
    }
}
