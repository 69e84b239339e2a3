using System.Windows;
#if WINDOWS_PHONE
#endif

namespace Drive.Controls.Toolkit
{
    /// <summary>
    /// Provides a turnstile transition for an element.
    /// </summary>
        public class TurnstileTransition : TransitionElement
    {
        /// <summary>
        /// Gets or sets the mode.
        /// </summary>
        /// <value>The mode.</value>
        public TurnstileTransitionMode Mode
        {
            get { return (TurnstileTransitionMode)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="Mode"/> dependency property
        /// </summary>
        public static readonly DependencyProperty ModeProperty =
             DependencyProperty.Register(
                "Mode",
                typeof(TurnstileTransitionMode),
                typeof(TurnstileTransition),
                null);

        /// <summary>
        /// Returns a turnstile transition.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns></returns>
        public override ITransition GetTransition(UIElement element)
        {
            return Transitions.Turnstile(element, Mode);
        }
    }
}
