// Stands in for the phone's own list behind IObservableVector (Windows Runtime): a plain list.
using System.Collections.ObjectModel;

namespace Windows.Foundation.Collections
{
    internal sealed class ObservableVector<T> : Collection<T>, IObservableVector<T>
    {
    }
}
