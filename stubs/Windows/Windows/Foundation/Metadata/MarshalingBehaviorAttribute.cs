// Stand-in for the phone's Windows.Foundation.Metadata.MarshalingBehaviorAttribute (Windows Runtime metadata).
using System;

namespace Windows.Foundation.Metadata
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class MarshalingBehaviorAttribute : Attribute
    {
        public MarshalingBehaviorAttribute(MarshalingType behavior)
        {
        }
    }
}
