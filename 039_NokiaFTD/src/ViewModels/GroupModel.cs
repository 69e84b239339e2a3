/*
 * Holds a fixed collection of group view items; callers fill or clear it but never replace it.
 */
using System.Collections.ObjectModel;

namespace Nokia.FTD.ViewModels
{
	public class GroupModel : ModelBase
	{
		public GroupModel()
		{
			Groups = new ObservableCollection<GroupViewItem>();
		}

		public ObservableCollection<GroupViewItem> Groups { get; private set; }
	}
}
