/*
 * Exposes a DependencyObject's visual-tree children and parent through ILinqTree, querying
 * VisualTreeHelper on every call instead of caching.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Raldavan.Common.UI
{
    public class VisualTreeAdapter : ILinqTree<DependencyObject>
    {
        private DependencyObject _item;

        public VisualTreeAdapter(DependencyObject item)
        {
            _item = item;
        }

        public IEnumerable<DependencyObject> Children()
        {
            // The count is read once when enumeration begins, and each child is fetched lazily as
            // the enumerator advances.
            int count = VisualTreeHelper.GetChildrenCount(_item);
            for (int i = 0; i < count; i++)
                yield return VisualTreeHelper.GetChild(_item, i);
        }

        public DependencyObject Parent
        {
            get { return VisualTreeHelper.GetParent(_item); }
        }
    }
}
