// Stand-in for the phone's Windows.Foundation.Collections.PropertySet (Windows Runtime): named values.
using System.Collections.Generic;

namespace Windows.Foundation.Collections
{
    public sealed class PropertySet : Dictionary<string, object>, IPropertySet
    {
    }
}
