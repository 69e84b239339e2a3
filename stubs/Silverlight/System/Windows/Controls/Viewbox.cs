// Stands in for the phone's System.Windows.Controls.Viewbox (Silverlight): scales its one Child (nothing is drawn).
using System.Collections.Generic;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public sealed class Viewbox : FrameworkElement
    {
        public static readonly DependencyProperty ChildProperty = DependencyProperty.Register("Child", typeof(UIElement), typeof(Viewbox), new PropertyMetadata(null, OnChildChanged));
        public static readonly DependencyProperty StretchProperty = DependencyProperty.Register("Stretch", typeof(Stretch), typeof(Viewbox), new PropertyMetadata(Stretch.Uniform));
        public static readonly DependencyProperty StretchDirectionProperty = DependencyProperty.Register("StretchDirection", typeof(StretchDirection), typeof(Viewbox), new PropertyMetadata(StretchDirection.Both));

        public Viewbox() { }

        public UIElement Child { get { return (UIElement)GetValue(ChildProperty); } set { SetValue(ChildProperty, value); } }
        public Stretch Stretch { get { return (Stretch)GetValue(StretchProperty); } set { SetValue(StretchProperty, value); } }
        public StretchDirection StretchDirection { get { return (StretchDirection)GetValue(StretchDirectionProperty); } set { SetValue(StretchDirectionProperty, value); } }

        internal override IEnumerable<UIElement> TreeChildren
        {
            get { UIElement child = Child; if (child != null) yield return child; }
        }

        private static void OnChildChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Viewbox box = (Viewbox)d;
            box.RemoveTreeChild(e.OldValue);
            box.AddTreeChild(e.NewValue);
        }
    }
}
