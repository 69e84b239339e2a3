// Stands in for the phone's System.Windows.Media.Animation.Timeline (Silverlight). Nothing is drawn over time:
// a timeline that is begun reaches its end value at once, and Completed is raised on the host loop.
namespace System.Windows.Media.Animation
{
    public abstract class Timeline : DependencyObject
    {
        public static readonly DependencyProperty AutoReverseProperty = DependencyProperty.Register("AutoReverse", typeof(bool), typeof(Timeline), new PropertyMetadata(false));
        public static readonly DependencyProperty BeginTimeProperty = DependencyProperty.Register("BeginTime", typeof(TimeSpan?), typeof(Timeline), new PropertyMetadata((TimeSpan?)TimeSpan.Zero));
        public static readonly DependencyProperty DurationProperty = DependencyProperty.Register("Duration", typeof(Duration), typeof(Timeline), new PropertyMetadata(Duration.Automatic));
        public static readonly DependencyProperty FillBehaviorProperty = DependencyProperty.Register("FillBehavior", typeof(FillBehavior), typeof(Timeline), new PropertyMetadata(FillBehavior.HoldEnd));
        public static readonly DependencyProperty RepeatBehaviorProperty = DependencyProperty.Register("RepeatBehavior", typeof(RepeatBehavior), typeof(Timeline), new PropertyMetadata(new RepeatBehavior(1.0)));
        public static readonly DependencyProperty SpeedRatioProperty = DependencyProperty.Register("SpeedRatio", typeof(double), typeof(Timeline), new PropertyMetadata(1.0));

        protected Timeline() { }

        public bool AutoReverse { get { return (bool)GetValue(AutoReverseProperty); } set { SetValue(AutoReverseProperty, value); } }
        public TimeSpan? BeginTime { get { return (TimeSpan?)GetValue(BeginTimeProperty); } set { SetValue(BeginTimeProperty, value); } }
        public Duration Duration { get { return (Duration)GetValue(DurationProperty); } set { SetValue(DurationProperty, value); } }
        public FillBehavior FillBehavior { get { return (FillBehavior)GetValue(FillBehaviorProperty); } set { SetValue(FillBehaviorProperty, value); } }
        public RepeatBehavior RepeatBehavior { get { return (RepeatBehavior)GetValue(RepeatBehaviorProperty); } set { SetValue(RepeatBehaviorProperty, value); } }
        public double SpeedRatio { get { return (double)GetValue(SpeedRatioProperty); } set { SetValue(SpeedRatioProperty, value); } }

        public event EventHandler Completed;

        internal bool RunsForever { get { return RepeatBehavior == RepeatBehavior.Forever; } }

        /// <summary>The value the timeline ends on for the given current value; UnsetValue when it animates nothing.</summary>
        internal virtual object FinalValue(object current) { return DependencyProperty.UnsetValue; }

        internal void RaiseCompleted()
        {
            EventHandler handler = Completed;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
