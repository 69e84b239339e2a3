// Stand-in for the phone's Windows.Foundation.Collections.IPropertySet (Windows Runtime).
using System.Collections.Generic;

namespace Windows.Foundation.Collections
{
    public interface IPropertySet : IDictionary<string, object>
    {
    }
}
