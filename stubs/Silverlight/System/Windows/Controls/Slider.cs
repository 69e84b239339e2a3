// Stands in for the phone's System.Windows.Controls.Slider (Silverlight).
namespace System.Windows.Controls
{
    public class Slider : System.Windows.Controls.Primitives.RangeBase
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(Slider), new PropertyMetadata(Orientation.Horizontal));
        public static readonly DependencyProperty IsDirectionReversedProperty = DependencyProperty.Register("IsDirectionReversed", typeof(bool), typeof(Slider), new PropertyMetadata(false));

        public Slider() { Maximum = 10.0; }

        public Orientation Orientation { get { return (Orientation)GetValue(OrientationProperty); } set { SetValue(OrientationProperty, value); } }
        public bool IsDirectionReversed { get { return (bool)GetValue(IsDirectionReversedProperty); } set { SetValue(IsDirectionReversedProperty, value); } }
    }
}
