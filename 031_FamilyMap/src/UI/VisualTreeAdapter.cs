/*
 * Exposes a WPF element's visual-tree children and parent through ILinqTree, querying
 * VisualTreeHelper afresh on every call instead of caching anything.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace FamilyMap.UI
{
    public class VisualTreeAdapter : ILinqTree<DependencyObject>
    {
        private DependencyObject _item;
        public VisualTreeAdapter(DependencyObject item)
        {
            _item = item;
        }

        #region ILinqTree<DependencyObject> Members

        /// <summary>
        /// Runs lazily: nothing is read until enumeration starts, and the child count is taken at
        /// that moment.
        /// </summary>
        public IEnumerable<DependencyObject> Children()
        {
            int count = VisualTreeHelper.GetChildrenCount(_item);

            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(_item, i);
                yield return child;
            }
        }

        /// <summary>
        /// Null at the root of the visual tree.
        /// </summary>
        public DependencyObject Parent
        {
            get { return VisualTreeHelper.GetParent(_item); }
        }

        #endregion
    }
}
