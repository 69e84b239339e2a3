// Stands in for the phone's System.Windows.VisualState (Silverlight).
using System.Windows.Media.Animation;

namespace System.Windows
{
    public sealed class VisualState : DependencyObject
    {
        public VisualState() { }

        public string Name { get; set; }
        public Storyboard Storyboard { get; set; }
    }
}
