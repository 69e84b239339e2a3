// Replaces the phone toolkit's Microsoft.Phone.Controls.SlideTransition: its transition runs at once (nothing is drawn).
using System.Windows;

namespace Microsoft.Phone.Controls
{
    public class SlideTransition : TransitionElement
    {
        public static readonly DependencyProperty ModeProperty =
            DependencyProperty.Register("Mode", typeof(SlideTransitionMode), typeof(SlideTransition), null);

        public SlideTransitionMode Mode
        {
            get { return (SlideTransitionMode)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        public override ITransition GetTransition(UIElement element)
        {
            return new ImmediateTransition();
        }
    }
}
