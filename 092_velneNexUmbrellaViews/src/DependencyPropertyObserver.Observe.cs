/*
 * Streams changes of a named property on a FrameworkElement subtype. It registers a hidden
 * dependency property on that type and binds it to the named property, so each change passes
 * through the binding and raises the hidden property's changed callback. The lock covers both
 * getting the built property and its stream and attaching the binding.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Data;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Views
{
    public static class DependencyPropertyObserver<TType, TValue>
        where TType : FrameworkElement
    {
        public static IObservable<DependencyPropertyChanged<TValue>> Observe(TType instance, string propertyName)
        {
            Tuple<DependencyProperty, IObservable<DependencyPropertyChanged<TValue>>> result;

            lock (_observerLock)
            {
                result = _buildPropertyObserver(propertyName);
                var dependencyProperty = result.T;

                var binding = new System.Windows.Data.Binding();
                binding.Path = new PropertyPath(propertyName);
                binding.Source = instance;

                // The binding's source is the instance itself, so the hidden property mirrors the
                // named one on the same element.
                instance.SetBinding(dependencyProperty, binding);
            }

            return result.U;
        }

        private static Tuple<DependencyProperty, IObservable<DependencyPropertyChanged<TValue>>> BuildPropertyObserver(string propertyName)
        {
            DependencyProperty property = null;

            // The subscribe function registers the property ("Width" becomes
            // "WidthObservableBindingProperty" on TType). Its callback pushes each change, mapping
            // values not of type TValue to default(TValue).
            var internalObs = Observable.Create<DependencyPropertyChanged<TValue>>(
                observer =>
                {
                    property = DependencyProperty.Register(propertyName + "ObservableBindingProperty", typeof(TValue), typeof(TType),
                        new PropertyMetadata(new PropertyChangedCallback((obj, args) =>
                            observer.OnNext(new DependencyPropertyChanged<TValue>
                            {
                                NewValue = args.NewValue is TValue ? (TValue)args.NewValue : default(TValue),
                                OldValue = args.OldValue is TValue ? (TValue)args.OldValue : default(TValue),
                                Sender = obj
                            }))));

                    return Actions.Null.ToDisposable();
                });

            // Connect subscribes at once, so Register has already run and property is assigned
            // before the tuple is built. Without it, property would still be null there.
            var obs = internalObs.Publish();
            obs.Connect();

            return new Tuple<DependencyProperty, IObservable<DependencyPropertyChanged<TValue>>>
            {
                T = property,
                U = obs,
            };
        }

        private static Func<string, Tuple<DependencyProperty, IObservable<DependencyPropertyChanged<TValue>>>> _buildPropertyObserver
            = BuildPropertyObserver;

        /// <summary>
        /// Serialises building and binding, because DependencyProperty.Register throws on a second
        /// registration of the same name for TType.
        /// </summary>
        private static readonly object _observerLock = new object();

        static DependencyPropertyObserver()
        {
            _buildPropertyObserver = _buildPropertyObserver.AsMemoized();
        }
    }
}
