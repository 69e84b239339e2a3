// Stand-in for the phone's Windows.UI.Xaml.Controls.UserControl (Windows Runtime XAML).
using System.Collections.Generic;

namespace Windows.UI.Xaml.Controls
{
    public class UserControl : Control
    {
        private UIElement content;

        public UIElement Content
        {
            get { return content; }
            set
            {
                FrameworkElement old = content as FrameworkElement;
                if (old != null && old.Parent == this) old.Parent = null;
                content = value;
                FrameworkElement now = value as FrameworkElement;
                if (now != null) now.Parent = this;
            }
        }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get { return content == null ? new UIElement[0] : new[] { content }; }
        }
    }
}
