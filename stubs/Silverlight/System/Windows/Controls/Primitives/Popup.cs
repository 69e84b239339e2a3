// Stands in for the phone's System.Windows.Controls.Primitives.Popup (Silverlight): shows its Child over the page
// while IsOpen; open popups are listed for the host (OpenPopups), and the child is live (Loaded) while open.
using System;
using System.Collections.Generic;

namespace System.Windows.Controls.Primitives
{
    public sealed class Popup : FrameworkElement
    {
        public static readonly DependencyProperty ChildProperty = DependencyProperty.Register("Child", typeof(UIElement), typeof(Popup), new PropertyMetadata(null, OnChildPropertyChanged));
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(bool), typeof(Popup), new PropertyMetadata(false, OnIsOpenPropertyChanged));
        public static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(Popup), new PropertyMetadata(0.0));
        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register("VerticalOffset", typeof(double), typeof(Popup), new PropertyMetadata(0.0));

        private static readonly List<Popup> open = new List<Popup>();

        public Popup() { }

        public UIElement Child { get { return (UIElement)GetValue(ChildProperty); } set { SetValue(ChildProperty, value); } }
        public bool IsOpen { get { return (bool)GetValue(IsOpenProperty); } set { SetValue(IsOpenProperty, value); } }
        public double HorizontalOffset { get { return (double)GetValue(HorizontalOffsetProperty); } set { SetValue(HorizontalOffsetProperty, value); } }
        public double VerticalOffset { get { return (double)GetValue(VerticalOffsetProperty); } set { SetValue(VerticalOffsetProperty, value); } }

        public event EventHandler Opened;
        public event EventHandler Closed;

        /// <summary>The popups open now, oldest first (for the host to show).</summary>
        public static IList<Popup> OpenPopups { get { lock (open) return open.ToArray(); } }

        internal override IEnumerable<UIElement> TreeChildren
        {
            get { UIElement child = Child; if (child != null) yield return child; }
        }

        /// <summary>The child is loaded when the popup opens, not with the page.</summary>
        internal override bool DefersLoadOf(FrameworkElement child) { return !IsOpen; }

        private static void OnChildPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Popup popup = (Popup)d;
            popup.RemoveTreeChild(e.OldValue);
            popup.AddTreeChild(e.NewValue);
        }

        private static void OnIsOpenPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Popup popup = (Popup)d;
            FrameworkElement child = popup.Child as FrameworkElement;
            if ((bool)e.NewValue)
            {
                lock (open) open.Add(popup);
                if (child != null) child.RaiseLoaded();
                if (popup.Opened != null) popup.Opened(popup, EventArgs.Empty);
            }
            else
            {
                lock (open) open.Remove(popup);
                // the closed popup's child leaves the live tree, so it is loaded again when the popup opens again
                if (child != null) child.RaiseUnloaded();
                if (popup.Closed != null) popup.Closed(popup, EventArgs.Empty);
            }
        }
    }
}
