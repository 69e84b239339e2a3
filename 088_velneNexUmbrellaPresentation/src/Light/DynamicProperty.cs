/*
 * Keeps named, observable property slots. The untyped DynamicProperty carries
 * PropertyChangedMessage values through a one-item replay subject and records the last value it
 * saw. DynamicProperty<T> wraps any IDynamicProperty as a typed subject and passes Name, Dispose
 * and GetLastValue through to it. Writes through either view therefore reach the same subscribers.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Concurrency;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace velneNex.Umbrella.Presentation.Light
{
    internal class DynamicProperty
        : IDynamicProperty
        , _IDynamicProperty
    {
        private ReplaySubject<PropertyChangedMessage> _values;
        private Action _disposeAction;

        public DynamicProperty(string name, Action disposeAction, IScheduler scheduler)
        {
            Name = name;
            // With a buffer of one, each new subscriber first receives only the latest message.
            // Notifications are delivered on the given scheduler.
            _values = new ReplaySubject<PropertyChangedMessage>(1, scheduler);
            _disposeAction = disposeAction;
            // Keeps LastValue current. It is set when the scheduler delivers a message, so it can
            // lag just after OnNext.
            _values.Subscribe(p => LastValue = p.Value);
        }

        public string Name { get; private set; }

        internal object LastValue { get; set; }

        public ISubject<PropertyChangedMessage> Value
        {
            get
            {
                return _values;
            }
        }

        #region IDynamicProperty Members

        public void Dispose()
        {
            // Runs only the supplied action; the subject is not completed here.
            _disposeAction();
        }
        #endregion

        object _IDynamicProperty.GetLastValue()
        {
            return LastValue;
        }
    }

    internal class DynamicProperty<T>
        : IDynamicProperty<T>
        , _IDynamicProperty
    {
        private readonly IDynamicProperty _inner;
        private readonly ISubject<T, T> _value;

        /// <summary>
        /// Typed view of the owner's property: a value set here is sent as the owner's message, and
        /// each message's value is read back as a T (default when it is not one).
        /// </summary>
        public DynamicProperty(object owner, IDynamicProperty inner)
        {
            _inner = inner;
            // Example: for DynamicProperty<int>, a message whose value is the string "x" is read
            // as 0.
            _value = Subject.Create<T>(
                Observer.Create<T>(value => inner.Value.OnNext(new PropertyChangedMessage(owner, value)), inner.Value.OnError, inner.Value.OnCompleted),
                inner.Value.Select(message => message.Value is T ? (T)message.Value : default(T)));
        }

        public void Dispose()
        {
            _inner.Dispose();
        }

        public string Name
        {
            get { return _inner.Name; }
        }
        ISubject<T, T> IDynamicProperty<T>.Value
        {
            get { return _value; }
        }
        ISubject<PropertyChangedMessage> IDynamicProperty.Value
        {
            get { return _inner.Value; }
        }

        object _IDynamicProperty.GetLastValue()
        {
            // The inner property must also implement _IDynamicProperty, or this cast throws
            // InvalidCastException.
            return ((_IDynamicProperty)_inner).GetLastValue();
        }
    }
}
