// Stand-in for the phone's Windows.UI.Xaml.Controls.ContentControl (Windows Runtime XAML).
using System.Collections.Generic;

namespace Windows.UI.Xaml.Controls
{
    public class ContentControl : Control
    {
        private object content;

        public object Content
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
            get
            {
                UIElement element = content as UIElement;
                return element == null ? new UIElement[0] : new[] { element };
            }
        }
    }
}
