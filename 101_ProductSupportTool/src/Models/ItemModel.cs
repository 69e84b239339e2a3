using System.Collections.ObjectModel;

namespace Product_Support_Tool
{
    /// <summary>
    /// MainPage's data context when it lists items; the items are static, so they stay for the life of the app.
    /// </summary>
    public class ItemModel
    {
        public static ObservableCollection<ItemViewModel> DetailItems = new ObservableCollection<ItemViewModel>();

        // What the page's list binds to.
        public ObservableCollection<ItemViewModel> Items
        {
            get { return DetailItems; }
        }
    }
}
