/*
 * Item is a plain record with a copy method, and ItemInfo is a name/value node that can nest child
 * nodes through Items.
 */
using System;
using System.Collections.Generic;

namespace WeldMonitorCommonClasses.Model
{
    public class Item
    {
        public Guid DbGuid { get; set; }
        public string Id { get; set; }
        public string Description { get; set; }
        public DateTime CreatedWhen { get; set; }

        public Item() { }

        public Item Copy()
        {
            Item newItem = new Item();

            // The copy gets Guid.Empty instead of the source's DbGuid, so it does not share the
            // source's database identity.
            newItem.DbGuid = Guid.Empty;
            newItem.Id = this.Id;
            newItem.Description = this.Description;
            newItem.CreatedWhen = this.CreatedWhen;
            return newItem;
        }
    }

    public class ItemInfo
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public List<ItemInfo> Items { get; set; }
        /// <summary>
        /// Defaults to Collapsed, so a check box bound to this stays hidden unless a node sets it.
        /// </summary>
        public System.Windows.Visibility CheckBoxVisibility { get; set; } = System.Windows.Visibility.Collapsed;
    }
}
