using System.Collections.ObjectModel;

namespace Product_Support_Tool
{
    /// <summary>
    /// GroupList's data context; the groups are static, so they stay loaded for the life of the app.
    /// </summary>
    public class GroupModel
    {
        public static ObservableCollection<GroupViewModel> GroupItems = new ObservableCollection<GroupViewModel>();

        // What the page's list binds to.
        public ObservableCollection<GroupViewModel> Items
        {
            get { return GroupItems; }
        }
    }
}
