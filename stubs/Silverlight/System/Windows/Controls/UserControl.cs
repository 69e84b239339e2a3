// Stands in for the phone's System.Windows.Controls.UserControl (Silverlight): a control whose Content is its element tree.
using System.Collections.Generic;

namespace System.Windows.Controls
{
    [System.Windows.Markup.ContentProperty("Content")]
    public class UserControl : Control
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(UIElement), typeof(UserControl), new PropertyMetadata(null, OnContentPropertyChanged));

        public UserControl() { }

        public UIElement Content { get { return (UIElement)GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }

        internal override IEnumerable<UIElement> LogicalChildren
        {
            get { UIElement content = Content; if (content != null) yield return content; }
        }

        private static void OnContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UserControl control = (UserControl)d;
            control.RemoveTreeChild(e.OldValue);
            control.AddTreeChild(e.NewValue);
        }
    }
}
