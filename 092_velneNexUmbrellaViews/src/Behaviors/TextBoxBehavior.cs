/*
 * Attached to a TextBox, this behavior reacts to the Enter key by running the command stored in
 * TextBoxEx's EnterCommand with the box's current text, then moving focus to the control set in
 * NextControl, scrolling it into view first. Separately, each burst of typing is throttled by
 * AutoUpdateBindingDelay and then pushed to the source of the Text binding on the dispatcher. Both
 * event subscriptions are collected in one CompositeDisposable returned from Attach, so disposing
 * it removes both handlers together.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Logging;
using velneNex.Umbrella.Views.Extensions;

namespace velneNex.Umbrella.Views.Behaviors
{
    public class TextBoxBehavior : AutoDisposableLoadBehaviorBase<TextBox>
    {
        public static readonly DependencyProperty NextControlProperty = DependencyProperty.RegisterAttached(
            "NextControl",
            typeof (Control),
            typeof (TextBoxBehavior),
            null);

        public static readonly DependencyProperty NextControlScrollViewerProperty = DependencyProperty.RegisterAttached(
            "NextControlScrollViewer",
            typeof (ScrollViewer),
            typeof (TextBoxBehavior),
            null);

        public TextBoxBehavior()
        {
            // With the 250 ms default, keystrokes arriving 100 ms apart produce one source update,
            // 250 ms after the last key.
            AutoUpdateBindingDelay = TimeSpan.FromMilliseconds(250);
            // On by default, so Enter drops keyboard focus even when no EnterCommand is set.
            IsAutoLostFocusEnabled = true;
        }

        /// <summary>
        /// Read once, when Attach builds the throttled subscription, so later changes do not affect
        /// an already attached box.
        /// </summary>
        public TimeSpan AutoUpdateBindingDelay { get; set; }

        /// <summary>
        /// Off by default; when on, the text is cleared only after the command actually executes.
        /// </summary>
        public bool IsClearOnSubmitEnabled { get; set; }
        public bool IsAutoLostFocusEnabled { get; set; }

        protected override IDisposable Attach()
        {
            var subscription = new System.Reactive.Disposables.CompositeDisposable();

            // The command runs before focus moves, so it sees the text while this box still holds
            // focus; null args and any key other than Enter are ignored.
            Observable.FromEventPattern<KeyEventHandler, KeyEventArgs>(h => new KeyEventHandler(h),
                h => AssociatedObject.KeyUp += h,
                h => AssociatedObject.KeyUp -= h)
                .Select(args => args.EventArgs)
                .Where(args => args != null && args.Key == Key.Enter)
                .Subscribe(args =>
                {
                    ExecuteCommand();
                    FocusNextControl();
                })
                .DisposeWith(subscription);

            // Throttle emits on a timer thread, so ObserveOnDispatcher brings the update back to
            // the UI thread before the binding expression is touched.
            Observable
                .FromEventPattern<TextChangedEventHandler, TextChangedEventArgs>(
                    h => new TextChangedEventHandler(h),
                    h => AssociatedObject.TextChanged += h,
                    h => AssociatedObject.TextChanged -= h)
                .Throttle(AutoUpdateBindingDelay)
                .ObserveOnDispatcher()
                .Subscribe(_ => UpdateBinding())
                .DisposeWith(subscription);

            return subscription;
        }

        /// <summary>
        /// Does nothing when Text has no binding, so the behavior also works on unbound boxes.
        /// </summary>
        void UpdateBinding()
        {
            var binding = AssociatedObject.GetBindingExpression(TextBox.TextProperty);
            if (binding != null)
            {
                binding.UpdateSource();
            }
        }

        void ExecuteCommand()
        {
            var command = TextBoxEx.GetEnterCommand(AssociatedObject);
            string commandParameter = AssociatedObject.Text;

            if (command != null)
            {
                // Pushes the text to the source immediately, ahead of the throttled update, so
                // CanExecute and Execute see the latest bound value.
                UpdateBinding();

                // When CanExecute returns false the text is kept and focus stays; FocusNextControl
                // still runs afterwards.
                if (command.CanExecute(commandParameter))
                {
                    command.Execute(commandParameter);
                    if (IsClearOnSubmitEnabled)
                    {
                        // Clearing raises TextChanged, so the throttled path later also pushes the
                        // empty string to the source.
                        AssociatedObject.Text = string.Empty;   
                    }
                    if (IsAutoLostFocusEnabled)
                    {
                              // this approach of temporarily disabling, then enabling the HWB seems to be necessary in order to get it to hide automatically
                              AssociatedObject.IsEnabled = false;
                              AssociatedObject.IsEnabled = true; 
                    }
                }
            }  
            else if (IsAutoLostFocusEnabled)
            {
                // this approach of temporarily disabling, then enabling the HWB seems to be necessary in order to get it to hide automatically
                AssociatedObject.IsEnabled = false;
                AssociatedObject.IsEnabled = true;  
            }
        }

        void FocusNextControl()
        {
            Control nextControl = GetNextControl(AssociatedObject);
            if (nextControl != null)
            {
                // An explicitly set NextControlScrollViewer takes precedence; otherwise the
                // nearest ScrollViewer ancestor of the next control is used.
                ScrollViewer scrollViewer = GetNextControlScrollViewer(AssociatedObject) ??
                                            nextControl.FindFirstParent<ScrollViewer>(true);
                if (scrollViewer != null)
                {
                    scrollViewer.ScrollIntoView(nextControl);
                }

                // Scrolling happens before Focus so the target is already visible when it receives
                // focus.
                nextControl.Focus();
            }
        }

        public static Control GetNextControl(TextBox obj)
        {
            // Returns null when nothing is set or the stored value is not a Control.
            return obj.GetValue(NextControlProperty) as Control;
        }

        public static void SetNextControl(TextBox obj, Control value)
        {
            obj.SetValue(NextControlProperty, value);
        }

        public static ScrollViewer GetNextControlScrollViewer(TextBox obj)
        {
            return obj.GetValue(NextControlScrollViewerProperty) as ScrollViewer;
        }

        public static void SetNextControlScrollViewer(TextBox obj, ScrollViewer value)
        {
            obj.SetValue(NextControlScrollViewerProperty, value);
        }
    }
}
