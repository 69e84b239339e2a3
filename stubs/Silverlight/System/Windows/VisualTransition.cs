// Stands in for the phone's System.Windows.VisualTransition (Silverlight).
using System.Windows.Media.Animation;

namespace System.Windows
{
    public class VisualTransition : DependencyObject
    {
        public VisualTransition() { }

        public string From { get; set; }
        public string To { get; set; }
        public Duration GeneratedDuration { get; set; }
        public IEasingFunction GeneratedEasingFunction { get; set; }
        public Storyboard Storyboard { get; set; }
    }
}
