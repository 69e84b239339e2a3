using System;
using System.Reactive.Linq;
using System.Windows.Controls;
using velneNex.Umbrella.Views.Extensions;

namespace velneNex.Umbrella.Views.Behaviors
{
    /// <summary>
    /// Turns TextBox text changes into a stream of the text after each change.
    /// </summary>
    public static class TextBoxExtensions
    {
        /// <summary>
        /// Observes the text changed as a hot observable.
        /// </summary>
        /// <param name="textBox">The text box.</param>
        /// <param name="options">The options. Use default if omitted.</param>
        public static IObservable<string> ObserveTextChanged(this TextBox textBox, FrameworkElementExtensions.UiEventSubscriptionsOptions options = FrameworkElementExtensions.UiEventSubscriptionsOptions.Default)
        {
            // The text is read when the event fires, not captured from the event args.
            return
                from _ in FrameworkElementExtensions.FromEventPattern<TextChangedEventHandler, TextChangedEventArgs>(
                    h => textBox.TextChanged += h,
                    h => textBox.TextChanged -= h,
                    textBox,
                    options)
                select textBox.Text;
        }
    }
}
