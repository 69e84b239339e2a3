/*
 * Wraps a single commute as a button-based list entry whose template supplies a context menu with
 * edit and delete items. Title, subtitle and a visibility flag are dependency properties that the
 * template can bind to, while the numeric id is a plain property. When the template is applied,
 * the item finds the menu parts by name and hooks their clicks and the menu's opening. Each of
 * those is re-raised through this item's own EditClick, DeleteClick and MenuOpened events. Callers
 * must therefore subscribe before the menu is used, and the context-menu flag works only after the
 * template has been applied.
 */
namespace Drive.Controls
{
    using Drive.Controls.Interfaces;
    using Drive.Controls.Toolkit;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    public class CommuteListBoxItem : Button, ICommuteListBoxItem
    {
        /// <summary>
        /// Registered once in the static constructor with null metadata, so the default is the type
        /// default: null for both strings and Visibility.Visible for the visibility value.
        /// </summary>
        public static readonly DependencyProperty CommuteTitleProperty;
        public static readonly DependencyProperty CommuteSubtitleProperty;
        public static readonly DependencyProperty StartsFromCurrentPositionVisibilityProperty;
        /// <summary>
        /// Backing delegate for EditClick; it is null until the first subscriber is added.
        /// </summary>
        private EventHandler<RoutedEventArgs> editClick;
        private EventHandler<RoutedEventArgs> deleteClick;
        private EventHandler<RoutedEventArgs> menuOpened;
        /// <summary>
        /// Set only in OnApplyTemplate; it stays null until the template has been applied.
        /// </summary>
        private global::Drive.Controls.Toolkit.ContextMenu menu;

        static CommuteListBoxItem()
        {
            Type forType = typeof(CommuteListBoxItem);
            CommuteTitleProperty = DependencyProperty.Register("CommuteTitle", typeof(string), forType, null);
            CommuteSubtitleProperty = DependencyProperty.Register("CommuteSubtitle", typeof(string), forType, null);
            StartsFromCurrentPositionVisibilityProperty = DependencyProperty.Register("StartsFromCurrentPosition", typeof(Visibility), forType, null);
        }

        /// <summary>
        /// Explicit interface event that forwards subscriptions to the inherited Button.Click, so
        /// interface callers and direct callers share one invocation list.
        /// </summary>
        event RoutedEventHandler ICommuteListBoxItem.Click
        {
            add
            {
                base.Click += value;
            }
            remove
            {
                base.Click -= value;
            }
        }
        
        /// <summary>
        /// Forwards to the inherited Tap event in the same way as Click.
        /// </summary>
        event EventHandler<GestureEventArgs> ICommuteListBoxItem.Tap
        {
            add
            {
                base.Tap += value;
            }
            remove
            {
                base.Tap -= value;
            }
        }
        
        /// <summary>
        /// Lock-free subscription: read the current list, build a combined copy, and swap it in
        /// only if the field still holds what was read. Otherwise retry with the value the swap
        /// returned, so concurrent adds are not lost.
        /// </summary>
        public event EventHandler<RoutedEventArgs> EditClick
        {
            add
            {
                EventHandler<RoutedEventArgs> original;
                EventHandler<RoutedEventArgs> eventHandler = this.editClick;
                do
                {
                    original = eventHandler;
                    EventHandler<RoutedEventArgs> updated = (EventHandler<RoutedEventArgs>)System.Delegate.Combine(original, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler<RoutedEventArgs>>(ref this.editClick, updated, original);
                }
                while (eventHandler != original);
            }
            // Same compare-and-swap loop using Delegate.Remove; removing a handler that is not
            // subscribed leaves the list unchanged.
            remove
            {
                EventHandler<RoutedEventArgs> original;
                EventHandler<RoutedEventArgs> eventHandler = this.editClick;
                do
                {
                    original = eventHandler;
                    EventHandler<RoutedEventArgs> updated = (EventHandler<RoutedEventArgs>)System.Delegate.Remove(original, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler<RoutedEventArgs>>(ref this.editClick, updated, original);
                }
                while (eventHandler != original);
            }
        }
        
        /// <summary>
        /// Same lock-free add and remove pattern as EditClick, over the deleteClick field.
        /// </summary>
        public event EventHandler<RoutedEventArgs> DeleteClick
        {
            add
            {
                EventHandler<RoutedEventArgs> original;
                EventHandler<RoutedEventArgs> eventHandler = this.deleteClick;
                do
                {
                    original = eventHandler;
                    EventHandler<RoutedEventArgs> updated = (EventHandler<RoutedEventArgs>)System.Delegate.Combine(original, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler<RoutedEventArgs>>(ref this.deleteClick, updated, original);
                }
                while (eventHandler != original);
            }
            remove
            {
                EventHandler<RoutedEventArgs> original;
                EventHandler<RoutedEventArgs> eventHandler = this.deleteClick;
                do
                {
                    original = eventHandler;
                    EventHandler<RoutedEventArgs> updated = (EventHandler<RoutedEventArgs>)System.Delegate.Remove(original, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler<RoutedEventArgs>>(ref this.deleteClick, updated, original);
                }
                while (eventHandler != original);
            }
        }

        /// <summary>
        /// Same lock-free add and remove pattern, over the menuOpened field.
        /// </summary>
        public event EventHandler<RoutedEventArgs> MenuOpened
        {
            add
            {
                EventHandler<RoutedEventArgs> original;
                EventHandler<RoutedEventArgs> eventHandler = this.menuOpened;
                do
                {
                    original = eventHandler;
                    EventHandler<RoutedEventArgs> updated = (EventHandler<RoutedEventArgs>)System.Delegate.Combine(original, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler<RoutedEventArgs>>(ref this.menuOpened, updated, original);
                }
                while (eventHandler != original);
            }
            remove
            {
                EventHandler<RoutedEventArgs> original;
                EventHandler<RoutedEventArgs> eventHandler = this.menuOpened;
                do
                {
                    original = eventHandler;
                    EventHandler<RoutedEventArgs> updated = (EventHandler<RoutedEventArgs>)System.Delegate.Remove(original, value);
                    eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler<RoutedEventArgs>>(ref this.menuOpened, updated, original);
                }
                while (eventHandler != original);
            }
        }
        
        public string CommuteTitle
        {
            get
            {
                return (string)base.GetValue(CommuteTitleProperty);
            }
            set
            {
                base.SetValue(CommuteTitleProperty, value);
            }
        }
        
        public string CommuteSubtitle
        {
            get
            {
                return (string)base.GetValue(CommuteSubtitleProperty);
            }
            set
            {
                base.SetValue(CommuteSubtitleProperty, value);
            }
        }

        /// <summary>
        /// Ordinary CLR property, so unlike the title and subtitle it cannot be the target of a
        /// binding.
        /// </summary>
        public uint CommuteId { get; set; }

        public Visibility StartsFromCurrentPositionVisibility
        {
            get
            {
                return (Visibility)base.GetValue(StartsFromCurrentPositionVisibilityProperty);
            }
            set
            {
                base.SetValue(StartsFromCurrentPositionVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Reads and writes the template's context menu directly, so it requires OnApplyTemplate to
        /// have run; before that, menu is null.
        /// </summary>
        public bool IsContexMenuOpen
        {
            get
            {
                return this.menu.IsOpen;
            }
            set
            {
                this.menu.IsOpen = value;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template must contain parts named Menu, EditMenuItem and DeleteMenuItem of these
            // exact types, because the handlers below are attached without null checks.
            this.menu = (base.GetTemplateChild("Menu") as global::Drive.Controls.Toolkit.ContextMenu);
            global::Drive.Controls.Toolkit.MenuItem child = (base.GetTemplateChild("EditMenuItem") as global::Drive.Controls.Toolkit.MenuItem);
            global::Drive.Controls.Toolkit.MenuItem item = (base.GetTemplateChild("DeleteMenuItem") as global::Drive.Controls.Toolkit.MenuItem);
            child.Click += new RoutedEventHandler(this.OnEditClicked);
            item.Click += new RoutedEventHandler(this.OnDeleteClicked);
            this.menu.Opened += new RoutedEventHandler(this.OnMenuOpened);
        }
        
        public CommuteListBoxItem()
        {
            // Points style lookup at this type, so the control uses its own default template,
            // which supplies the named menu parts, rather than the plain Button one.
            base.DefaultStyleKey = typeof(CommuteListBoxItem);
        }
        
        /// <summary>
        /// Re-raises the menu item's click with this list item as sender, so subscribers know which
        /// commute was chosen.
        /// </summary>
        private void OnEditClicked(object sender, RoutedEventArgs e)
        {
            if (this.editClick != null)
            {
                this.editClick(this, e);
            }
        }
        
        private void OnDeleteClicked(object sender, RoutedEventArgs e)
        {
            if (this.deleteClick != null)
            {
                this.deleteClick(this, e);
            }
        }
        
        /// <summary>
        /// Unlike the edit and delete handlers, this passes on the menu as sender rather than this
        /// item.
        /// </summary>
        private void OnMenuOpened(object sender, RoutedEventArgs e)
        {
            if (this.menuOpened != null)
            {
                this.menuOpened(sender, e);
            }
        }
    }
}
