// Stand-in for the phone's Windows.UI.Xaml.Controls.Panel (Windows Runtime XAML).
using System.Collections.Generic;
using Windows.UI.Xaml.Media;

namespace Windows.UI.Xaml.Controls
{
    public class Panel : FrameworkElement
    {
        private readonly UIElementCollection children;

        public Panel()
        {
            children = new UIElementCollection(this);
        }

        public UIElementCollection Children
        {
            get { return children; }
        }

        public Brush Background { get; set; }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get { return children; }
        }
    }
}
