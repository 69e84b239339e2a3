// Replaces the phone toolkit's Microsoft.Phone.Controls.TransitionElement: makes the transition for an element.
using System.Windows;

namespace Microsoft.Phone.Controls
{
    public abstract class TransitionElement : DependencyObject
    {
        public abstract ITransition GetTransition(UIElement element);
    }
}
