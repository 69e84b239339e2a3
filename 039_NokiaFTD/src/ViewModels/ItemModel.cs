/*
 * Holds a fixed collection of item view items plus a settable group name.
 */
using System.Collections.ObjectModel;

namespace Nokia.FTD.ViewModels
{
	public class ItemModel : ModelBase
	{
		public ItemModel()
		{
			DetailItems = new ObservableCollection<ItemViewItem>();
		}

		public ObservableCollection<ItemViewItem> DetailItems { get; private set; }
		public string GroupName { get; set; }
	}
}
