// Stand-in for the phone's Windows.Foundation.Metadata.StaticAttribute (Windows Runtime metadata).
using System;

namespace Windows.Foundation.Metadata
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class StaticAttribute : Attribute
    {
        public StaticAttribute(Type type, uint version)
        {
        }
    }
}
