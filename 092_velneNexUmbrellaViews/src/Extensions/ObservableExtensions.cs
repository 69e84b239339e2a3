/*
 * Subscribes to a source only while a FrameworkElement is loaded. The element's loaded state,
 * taken from ObserveIsLoaded, is mapped to either the source or an empty sequence, so Loaded and
 * Unloaded events switch the observer's feed on and off. The Action overloads build an IObserver
 * and forward to the observer overload. An options flags value picks the starting state and how a
 * terminal source notification ends the whole chain.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Views.Extensions
{
    public static class ObservableExtensions
    {
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "The extension is designed to be called on arguments assumed to be non-null; which is the same pattern as any normal other instance member method.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "The extension is designed to be called on arguments assumed to be non-null; which is the same pattern as any normal other instance member method.")]
        public static IDisposable SubscribeToElement<T>(this IObservable<T> source, FrameworkElement element, Action<T> onNext, Action<Exception> onError, Action onCompleted, SubscribeToElementOptions options = SubscribeToElementOptions.Default)
        {
            // onNext, onError and onCompleted are wrapped into one observer, so each callback
            // behaves just as it would in the observer overload.
            var observer = Observer.Create(onNext, onError, onCompleted);
            return source.SubscribeToElement(element, observer, options);
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "The extension is designed to be called on arguments assumed to be non-null; which is the same pattern as any normal other instance member method.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "The extension is designed to be called on arguments assumed to be non-null; which is the same pattern as any normal other instance member method.")]
        public static IDisposable SubscribeToElement<T>(this IObservable<T> source, FrameworkElement element, IObserver<T> observer, SubscribeToElementOptions options = SubscribeToElementOptions.Default)
        {
            // Both flags are tested separately, so either, both or neither may be set.
            var subscribeWhileUnloaded = (options & SubscribeToElementOptions.SubscribeWhileUnloaded) == SubscribeToElementOptions.SubscribeWhileUnloaded;
            var disposeOnCompletedOrError = (options & SubscribeToElementOptions.DisposeOnCompletedOrError) == SubscribeToElementOptions.DisposeOnCompletedOrError;


            // The flag doubles as the initial loaded value. If it is set, the source is subscribed
            // at once; if not, the chain starts with false and stays empty until the first Loaded.
            // DistinctUntilChanged drops repeated Loaded or Unloaded events, so each one that does
            // not change the state also leaves the current inner subscription alone.
            var transform = element.ObserveIsLoaded(subscribeWhileUnloaded)
                .DistinctUntilChanged()
                .SelectManyDisposePrevious(loaded => loaded ? source : Observable.Empty<T>());

            if (!disposeOnCompletedOrError)
            {
                // TakeUntil makes a second, separate subscription to source. The whole chain ends
                // as soon as that copy errors or completes, whatever the loaded state is at that
                // moment.
                transform = transform.TakeUntil(source.Materialize()
                    .Where(n => n.Kind == NotificationKind.OnError || n.Kind == NotificationKind.OnCompleted));
            }


            return transform.Subscribe(observer);
        }
    
        /// <summary>
        /// Passes an empty completion callback, so completion is not reported to the caller.
        /// </summary>
        public static IDisposable SubscribeToElement<T>(this IObservable<T> source, FrameworkElement element, Action<T> onNext, Action<Exception> onError, SubscribeToElementOptions options = SubscribeToElementOptions.Default)
        {
            return source.SubscribeToElement(element, onNext, onError, () => { }, options);
        }
    }
}
