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

        /// <summary>
        /// This is static, so each new ItemModel replaces the shared list that ToggleEnable indexes
        /// by position.
        /// </summary>
        public static ObservableCollection<ItemViewItem> DetailItems { get; private set; }

        public String GroupName { get; set; }

        public String ErrorCode { get; set; }
    }
}
