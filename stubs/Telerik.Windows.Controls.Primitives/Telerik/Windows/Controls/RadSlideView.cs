// Replaces Telerik's Telerik.Windows.Controls.RadSlideView: a list shown one item at a time; SelectedItem is the item
// shown (SelectedIndex its position), and changing it raises SelectionChanged.
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadSlideView : ItemsControl
    {
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(RadSlideView), new PropertyMetadata(null, OnSelectedItemChanged));

        public event SelectionChangedEventHandler SelectionChanged;

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>The position of the item shown; setting it slides to that item (the host's select).</summary>
        public int SelectedIndex
        {
            get { return Shown().IndexOf(SelectedItem); }
            set { SelectedItem = Shown()[value]; }
        }

        private IList Shown()
        {
            return ItemsSource != null ? new System.Collections.Generic.List<object>(System.Linq.Enumerable.Cast<object>(ItemsSource)) : (IList)Items;
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadSlideView view = (RadSlideView)d;
            SelectionChangedEventHandler handler = view.SelectionChanged;
            if (handler != null)
            {
                IList removed = e.OldValue == null ? new object[0] : new object[] { e.OldValue };
                IList added = e.NewValue == null ? new object[0] : new object[] { e.NewValue };
                handler(view, new SelectionChangedEventArgs(removed, added));
            }
        }
    }
}
