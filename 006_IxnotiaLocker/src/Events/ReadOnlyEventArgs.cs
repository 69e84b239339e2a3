using System;

namespace Ixnotia.Locker.Events
{
    /// <summary>
    /// Event data that carries one value, fixed when the event is raised.
    /// </summary>
    public class ReadOnlyEventArgs<T> : EventArgs
    {
        public ReadOnlyEventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }
}
