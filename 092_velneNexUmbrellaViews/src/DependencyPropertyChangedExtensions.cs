/*
 * Filters and projects streams of property-change events. NewValues keeps only the new value, and
 * ForObject keeps the events whose sender equals a given object.
 */
namespace velneNex.Umbrella.Views
{
    using System;
    using System.Reactive.Linq;

    using Extensions;

    [Obsolete("Do not use DependencyPropertyObserver (performance issues related to the use of reflection, and memory leaks)")]
    public static class DependencyPropertyChangedExtensions
    {
        public static IObservable<T> NewValues<T>(this IObservable<DependencyPropertyChanged<T>> source)
        {
            return source.Select(x => x.NewValue);
        }

        public static IObservable<T> NewValuesForObject<T>(this IObservable<DependencyPropertyChanged<T>> source, object forObject)
        {
            return source.ForObject(forObject).NewValues();
        }

        public static IObservable<DependencyPropertyChanged<T>> ForObject<T>(this IObservable<DependencyPropertyChanged<T>> source, object forObject)
        {
            // The lambda captures only a weak reference, so the subscription does not keep the
            // filtered object alive.
            var weak = new WeakReference(forObject);
            return source.Where(x => x.Sender.Equals(weak.Target));
        }
    }
}
