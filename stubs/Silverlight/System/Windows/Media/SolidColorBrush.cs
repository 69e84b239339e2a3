// Stands in for the phone's System.Windows.Media.SolidColorBrush (Silverlight).
namespace System.Windows.Media
{
    public sealed class SolidColorBrush : Brush
    {
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(SolidColorBrush), new PropertyMetadata(new Color()));

        public SolidColorBrush() { }

        public SolidColorBrush(Color color) { Color = color; }

        public Color Color { get { return (Color)GetValue(ColorProperty); } set { SetValue(ColorProperty, value); } }

        public override string ToString() { return Color.ToString(); }
    }
}
