/*
 * Shows a running count of error-level log events in a popup placed near the lower right of the
 * current page. Open hosts the control in a popup. After the first Loaded event, Open repositions
 * the popup whenever the frame navigates, the current page resizes, or this control first gets a
 * height. Logged errors are marshalled to the dispatcher, which increments the counter and reveals
 * the indicator on the first one. Unloading disposes the subscriptions that Open created.
 */
using Microsoft.Phone.Controls;

using System;
using System.Globalization;
using System.IO.IsolatedStorage;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Navigation;
using System.Windows.Threading;

using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Logging;

namespace velneNex.Umbrella.Phone.Utilities.Diagnostics
{
    /// <summary>
    /// Visual output UserControl for logging exceptions.
    /// </summary>
    public sealed partial class ExceptionCounterLogger : UserControl, ILogger
    {
        private ulong _counter;
        private readonly Popup _popup = new Popup();
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        /// <summary>
        /// Creates a new <see cref="ExceptionCounterLogger"/> instance.
        /// </summary>
        public ExceptionCounterLogger()
        {
            InitializeComponent();

            // Unloading disposes every subscription that Open placed in the composite.
            Unloaded += (snd, evt) => _disposables.Dispose();
        }

        /// <summary>
        /// Prepare content to be logged on phone.
        /// </summary>
        /// <returns>The ExceptionCounterLogger instance.</returns>
        public static ExceptionCounterLogger CreateExceptionCounterLogger()
        {
            return new ExceptionCounterLogger();
        }

        /// <summary>
        /// Adds the ExceptionCounterLogger to UI.
        /// </summary>
        public void Open()
        {
            _popup.Child = this;
            _popup.IsOpen = true;
            // Take(1) means the positioning pipeline is built once, on the first Loaded event
            // after Open.
            Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>(h => Loaded += h, h => Loaded -= h).Take(1)
                      .Subscribe(_ =>
                      {
                          var frame = Application.Current.RootVisual as PhoneApplicationFrame;
                          // navigated fires on every frame navigation. It starts a new size watch
                          // for the new page and, through TakeUntil, ends the watch on the
                          // previous page.
                          var navigated = Observable.FromEventPattern<NavigatedEventHandler, NavigationEventArgs>(h => frame.Navigated += h, h => frame.Navigated -= h)
                                                    .SelectUnit();

                          // Because resized is merged again for each navigation, each navigation
                          // also waits for the first size change of this control that has a
                          // non-zero height.
                          var resized = Observable.FromEventPattern<SizeChangedEventHandler, SizeChangedEventArgs>(h => SizeChanged += h, h => SizeChanged -= h)
                                                  .Where(__ => ActualHeight > 0).Take(1);

                          navigated.SelectMany(__ =>
                          {
                              // The page is held through a weak reference, so this pipeline does
                              // not keep a page alive after navigating away from it.
                              var content = new WeakReference(frame.Content);
                              return Observable.FromEventPattern<SizeChangedEventHandler, SizeChangedEventArgs>(h => content.Target.Maybe<FrameworkElement>(f => f.SizeChanged += h), h => content.Target.Maybe<FrameworkElement>(f => f.SizeChanged -= h))
                                               .TakeUntil(navigated)
                                               .Merge(resized, Scheduler.CurrentThread)
                                               .Select(___ => content);
                          })
                          .Subscribe(feRef =>
                          {
                              FrameworkElement fe = feRef.Target as FrameworkElement;

                              // These offsets put the control's bottom-right corner 72 pixels
                              // above the page's bottom-right corner. For example, a 480x800 page
                              // and a 100x40 control give offsets of 380 and 688.
                              var left = fe.ActualWidth - ActualWidth;
                              var bottom = fe.ActualHeight - ActualHeight;

                              _popup.HorizontalOffset = left;
                              _popup.VerticalOffset = bottom - 72;
                          },
                             ex => this.Log().Error(ex))
                          .DisposeWith(_disposables);
                      },
                         ex => this.Log().ErrorFormat(ex))
                      .DisposeWith(_disposables);
        }

        void ILogger.Log(LoggingEvent loggingEvent)
        {
            if (loggingEvent.Level == LogLevel.Error)
            {
                Dispatcher.BeginInvoke(() =>
                {
                    // The counter is read and written only inside this dispatcher callback, and
                    // the indicator is revealed only when the first error arrives.
                    if (_counter == 0)
                        Indicator.Visibility = Visibility.Visible;

                    ++_counter;
                    Count.Text = _counter.ToString(CultureInfo.InvariantCulture);
                });
            }
        }

        LogLevel ILogger.LogLevel
        {
            get { return LogLevel.Error; }
        }

        string ILogger.Name
        {
            get { return "VisualExceptionCounterLogger"; }
        }
    }
}
