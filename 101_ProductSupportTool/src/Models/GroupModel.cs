using System.Collections.ObjectModel;

namespace Product_Support_Tool
{
    /// <summary>
    /// GroupList's data context; the groups are static, and each new GroupList page starts them afresh, so
    /// going back to a page keeps its groups.
    /// </summary>
    public class GroupModel
    {
        public static ObservableCollection<GroupViewModel> GroupItems = new ObservableCollection<GroupViewModel>();

        public GroupModel()
        {
            GroupItems.Clear();
        }

        // What the page's list binds to.
        public ObservableCollection<GroupViewModel> Items
        {
            get { return GroupItems; }
        }
    }
}
