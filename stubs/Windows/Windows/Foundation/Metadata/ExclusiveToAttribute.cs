// Stand-in for the phone's Windows.Foundation.Metadata.ExclusiveToAttribute (Windows Runtime metadata).
using System;

namespace Windows.Foundation.Metadata
{
    [AttributeUsage(AttributeTargets.Interface)]
    public sealed class ExclusiveToAttribute : Attribute
    {
        public ExclusiveToAttribute(Type typeName)
        {
        }
    }
}
