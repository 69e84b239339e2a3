// Replaces the phone toolkit's Microsoft.Phone.Controls.ContextMenuService: the ContextMenu attached to an element.
// Attaching makes the element the menu's Owner, and a touch and hold on the element (the host's hold) opens the menu.
using System.Windows;

namespace Microsoft.Phone.Controls
{
    public static class ContextMenuService
    {
        public static readonly DependencyProperty ContextMenuProperty =
            DependencyProperty.RegisterAttached("ContextMenu", typeof(ContextMenu), typeof(ContextMenuService), new PropertyMetadata(null, OnContextMenuChanged));

        public static ContextMenu GetContextMenu(DependencyObject element)
        {
            return (ContextMenu)element.GetValue(ContextMenuProperty);
        }

        public static void SetContextMenu(DependencyObject element, ContextMenu value)
        {
            element.SetValue(ContextMenuProperty, value);
        }

        private static void OnContextMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ContextMenu oldMenu = e.OldValue as ContextMenu;
            if (oldMenu != null)
            {
                oldMenu.Owner = null;
            }
            ContextMenu newMenu = e.NewValue as ContextMenu;
            if (newMenu != null)
            {
                newMenu.Owner = d as FrameworkElement;
            }
        }
    }
}
