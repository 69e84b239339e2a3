// Replaces the phone toolkit's Microsoft.Phone.Controls.ContextMenu: a menu of MenuItems attached to an element (its
// Owner) through ContextMenuService. A touch and hold on the owner (the host's hold) opens it; IsOpen opens and closes
// it, and opening is recorded for the host with the items' headers. Open, it is shown in a popup (as the toolkit's is),
// where the host's tap finds its items by their headers.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Microsoft.Phone.Controls
{
    public class ContextMenu : ItemsControl
    {
        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register("IsOpen", typeof(bool), typeof(ContextMenu), new PropertyMetadata(false, OnIsOpenChanged));

        private FrameworkElement owner;
        private Popup popup;

        public bool IsOpen { get { return (bool)GetValue(IsOpenProperty); } set { SetValue(IsOpenProperty, value); } }

        public event RoutedEventHandler Opened;

        /// <summary>The element the menu is attached to.</summary>
        public FrameworkElement Owner
        {
            get
            {
                return owner;
            }
            internal set
            {
                if (owner != null)
                {
                    owner.Hold -= OnOwnerHold;
                }
                owner = value;
                if (owner != null)
                {
                    owner.Hold += OnOwnerHold;
                }
            }
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            foreach (object item in Items)
            {
                MenuItem menuItem = item as MenuItem;
                if (menuItem != null)
                {
                    menuItem.Menu = this;
                }
            }
        }

        private void OnOwnerHold(object sender, System.Windows.Input.GestureEventArgs e)
        {
            IsOpen = true;
        }

        private static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ContextMenu menu = (ContextMenu)d;
            if (!(bool)e.NewValue)
            {
                if (menu.popup != null)
                {
                    menu.popup.IsOpen = false;
                }
                return;
            }
            // As the toolkit's menu does, it shows its owner's data.
            if (menu.owner != null)
            {
                menu.DataContext = menu.owner.DataContext;
            }
            List<string> headers = new List<string>();
            foreach (object item in menu.Items)
            {
                MenuItem menuItem = item as MenuItem;
                headers.Add(menuItem != null ? string.Concat(menuItem.Header) : string.Concat(item));
            }
            PhoneHostRuntime.HostRecords.Add("contextmenu", string.Join(" | ", headers));
            if (menu.popup == null)
            {
                menu.popup = new Popup { Child = menu };
            }
            menu.popup.IsOpen = true;
            if (menu.Opened != null) menu.Opened(menu, new RoutedEventArgs());
        }
    }
}
