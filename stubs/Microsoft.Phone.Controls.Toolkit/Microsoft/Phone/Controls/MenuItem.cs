// Replaces the phone toolkit's Microsoft.Phone.Controls.MenuItem: an entry of a ContextMenu. A tap (the host's tap)
// raises Click and closes the menu that holds it. It shows its header.
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls
{
    public class MenuItem : ContentControl
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(MenuItem), new PropertyMetadata(null, (d, e) => ((MenuItem)d).Content = e.NewValue));

        public MenuItem()
        {
            Tap += delegate
            {
                if (!IsEnabled)
                {
                    return;
                }
                RoutedEventHandler handler = Click;
                if (handler != null)
                {
                    RoutedEventArgs args = new RoutedEventArgs();
                    args.OriginalSource = this;
                    handler(this, args);
                }
                if (Menu != null)
                {
                    Menu.IsOpen = false;
                }
            };
        }

        public event RoutedEventHandler Click;

        public object Header { get { return GetValue(HeaderProperty); } set { SetValue(HeaderProperty, value); } }

        /// <summary>The menu whose items hold this entry.</summary>
        internal ContextMenu Menu { get; set; }
    }
}
