// Stands in for the phone's System.Windows.Media.Animation.ColorAnimation (Silverlight): ends on To, else From.
namespace System.Windows.Media.Animation
{
    public sealed class ColorAnimation : Timeline
    {
        public static readonly DependencyProperty FromProperty = DependencyProperty.Register("From", typeof(Color?), typeof(ColorAnimation), new PropertyMetadata(null));
        public static readonly DependencyProperty ToProperty = DependencyProperty.Register("To", typeof(Color?), typeof(ColorAnimation), new PropertyMetadata(null));

        public ColorAnimation() { }

        public Color? From { get { return (Color?)GetValue(FromProperty); } set { SetValue(FromProperty, value); } }
        public Color? To { get { return (Color?)GetValue(ToProperty); } set { SetValue(ToProperty, value); } }
        public IEasingFunction EasingFunction { get; set; }

        internal override object FinalValue(object current)
        {
            if (AutoReverse) return From.HasValue ? (object)From.Value : current;
            if (To.HasValue) return To.Value;
            return From.HasValue ? (object)From.Value : DependencyProperty.UnsetValue;
        }
    }
}
