/*
 * Turns UI element events into Rx observables and walks or measures the visual tree.
 * FromEventPattern is the core that the Observe* methods share: a flags value picks, for the add
 * and the remove handler step separately, whether it runs on the calling thread or is scheduled on
 * the element's dispatcher. The derived helpers (loaded until unloaded, loaded state as a bool)
 * compose ObserveLoaded and ObserveUnloaded, both with the default options. Descendents and
 * GetRelativePosition are independent helpers over VisualTreeHelper and TransformToVisual.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Media;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Views.Extensions
{
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "The Rx extensions method choose the right IDisposable object to dispose.")]
    public static class FrameworkElementExtensions
    {
        /// <summary>
        /// Bit flags that are tested separately, so ImmediateSubscribe | ImmediateUnsubscribe
        /// (value 3) is a valid combination.
        /// </summary>
        [Flags]
        public enum UiEventSubscriptionsOptions
        {
            /// <summary>
            /// Zero means neither flag is set, so both adding and removing the handler go through
            /// the dispatcher.
            /// </summary>
            DispatcherOnly = 0,
            ImmediateSubscribe = 1,
            ImmediateUnsubscribe = 2,
            Default = ImmediateSubscribe
        }

        /// <summary>
        /// The first two arguments are the add and remove delegates. The element supplies only its
        /// Dispatcher, which is read whenever at least one flag is clear.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Required by design.")]
        public static IObservable<EventPattern<TArgs>> FromEventPattern<THandler, TArgs>(Action<THandler> addHandler, Action<THandler> removeHandler, DependencyObject element, UiEventSubscriptionsOptions options)
            where TArgs : EventArgs
        {
            // With Default, only the subscribe flag is set, so handlers are added directly and
            // removed on the dispatcher.
            var immediateSub = (options & UiEventSubscriptionsOptions.ImmediateSubscribe) == UiEventSubscriptionsOptions.ImmediateSubscribe;
            var immediateUnsub = (options & UiEventSubscriptionsOptions.ImmediateUnsubscribe) == UiEventSubscriptionsOptions.ImmediateUnsubscribe;

            // Example: options 3 takes this path, so no dispatcher is created and both steps run
            // on whichever thread subscribes or disposes.
            if (immediateSub && immediateUnsub)
                return Observable.FromEventPattern<THandler, TArgs>(addHandler, removeHandler);

            Action<THandler> safeAdder = null;
            Action<THandler> safeRemover = null;
            var dispatcher = new DispatcherScheduler(element.Dispatcher).AsSafe();

            // Here the handler is attached synchronously on the subscribing thread, and only the
            // removal is queued on the dispatcher.
            if (immediateSub)
            {
                safeAdder = addHandler;
                safeRemover = h => dispatcher.Schedule(() => removeHandler(h));
            }
            else if (immediateUnsub)
            {
                // Here the attachment is queued and the removal runs on the disposing thread.
                safeAdder = h => dispatcher.Schedule(() => addHandler(h));
                safeRemover = removeHandler;
            }
            else
            {
                // This is the Rx overload that runs both the add and the remove logic on the given
                // scheduler.
                return Observable.FromEventPattern<THandler, TArgs>(addHandler, removeHandler, dispatcher);
            }

            return Observable.FromEventPattern<THandler, TArgs>(safeAdder, safeRemover);
        }

        /// <summary>
        /// Lazy, depth-first, pre-order walk that excludes root itself. Example: root with children
        /// A (which has child A1) and B yields A, A1, B. Each level adds one nested iterator.
        /// </summary>
        public static IEnumerable<DependencyObject> Descendents(this DependencyObject root)
        {
            int count = VisualTreeHelper.GetChildrenCount(root);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(root, i);
                yield return child;

                foreach (var descendent in child.Descendents())
                {
                    yield return descendent;
                }
            }
        }

        /// <summary>
        /// Maps the child's origin (0,0) through its transform to root, giving the child's top-left
        /// corner in root's coordinates.
        /// </summary>
        public static Point GetRelativePosition(this FrameworkElement child, FrameworkElement root)
        {
            var transform = child.TransformToVisual(root);
            return transform.Transform(new Point());
        }

        public static IObservable<EventPattern<RoutedEventArgs>> ObserveLoaded(this FrameworkElement element, UiEventSubscriptionsOptions options = UiEventSubscriptionsOptions.Default)
        {
            return FromEventPattern<RoutedEventHandler, RoutedEventArgs>(
                h => element.Loaded += h,
                h => element.Loaded -= h, element, options);

        }

        /// <summary>
        /// Uses AddHandler with the routed LoadedEvent. When handledEventsToo is true, Loaded
        /// events already marked handled are still delivered.
        /// </summary>
        public static IObservable<EventPattern<RoutedEventArgs>> ObserveLoaded(this FrameworkElement element, bool handledEventsToo, UiEventSubscriptionsOptions options = UiEventSubscriptionsOptions.Default)
        {
            return FromEventPattern<RoutedEventHandler, RoutedEventArgs>(
                h => element.AddHandler(FrameworkElement.LoadedEvent, h, handledEventsToo),
                h => element.RemoveHandler(FrameworkElement.LoadedEvent, h), element, options);
        }


        public static IObservable<EventPattern<RoutedEventArgs>> ObserveUnloaded(this FrameworkElement element, UiEventSubscriptionsOptions options = UiEventSubscriptionsOptions.Default)
        {
            return FromEventPattern<RoutedEventHandler, RoutedEventArgs>(h => element.Unloaded += h, h => element.Unloaded -= h, element, options);
        }

        public static IObservable<EventPattern<EventArgs>> ObserveLayoutUpdated(this FrameworkElement element, UiEventSubscriptionsOptions options = UiEventSubscriptionsOptions.Default)
        {
            return FromEventPattern<EventHandler, EventArgs>(h => element.LayoutUpdated += h, h => element.LayoutUpdated -= h, element, options);
        }

        public static IObservable<EventPattern<SizeChangedEventArgs>> ObserveSizeChanged(this FrameworkElement element, UiEventSubscriptionsOptions options = UiEventSubscriptionsOptions.Default)
        {
            return FromEventPattern<SizeChangedEventHandler, SizeChangedEventArgs>(
                h => element.SizeChanged += h,
                h => element.SizeChanged -= h, element, options);
        }

        /// <summary>
        /// Completes at the first Unloaded. Any Loaded events before it pass through, and later
        /// ones are not seen.
        /// </summary>
        public static IObservable<EventPattern<RoutedEventArgs>> ObserveLoadedUntilUnloaded(this FrameworkElement element)
        {
            return element.ObserveLoaded().TakeUntil(element.ObserveUnloaded());
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Action is in fact validated by the call to Subscribe(Action).")]
        public static IDisposable ObserveLoadedUntilUnloaded(this FrameworkElement element, Action action)
        {
            // The returned subscription must be disposed to stop the calls early. Otherwise action
            // runs on each Loaded until the first Unloaded.
            return element.ObserveLoadedUntilUnloaded().Subscribe(_ => action());
        }

        /// <summary>
        /// Emits true on Loaded and false on Unloaded, and may repeat the same value. A given
        /// initialValue is emitted synchronously on subscribe through Scheduler.Immediate, ahead of
        /// any event.
        /// </summary>
        public static IObservable<bool> ObserveIsLoaded(this FrameworkElement element, bool? initialValue = null)
        {
            IObservable<bool> observable = element.ObserveLoaded().Select(_ => true).Merge(element.ObserveUnloaded().Select(_ => false));
            if (initialValue.HasValue)
                observable = observable.StartWith(Scheduler.Immediate, initialValue.Value);

            return observable;
        }

        /// <summary>
        /// Uses Rx directly with no dispatcher handling. A call that passes only the element binds
        /// to this overload, not to the one with the optional options parameter.
        /// </summary>
        public static IObservable<EventPattern<SizeChangedEventArgs>> ObserveSizeChanged(this FrameworkElement element)
        {
            return Observable.FromEventPattern<SizeChangedEventHandler, SizeChangedEventArgs>(h => element.SizeChanged += h, h => element.SizeChanged -= h);
        }
    }
}
