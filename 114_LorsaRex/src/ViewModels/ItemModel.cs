/*
 * Holds the detail rows shown for one group, plus the group's name and an error code as plain
 * settable strings; the row list starts empty.
 */
using LorsaRex.Runtime;
using System;
using System.Collections.ObjectModel;

namespace LorsaRex.ViewModels
{
    public class ItemModel : ModelBase
    {
        public ItemModel()
        {
            // Init collections.
            DetailItems = new ObservableCollection<ItemViewItem>();
        }

        public ObservableCollection<ItemViewItem> DetailItems { get; private set; }

        public String GroupName { get; set; }

        public String ErrorCode { get; set; }
    }
}
