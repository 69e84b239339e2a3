// Stands in for the phone's System.Windows.Media.GradientStop (Silverlight).
namespace System.Windows.Media
{
    public sealed class GradientStop : DependencyObject
    {
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(GradientStop), new PropertyMetadata(new Color()));
        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register("Offset", typeof(double), typeof(GradientStop), new PropertyMetadata(0.0));

        public Color Color { get { return (Color)GetValue(ColorProperty); } set { SetValue(ColorProperty, value); } }
        public double Offset { get { return (double)GetValue(OffsetProperty); } set { SetValue(OffsetProperty, value); } }
    }
}
