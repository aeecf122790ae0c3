// Stand-in for the host SDK (VideoOS.Platform.Admin): what the management client calls on a plugin's items.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Forms;
using VideoOS.Platform.Data;

namespace VideoOS.Platform.Admin
{
    public class ItemNodeUserControl : UserControl
    {
    }

    public abstract class ItemManager
    {
        public Item CurrentItem { get; set; }

        /// <summary>
        /// Tells the host that the user changed the item; the host example saves only on Save.
        /// </summary>
        protected void ConfigurationChangedByUserHandler(object sender, EventArgs e) { }

        public virtual void Init() { }
        public virtual void Close() { }
        public virtual UserControl GenerateDetailUserControl() { return null; }
        public virtual ItemNodeUserControl GenerateOverviewUserControl() { return null; }
        public virtual void ReleaseUserControl() { }
        public virtual void ClearUserControl() { }
        public virtual void FillUserControl(Item item) { }
        public virtual UserControl GenerateAddUserControl(Item parentItem, FQID suggestedFQID) { return null; }
        public virtual bool ValidateAddUserControl(UserControl addUserControl) { return true; }
        public virtual string GetItemName() { return ""; }
        public virtual void SetItemName(string name) { }
        public virtual bool ValidateAndSaveUserControl() { return true; }
        public virtual Item CreateItem(Item parentItem, FQID suggestedFQID) { return null; }
        public virtual Item CreateItem(Item parentItem, FQID suggestedFQID, UserControl addUserControl) { return null; }
        public virtual void DeleteItem(Item item) { }
        public virtual List<Item> GetItems() { return new List<Item>(); }
        public virtual List<Item> GetItems(Item parentItem) { return new List<Item>(); }
        public virtual Item GetItem(FQID fqid) { return null; }
        public virtual Collection<EventGroup> GetKnownEventGroups(CultureInfo culture) { return new Collection<EventGroup>(); }
        public virtual Collection<EventType> GetKnownEventTypes(CultureInfo culture) { return new Collection<EventType>(); }
        public virtual OperationalState GetOperationalState(Item item) { return OperationalState.Ok; }
        public virtual bool IsContextMenuValid(string command) { return true; }
    }
}
