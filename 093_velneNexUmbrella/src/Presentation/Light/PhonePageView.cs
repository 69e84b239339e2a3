/*
 * Wraps a phone page as a view whose load state and per-element load and unload signals are
 * exposed as observables. The page is held weakly. Its Loaded and Unloaded events feed a one-item
 * replay subject of booleans, and the Loaded and Unloaded properties filter distinct true and
 * false values from it. Element lookups go through FindName on the dispatcher scheduler. Pivot and
 * panorama items get throttled, selection-aware sequences, because their Loaded events can arrive
 * for items that are not yet current.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Logging;

namespace velneNex.Umbrella.Presentation.Light
{
    public class PhonePageView : IView
    {

        // create readonly private members which will be exposed to inner classes
        private readonly WeakReference _phonePage;
        /// <summary>
        /// Latest page state: true after Loaded, false after Unloaded; it is replayed to each new
        /// subscriber.
        /// </summary>
        private readonly ISubject<bool> _loadedState;
        private readonly bool _alreadyLoaded;
        private readonly IScheduler _dispatcher;
        /// <summary>
        /// Quiet period used to collapse bursts of pivot and panorama load or selection events into
        /// one.
        /// </summary>
        private readonly TimeSpan _loadThrottleDelay;


        [Obsolete("Use ctor with Dispatcher scheduler only")]
        public PhonePageView(PhoneApplicationPage phonePage, ISchedulers schedulers, TimeSpan loadThrottleDelay, bool alreadyLoaded = false)
            : this(phonePage, schedulers.Dispatcher, loadThrottleDelay, alreadyLoaded)
        {
            // nop
        }

        /// <summary>
        /// Subscribes to the page's Loaded and Unloaded events at once, so the state is tracked
        /// from construction on.
        /// </summary>
        public PhonePageView(PhoneApplicationPage phonePage, IScheduler dispatcher, TimeSpan loadThrottleDelay, bool alreadyLoaded = false)
        {
            _dispatcher = dispatcher;
            // Held weakly so this view does not keep the page alive; PhonePage returns null once
            // the page is collected.
            _phonePage = new WeakReference(phonePage);
            _loadThrottleDelay = loadThrottleDelay;
            _alreadyLoaded = alreadyLoaded;
            // Buffer size 1 keeps only the newest state, and replays are delivered on the
            // dispatcher.
            _loadedState = new ReplaySubject<bool>(1, _dispatcher);

            // Lets callers build the view for a page that has already loaded; otherwise Loaded
            // would stay silent until the next Loaded event.
            if (_alreadyLoaded)
            {
                _loadedState.OnNext(true);
            }

            Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>(h => new RoutedEventHandler(h.Invoke), h => PhonePage.Loaded += h, h => PhonePage.Maybe(p => p.Loaded -= h))
                .Subscribe(_ => _loadedState.OnNext(true));

            Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>(h => new RoutedEventHandler(h.Invoke), h => PhonePage.Unloaded += h, h => PhonePage.Maybe(p => p.Unloaded -= h))
              .Subscribe(_ => _loadedState.OnNext(false));

            // The handler is attached only if debug logging is on at construction time.
            if (_log.IsDebugEnabled)
            {
                phonePage.BindingValidationError += phonePage_BindingValidationError;
            }
        }

        public IDictionary<object, object> Resources
        {
            get { return _phonePage.Target.SelectOrDefault(a => ((a as PhoneApplicationPage)).Resources); }
        }

        public PhoneApplicationPage PhonePage
        {
            get { return _phonePage.Target as PhoneApplicationPage; }
        }

        /// <summary>
        /// Looks the element up on the dispatcher, then picks a sequence by element type. A missing
        /// element is logged and yields a deferred Unit value in place of a load event.
        /// </summary>
        public IObservable<Unit> GetLoadedForElementName(string name)
        {
            return AsyncValue.DeferredStart(() => PhonePage.FindName(name) as FrameworkElement, _dispatcher).SelectMany(element =>
            {
                if (element == null)
                {
                    _log.ErrorFormat("Cannot find FrameworkElement {0} in View. Check view / VM ctor.", name);
                    return AsyncValue.DeferredStart(() => Unit.Default, _dispatcher);
                }

                // an element Loaded event is an asynchronous observable sequence.
                var fromEvent =
                    Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>(
                        h => new RoutedEventHandler(h.Invoke),
                        h => element.Loaded += h,
                        h => element.Loaded -= h).SelectUnit();

                if (element is PivotItem)
                {
                    // for pivots, we get elements loaded event sometimes (up to 2) before loading correctly
                    // so to avoid calling handlers too early (causing them to fail when called on empty elements)
                    // the observable is monitoring load events on the pivot to only complete when this specific item has been loaded.
                    // usual throttle function doesn't work as it would swallow value if the next source value comes to close from the old one.

                    var pivot = (Pivot)((PivotItem)element).Parent;

                    // Throttle keeps only the last name of a burst. For example, with a 300 ms
                    // delay, "A" at 0 ms and "B" at 100 ms give just "B" at 400 ms, so a
                    // subscriber for "A" sees nothing. StartWith sits after Throttle, so an item
                    // that is already selected matches immediately.
                    IObservable<string> itemLoaded = Observable.FromEventPattern<PivotItemEventArgs>(
                            h => pivot.LoadingPivotItem += h,
                            h => pivot.LoadingPivotItem -= h)
                        .Select(h => h.EventArgs.Item)
                        .Select(p => p.Name)
                        .Merge(fromEvent.Select(_ => (pivot.SelectedItem as FrameworkElement).SelectOrDefault(elt => elt.Name)))
                        .Throttle(_loadThrottleDelay, _dispatcher)
                        .StartWith(_dispatcher, (pivot.SelectedItem as FrameworkElement).SelectOrDefault(elt => elt.Name));
                    
                    // The element name must equal the pivot item's Name exactly. SubscribeOn
                    // attaches the event handlers on the dispatcher.
                    return itemLoaded.Where(n => n == name).SelectUnit().SubscribeOn(_dispatcher);

                }

                if (element is PanoramaItem)
                {
                    // same here, panorama raise loaded event for previous items (2 max.), so we use the pivot trick.
                    var panoramaItem = element as PanoramaItem;
                    // The item's direct Parent must be a Panorama, or the cast throws.
                    var parent = (Panorama)panoramaItem.Parent;

                    // Here StartWith comes before Throttle, so the initial value is throttled too.
                    // After each quiet period the item passes only if it is the selected one.
                    var xx = Observable.Merge(
                        Observable
                            .FromEventPattern<SelectionChangedEventArgs>(
                                h => parent.SelectionChanged += h,
                                h => parent.SelectionChanged -= h).SelectUnit(),
                        fromEvent)
                        .StartWith(_dispatcher, Unit.Default)
                        .Throttle(_loadThrottleDelay, _dispatcher)
                        .Where(_ => (parent.SelectedIndex == parent.Items.IndexOf(panoramaItem)))
                        .SubscribeOn(_dispatcher);

                    return xx;

                }

                // Any other element emits on each of its Loaded events.
                return fromEvent;
            });

        }

        public IObservable<Unit> GetUnLoadedForElementName(string name)
        {
            return AsyncValue.DeferredStart(() => PhonePage.FindName(name) as FrameworkElement, _dispatcher).SelectMany(frameworkElement =>
            {
                if (frameworkElement == null)
                {
                    _log.ErrorFormat("Cannot find FrameworkElement {0} in View. Check view / VM ctor.", name);
                    return AsyncValue.DeferredStart(() => Unit.Default, _dispatcher);
                }
                return Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>(
                        h => new RoutedEventHandler(h.Invoke),
                        h => frameworkElement.Unloaded += h,
                        h => frameworkElement.Maybe(p => p.Unloaded -= h)).SelectUnit().SubscribeOn(_dispatcher);
            });
        }

        /// <summary>
        /// DistinctUntilChanged stops a replayed true followed by another Loaded event from firing
        /// twice. The states true, false, true give two values.
        /// </summary>
        public IObservable<Unit> Loaded
        {
            get
            {
                return _loadedState.DistinctUntilChanged().WhereTrue().SelectUnit();
            }
        }

        public IObservable<Unit> Unloaded
        {
            get
            {
                return _loadedState.DistinctUntilChanged().WhereFalse().SelectUnit();
            }
        }

        public bool IsDesignTime
        {
            // Reads the design-mode flag from the weakly held page.
            get { return DesignerProperties.GetIsInDesignMode(PhonePage); }
        }

        void phonePage_BindingValidationError(object sender, ValidationErrorEventArgs e)
        {
            if (_log.IsDebugEnabled)
            {
                _log.WarnFormat(e.Error.ToString());
            }
        }

        /// <summary>
        /// Resolves to the declaring type of the static initializer, which is this class.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);
    }
}
