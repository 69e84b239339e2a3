// Stands in for the phone's System.Windows.Controls.ProgressBar (Silverlight).
namespace System.Windows.Controls
{
    public class ProgressBar : System.Windows.Controls.Primitives.RangeBase
    {
        public static readonly DependencyProperty IsIndeterminateProperty = DependencyProperty.Register("IsIndeterminate", typeof(bool), typeof(ProgressBar), new PropertyMetadata(false));

        public ProgressBar() { Maximum = 100.0; }

        public bool IsIndeterminate { get { return (bool)GetValue(IsIndeterminateProperty); } set { SetValue(IsIndeterminateProperty, value); } }
    }
}
