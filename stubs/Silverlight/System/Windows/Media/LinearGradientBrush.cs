// Stands in for the phone's System.Windows.Media.LinearGradientBrush (Silverlight).
namespace System.Windows.Media
{
    public sealed class LinearGradientBrush : GradientBrush
    {
        public static readonly DependencyProperty StartPointProperty = DependencyProperty.Register("StartPoint", typeof(Point), typeof(LinearGradientBrush), new PropertyMetadata(new Point(0, 0)));
        public static readonly DependencyProperty EndPointProperty = DependencyProperty.Register("EndPoint", typeof(Point), typeof(LinearGradientBrush), new PropertyMetadata(new Point(1, 1)));

        public LinearGradientBrush() { }

        public LinearGradientBrush(GradientStopCollection gradientStopCollection, double angle)
        {
            GradientStops = gradientStopCollection;
            double r = angle * Math.PI / 180.0;
            EndPoint = new Point(Math.Cos(r), Math.Sin(r));
        }

        public Point StartPoint { get { return (Point)GetValue(StartPointProperty); } set { SetValue(StartPointProperty, value); } }
        public Point EndPoint { get { return (Point)GetValue(EndPointProperty); } set { SetValue(EndPointProperty, value); } }
    }
}
