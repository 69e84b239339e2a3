/*
 * Holds an observable list of group rows for binding; it starts empty and only this class can
 * replace it.
 */
using LorsaRex.Runtime;
using System.Collections.ObjectModel;

namespace LorsaRex.ViewModels
{
    public class GroupModel : ModelBase
    {
        public GroupModel()
        {
            // Init collections.
            this.Groups = new ObservableCollection<GroupViewItem>();
        }

        public ObservableCollection<GroupViewItem> Groups { get; private set; }
    }
}
