// Stands in for the phone's System.Windows.Controls.Primitives.RangeBase (Silverlight): Value kept between
// Minimum and Maximum, with ValueChanged. The value asked for is kept: once the range admits it, Value takes it.
namespace System.Windows.Controls.Primitives
{
    public abstract class RangeBase : Control
    {
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(RangeBase), new PropertyMetadata(0.0, OnRangeChanged));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(RangeBase), new PropertyMetadata(1.0, OnRangeChanged));
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(RangeBase), new PropertyMetadata(0.0, OnValuePropertyChanged));
        public static readonly DependencyProperty SmallChangeProperty = DependencyProperty.Register("SmallChange", typeof(double), typeof(RangeBase), new PropertyMetadata(0.1));
        public static readonly DependencyProperty LargeChangeProperty = DependencyProperty.Register("LargeChange", typeof(double), typeof(RangeBase), new PropertyMetadata(1.0));

        private bool coercing;
        private double requested;

        protected RangeBase() { }

        public double Minimum { get { return (double)GetValue(MinimumProperty); } set { SetValue(MinimumProperty, value); } }
        public double Maximum { get { return (double)GetValue(MaximumProperty); } set { SetValue(MaximumProperty, value); } }
        public double Value { get { return (double)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        public double SmallChange { get { return (double)GetValue(SmallChangeProperty); } set { SetValue(SmallChangeProperty, value); } }
        public double LargeChange { get { return (double)GetValue(LargeChangeProperty); } set { SetValue(LargeChangeProperty, value); } }

        public event RoutedPropertyChangedEventHandler<double> ValueChanged;

        protected virtual void OnMinimumChanged(double oldMinimum, double newMinimum) { }
        protected virtual void OnMaximumChanged(double oldMaximum, double newMaximum) { }

        protected virtual void OnValueChanged(double oldValue, double newValue)
        {
            RoutedPropertyChangedEventHandler<double> handler = ValueChanged;
            if (handler != null) handler(this, new RoutedPropertyChangedEventArgs<double>(oldValue, newValue));
        }

        private void Coerce()
        {
            if (coercing) return;
            coercing = true;
            try
            {
                double value = Value;
                if (Maximum < Minimum) Maximum = Minimum;
                if (requested != value && requested >= Minimum && requested <= Maximum) Value = requested;
                else if (value < Minimum) Value = Minimum;
                else if (value > Maximum) Value = Maximum;
            }
            finally { coercing = false; }
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RangeBase range = (RangeBase)d;
            if (e.Property == MinimumProperty) range.OnMinimumChanged((double)e.OldValue, (double)e.NewValue);
            else range.OnMaximumChanged((double)e.OldValue, (double)e.NewValue);
            range.Coerce();
        }

        private static void OnValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RangeBase range = (RangeBase)d;
            if (!range.coercing) range.requested = (double)e.NewValue;
            range.Coerce();
            double newValue = range.Value;
            if (newValue == (double)e.NewValue) range.OnValueChanged((double)e.OldValue, newValue);
        }
    }
}
