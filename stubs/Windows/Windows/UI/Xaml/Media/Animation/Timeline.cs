// Stand-in for the phone's Windows.UI.Xaml.Media.Animation.Timeline (Windows Runtime XAML).
using System;

namespace Windows.UI.Xaml.Media.Animation
{
    public class Timeline : DependencyObject
    {
        public event EventHandler<object> Completed;

        internal void RaiseCompleted()
        {
            EventHandler<object> handler = Completed;
            if (handler != null) handler(this, null);
        }
    }
}
