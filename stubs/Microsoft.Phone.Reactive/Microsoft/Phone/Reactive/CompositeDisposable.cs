// Stands in for the phone's Microsoft.Phone.Reactive.CompositeDisposable: hands on to System.Reactive's
// CompositeDisposable, and converts to it where code of the System.Reactive kind takes one.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Phone.Reactive
{
    public sealed class CompositeDisposable : ICollection<IDisposable>, IDisposable
    {
        private readonly System.Reactive.Disposables.CompositeDisposable _inner;

        public CompositeDisposable(params IDisposable[] disposables)
        {
            _inner = new System.Reactive.Disposables.CompositeDisposable(disposables);
        }

        public int Count
        {
            get { return _inner.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool IsDisposed
        {
            get { return _inner.IsDisposed; }
        }

        public static implicit operator System.Reactive.Disposables.CompositeDisposable(CompositeDisposable disposables)
        {
            return disposables == null ? null : disposables._inner;
        }

        public void Add(IDisposable item)
        {
            _inner.Add(item);
        }

        public bool Remove(IDisposable item)
        {
            return _inner.Remove(item);
        }

        public void Clear()
        {
            _inner.Clear();
        }

        public bool Contains(IDisposable item)
        {
            return _inner.Contains(item);
        }

        public void CopyTo(IDisposable[] array, int arrayIndex)
        {
            _inner.CopyTo(array, arrayIndex);
        }

        public void Dispose()
        {
            _inner.Dispose();
        }

        public IEnumerator<IDisposable> GetEnumerator()
        {
            return _inner.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
