// Stands in for the phone's Microsoft.Phone.Controls.Panorama (Microsoft.Phone.dll): its sections are its
// items; DefaultItem chooses the section shown, which becomes the selection. Unlike Pivot's, its
// SelectionChanged is an EventHandler<SelectionChangedEventArgs>.
using System;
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

        internal override void RaiseSelectionChanged(SelectionChangedEventArgs e)
        {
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
