/*
 * Offers attached properties that copy a TextBox's text into a bindable Text property while the
 * user types. Setting IsEnabled to true subscribes to text changes, drops repeated values and
 * throttles them by 100 ms on the dispatcher before writing into Text, from where a two-way
 * binding carries the value to its source. The live subscription is kept in the Subscription
 * attached property, so each change to IsEnabled first disposes the previous one. Values arriving
 * from the source go through OnTextChanged into the box's own Text.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Logging;

namespace velneNex.Umbrella.Views.Behaviors
{
    /// <summary>
    /// Provides Silverlight textbox real time binding, in a way that is similar to WPF.
    /// The events are throttled.
    /// </summary>
    /// <example>
    ///     <TextBox behaviors:TextBoxEditBehavior.Text="{Binding UserName, Mode=TwoWay}" />
    /// </example>
    public class TextBoxEditBehavior
    {
        /// <summary>
        /// Used only to log errors from the text subscription.
        /// </summary>
        static readonly ILog _log = LogManager.GetLogger<TextBoxEditBehavior>();
        public static readonly DependencyProperty SubscriptionProperty =
            DependencyProperty.RegisterAttached(
                "Subscription",
                typeof (IDisposable),
                typeof (TextBoxEditBehavior),
                new PropertyMetadata(null));

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.RegisterAttached(
                "Text",
                typeof (string),
                typeof (TextBoxEditBehavior),
                new PropertyMetadata(
                    null,
                    OnTextChanged));

        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached(
                "IsEnabled",
                typeof (bool),
                typeof (TextBoxEditBehavior),
                new PropertyMetadata(false, OnIsEnabledChanged));

        /// <summary>
        /// A null value is ignored, so the box keeps whatever text it already shows.
        /// </summary>
        static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var text = (string) e.NewValue;
            if (text != null)
            {
                var textBox = (TextBox) d;
                textBox.Text = text;
            }
        }

        public static string GetText(TextBox textBox)
        {
            return (string) textBox.GetValue(TextProperty);
        }

        public static void SetText(TextBox textBox, string value)
        {
            textBox.SetValue(TextProperty, value);
        }

        static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            var textBox = (TextBox) d;

            // Disposing before resubscribing means switching IsEnabled off ends the sync and
            // switching it on again never leaves two subscriptions running.
            var curSubscription = textBox.GetValue(SubscriptionProperty) as IDisposable;
            curSubscription.SafeDispose();

            if ((bool) args.NewValue)
            {
                // Typing "a" then "ab" within 100 ms results in a single write of "ab"; an error
                // ends the subscription after being logged.
                textBox.SetValue(
                    SubscriptionProperty,
                    textBox
                        .ObserveTextChanged()
                        .DistinctUntilChanged()
                        .Throttle(TimeSpan.FromMilliseconds(100), DispatcherScheduler.Current)
                        .Subscribe(
                            value => textBox.SetValue(TextProperty, value),
                            e => _log.Error("View to view model subscription failed", e)));
            }
        }

        public static bool GetIsEnabled(TextBox textBox)
        {
            return (bool) textBox.GetValue(IsEnabledProperty);
        }

        public static void SetIsEnabled(TextBox textBox, bool value)
        {
            textBox.SetValue(IsEnabledProperty, value);
        }
    }
}
