// Stand-in for the phone's Windows.Foundation.Collections.IObservableVector (Windows Runtime): a list
// (as the .NET projection shows it).
using System.Collections.Generic;

namespace Windows.Foundation.Collections
{
    public interface IObservableVector<T> : IList<T>
    {
    }
}
