// Replaces the phone toolkit's Microsoft.Phone.Controls.PerformanceProgressBar: a progress bar shown while IsIndeterminate.
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls
{
    public class PerformanceProgressBar : ProgressBar
    {
        public static readonly DependencyProperty IsIndeterminateProperty =
            DependencyProperty.Register("IsIndeterminate", typeof(bool), typeof(PerformanceProgressBar), new PropertyMetadata(false));

        public bool IsIndeterminate
        {
            get { return (bool)GetValue(IsIndeterminateProperty); }
            set { SetValue(IsIndeterminateProperty, value); }
        }
    }
}
