/*
 * Relays property-change events through a Subject. The observer side is implemented explicitly, so
 * pushing an event needs a cast to IObserver, while Subscribe is public. Subscribers get only
 * changes raised after they subscribe, and once OnError or OnCompleted passes through, no further
 * events reach them.
 */
namespace velneNex.Umbrella.Views
{
    using System;
    using System.Reactive.Subjects;

    [Obsolete("Do not use DependencyPropertyObserver (performance issues related to the use of reflection, and memory leaks)")]
    public class DependencyPropertyObserver<T> : IObserver<DependencyPropertyChanged<T>>, IObservable<DependencyPropertyChanged<T>>
    {
        private readonly Subject<DependencyPropertyChanged<T>> _subject = new Subject<DependencyPropertyChanged<T>>();

        void IObserver<DependencyPropertyChanged<T>>.OnNext(DependencyPropertyChanged<T> value)
        {
            _subject.OnNext(value);
        }

        void IObserver<DependencyPropertyChanged<T>>.OnError(Exception exception)
        {
            _subject.OnError(exception);
        }

        void IObserver<DependencyPropertyChanged<T>>.OnCompleted()
        {
            _subject.OnCompleted();
        }

        public IDisposable Subscribe(IObserver<DependencyPropertyChanged<T>> observer)
        {
            return _subject.Subscribe(observer);
        }
    }
}
