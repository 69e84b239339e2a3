// Stands in for the phone's System.Windows.Controls.Panel (Silverlight): holds Children.
using System.Collections.Generic;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public abstract class Panel : FrameworkElement
    {
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Panel), new PropertyMetadata(null));

        private readonly UIElementCollection children;

        protected Panel() { children = new UIElementCollection(this); }

        public UIElementCollection Children { get { return children; } }

        public Brush Background { get { return (Brush)GetValue(BackgroundProperty); } set { SetValue(BackgroundProperty, value); } }

        public bool IsItemsHost { get; internal set; }

        internal override IEnumerable<UIElement> TreeChildren { get { return children; } }
    }
}
