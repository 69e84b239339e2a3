// Replaces Rx's System.Reactive.Linq.DispatcherObservable from its XAML support library: observing and
// subscribing on the application's dispatcher.
using System;
using System.Reactive.Concurrency;

namespace System.Reactive.Linq
{
    public static class DispatcherObservable
    {
        public static IObservable<TSource> ObserveOnDispatcher<TSource>(this IObservable<TSource> source)
        {
            return source.ObserveOn(DispatcherScheduler.Current);
        }

        public static IObservable<TSource> SubscribeOnDispatcher<TSource>(this IObservable<TSource> source)
        {
            return source.SubscribeOn(DispatcherScheduler.Current);
        }
    }
}
