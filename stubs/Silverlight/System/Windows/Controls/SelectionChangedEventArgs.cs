// Stands in for the phone's System.Windows.Controls.SelectionChangedEventArgs (Silverlight).
using System.Collections;

namespace System.Windows.Controls
{
    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems)
        {
            if (removedItems == null) throw new System.ArgumentNullException("removedItems");
            if (addedItems == null) throw new System.ArgumentNullException("addedItems");
            RemovedItems = removedItems;
            AddedItems = addedItems;
        }

        public IList AddedItems { get; private set; }
        public IList RemovedItems { get; private set; }
    }
}
