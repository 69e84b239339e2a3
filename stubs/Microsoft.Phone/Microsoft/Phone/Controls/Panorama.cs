// Stands in for the phone's Microsoft.Phone.Controls.Panorama (Microsoft.Phone.dll): its sections are its
// items; DefaultItem chooses the section shown, which becomes the selection. Unlike Pivot's, its
// SelectionChanged is an EventHandler<SelectionChangedEventArgs>, and it is not raised for the section that
// the first item (or the items' changing) selects, only when another section is chosen.
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls.Primitives;

namespace Microsoft.Phone.Controls
{
    public class Panorama : TemplatedItemsControl<PanoramaItem>
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(object), typeof(Panorama), new PropertyMetadata(null));

        public static readonly DependencyProperty DefaultItemProperty =
            DependencyProperty.Register("DefaultItem", typeof(object), typeof(Panorama), new PropertyMetadata(null, OnDefaultItemChanged));

        private bool itemsChanging;

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public object Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public object DefaultItem
        {
            get { return GetValue(DefaultItemProperty); }
            set { SetValue(DefaultItemProperty, value); }
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            itemsChanging = true;
            try { base.OnItemsChanged(e); }
            finally { itemsChanging = false; }
        }

        internal override void RaiseSelectionChanged(SelectionChangedEventArgs e)
        {
            if (itemsChanging) return;
            EventHandler<SelectionChangedEventArgs> handler = SelectionChanged;
            if (handler != null) handler(this, e);
        }

        private static void OnDefaultItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Panorama panorama = (Panorama)d;
            if (e.NewValue != null && panorama.Items.IndexOf(e.NewValue) >= 0)
            {
                panorama.SelectedItem = e.NewValue;
            }
        }
    }
}
