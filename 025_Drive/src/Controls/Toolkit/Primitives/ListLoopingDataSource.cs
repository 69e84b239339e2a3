using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Microsoft.Phone.Controls.Primitives;

namespace Drive.Controls.Toolkit.Primitives
{
    /// <summary>
    /// A looping selector's items from a list: after the last item comes the first again.
    /// </summary>
    public class ListLoopingDataSource<T> : ILoopingSelectorDataSource
    {
        private List<T> items = new List<T>();
        private object selectedItem;

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public IEnumerable<T> Items
        {
            get { return items; }
            set { items = value == null ? new List<T>() : value.ToList(); }
        }

        public object SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (Equals(selectedItem, value))
                    return;
                object old = selectedItem;
                selectedItem = value;
                if (SelectionChanged != null)
                    SelectionChanged(this, new SelectionChangedEventArgs(new[] { old }, new[] { value }));
            }
        }

        public object GetNext(object relativeTo)
        {
            return Step(relativeTo, 1);
        }

        public object GetPrevious(object relativeTo)
        {
            return Step(relativeTo, -1);
        }

        private object Step(object relativeTo, int step)
        {
            int index = items.IndexOf((T)relativeTo);
            return index < 0 || items.Count == 0 ? default(T) : items[(index + step + items.Count) % items.Count];
        }
    }
}
