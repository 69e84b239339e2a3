using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Presentation.Light
{
    /// <summary>
    /// Turns an element's Loaded and Unloaded events into a single true/false state stream held on
    /// the dispatcher scheduler.
    /// </summary>
    public class GenericView : IView
    {
        /// <summary>
        /// Held weakly so this wrapper does not keep the element alive; once it is collected
        /// Control returns null and Resources yields its default.
        /// </summary>
        private readonly WeakReference _control;
        private readonly IScheduler _dispatcher;
        private readonly ISubject<bool> _loadedState;

        /// <summary>
        /// Initializes a new <see cref="GenericView"/> instance.
        /// </summary>
        /// <param name="control">The associated control.</param>
        [Obsolete("Specify dispatcher scheduler")]
        public GenericView(FrameworkElement control)
            : this(control, Scheduler.Immediate)
        {
        }

        /// <summary>
        /// Initializes a new <see cref="GenericView"/> instance.
        /// </summary>
        /// <param name="control">The associated control.</param>
        /// <param name="dispatcher">The dispatcher to use for UI notifications and event handling.</param>
        /// <param name="alreadyLoaded">True if control has already been loaded. Default is false.</param>
        public GenericView(FrameworkElement control, IScheduler dispatcher, bool alreadyLoaded = false)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }
            if (dispatcher == null)
            {
                throw new ArgumentNullException("dispatcher");
            }
            _dispatcher = dispatcher;
            _control = new WeakReference(control);

            // Replays only the latest state, so a late subscriber to Loaded or Unloaded still sees
            // the current state, delivered on the dispatcher scheduler.
            _loadedState = new ReplaySubject<bool>(1, _dispatcher);

            // If the control is already loaded, we might assume that the
            // view model is also connected, so ensure that the IsLoaded
            // property won't be false when we're actually loaded!
            if (alreadyLoaded)
            {
                // Seeded before the event hooks so Loaded fires for subscribers even though the
                // element's own Loaded event has already passed.
                _loadedState.OnNext(true);
            }

            // Handlers attach through Control at subscribe time; removal goes through Maybe
            // because by then the element may have been collected and Control may be null.
            Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>(
                h => new RoutedEventHandler(h.Invoke),
                h => Control.Loaded += h,
                h => Control.Maybe(p => p.Loaded -= h),
                _dispatcher)
                .Subscribe(_ => _loadedState.OnNext(true));

            Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>(
                h => new RoutedEventHandler(h.Invoke),
                h => Control.Unloaded += h,
                h => Control.Maybe(p => p.Unloaded -= h),
                _dispatcher)
                .Subscribe(_ => _loadedState.OnNext(false));
        }

        /// <summary>
        /// Gets the associated control.
        /// </summary>
        /// <value>The associated control</value>
        public FrameworkElement Control
        {
            get { return _control.Target as FrameworkElement; }
        }

        /// <see cref="IView.Resources"/>
        public IDictionary<object,object> Resources
        {
            get { return this.Control.SelectOrDefault(c => c.Resources); }
        }

        /// <summary>
        /// Gets an observable producing notifications each time the view is loaded.
        /// </summary>
        public IObservable<Unit> Loaded
        {
            get
            {
                // DistinctUntilChanged drops repeats, so two Loaded events in a row, or the seeded
                // true followed by a real Loaded, notify only once.
                return _loadedState
                    .DistinctUntilChanged()
                    .WhereTrue()
                    .SelectUnit();
            }
        }

        /// <summary>
        /// Gets an observable producing notifications each time the view is unloaded.
        /// </summary>
        public IObservable<Unit> Unloaded
        {
            get
            {
                return _loadedState
                    .DistinctUntilChanged()
                    .WhereFalse()
                    .SelectUnit();
            }
        }

        public IObservable<Unit> GetLoadedForElementName(string name)
        {
            var parrentControl = Control;
            // With the element gone there is nothing to look up, so the result never fires rather
            // than throwing.
            if (parrentControl == null) return Observable.Never<Unit>();

            // FindName searches the element's name scope; a missing name or a match that is not a
            // FrameworkElement is treated as not found.
            var control = parrentControl.FindName(name) as FrameworkElement;
            if (control == null)
            {
                throw new ArgumentOutOfRangeException("name", "Control not found");
            }

            // Unlike the view's own Loaded, this is not replayed or de-duplicated: a child that
            // loaded before subscribing produces nothing until it loads again.
            return Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>(
                h => new RoutedEventHandler(h.Invoke),
                h => control.Loaded += h,
                h => control.Loaded -= h,
                _dispatcher)
                .Select(_ => Unit.Default);
        }

        public IObservable<Unit> GetUnLoadedForElementName(string name)
        {
            var parrentControl = Control;
            if (parrentControl == null) return Observable.Never<Unit>();

            var control = parrentControl.FindName(name) as FrameworkElement;
            if (control == null)
            {
                throw new ArgumentOutOfRangeException("name", "Control not found");
            }

            return Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>(
                h => new RoutedEventHandler(h.Invoke),
                h => control.Unloaded += h,
                h => control.Unloaded -= h,
                _dispatcher)
                .Select(_ => Unit.Default);
        }
    }
}
