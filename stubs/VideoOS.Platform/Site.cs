// Stand-in for the host SDK (VideoOS.Platform): the VMS site that its servers serve. The site is the
// folder named by the environment variable MIP_SITE:
//   site.xml    the site's items as a tree of elements. The element name is the kind (Server, Camera,
//               Preset, Metadata); "id" is the item's fixed GUID, "name" its name, "folderType" makes
//               it a folder (UserDefined or SystemDefined), "related" lists the GUIDs of related items
//               (a camera's metadata device); every other attribute is one of the item's Properties.
//   items.xml   the plugin configuration items that Configuration saves.
//   events.log  the events that the event server received.
//   A metadata item's "stream" property names its metadata stream file, one packet a line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace VideoOS.Platform
{
    internal static class Site
    {
        private static readonly Dictionary<string, Guid> Kinds = new Dictionary<string, Guid>
        {
            { "Server", Kind.Server },
            { "Camera", Kind.Camera },
            { "Preset", Kind.Preset },
            { "Metadata", Kind.Metadata }
        };

        internal static readonly object Lock = new object();

        internal static string Folder
        {
            get { return System.Environment.GetEnvironmentVariable("MIP_SITE"); }
        }

        internal static bool Exists
        {
            get { return Folder != null && Directory.Exists(Folder); }
        }

        internal static string PathOf(string fileName)
        {
            return Path.Combine(Folder ?? ".", fileName);
        }

        /// <summary>
        /// The document of a site file, or an empty one with that root when the file is missing.
        /// </summary>
        internal static XmlDocument Load(string fileName, string root)
        {
            var doc = new XmlDocument();
            if (File.Exists(PathOf(fileName)))
                doc.Load(PathOf(fileName));
            else
                doc.AppendChild(doc.CreateElement(root));
            return doc;
        }

        internal static List<Item> TopItems()
        {
            return ItemsOf(Load("site.xml", "site").DocumentElement);
        }

        internal static Item Find(Guid id)
        {
            var element = Load("site.xml", "site").SelectSingleNode("//*[@id='" + id + "']") as XmlElement;
            return element == null ? null : ItemOf(element);
        }

        internal static List<Item> ItemsOf(XmlElement parent)
        {
            var items = new List<Item>();
            foreach (XmlNode child in parent.ChildNodes)
            {
                if (child is XmlElement)
                    items.Add(ItemOf((XmlElement)child));
            }
            return items;
        }

        private static Item ItemOf(XmlElement element)
        {
            Guid kind;
            if (!Kinds.TryGetValue(element.Name, out kind))
                throw new InvalidDataException("site.xml: unknown kind " + element.Name);
            var parent = element.ParentNode as XmlElement;
            var fqid = new FQID
            {
                ServerId = ServerId.Local,
                Kind = kind,
                ObjectId = new Guid(element.GetAttribute("id")),
                ParentId = parent != null && parent.HasAttribute("id") ? new Guid(parent.GetAttribute("id")) : Guid.Empty,
                FolderType = element.HasAttribute("folderType")
                    ? (FolderType)Enum.Parse(typeof(FolderType), element.GetAttribute("folderType"))
                    : FolderType.No
            };
            var item = new Item(fqid, element.GetAttribute("name")) { Element = element };
            foreach (XmlAttribute attribute in element.Attributes)
            {
                if (attribute.Name != "id" && attribute.Name != "name" && attribute.Name != "folderType" && attribute.Name != "related")
                    item.Properties[attribute.Name] = attribute.Value;
            }
            return item;
        }
    }
}
