// Stands in for the phone's System.Windows.Media.Animation.DoubleAnimation (Silverlight): ends on To, else From + By.
namespace System.Windows.Media.Animation
{
    public sealed class DoubleAnimation : Timeline
    {
        public static readonly DependencyProperty FromProperty = DependencyProperty.Register("From", typeof(double?), typeof(DoubleAnimation), new PropertyMetadata(null));
        public static readonly DependencyProperty ToProperty = DependencyProperty.Register("To", typeof(double?), typeof(DoubleAnimation), new PropertyMetadata(null));
        public static readonly DependencyProperty ByProperty = DependencyProperty.Register("By", typeof(double?), typeof(DoubleAnimation), new PropertyMetadata(null));
        public static readonly DependencyProperty EasingFunctionProperty = DependencyProperty.Register("EasingFunction", typeof(IEasingFunction), typeof(DoubleAnimation), new PropertyMetadata(null));

        public DoubleAnimation() { }

        public double? From { get { return (double?)GetValue(FromProperty); } set { SetValue(FromProperty, value); } }
        public double? To { get { return (double?)GetValue(ToProperty); } set { SetValue(ToProperty, value); } }
        public double? By { get { return (double?)GetValue(ByProperty); } set { SetValue(ByProperty, value); } }
        public IEasingFunction EasingFunction { get { return (IEasingFunction)GetValue(EasingFunctionProperty); } set { SetValue(EasingFunctionProperty, value); } }

        internal override object FinalValue(object current)
        {
            if (AutoReverse) return From.HasValue ? From.Value : current;
            if (To.HasValue) return To.Value;
            double start = From.HasValue ? From.Value : (current is double ? (double)current : 0.0);
            if (By.HasValue) return start + By.Value;
            return From.HasValue ? (object)From.Value : DependencyProperty.UnsetValue;
        }
    }
}
