// Stand-in for the phone's Windows.Foundation.Metadata.ActivatableAttribute (Windows Runtime metadata).
using System;

namespace Windows.Foundation.Metadata
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ActivatableAttribute : Attribute
    {
        public ActivatableAttribute(uint version)
        {
        }

        public ActivatableAttribute(Type type, uint version)
        {
        }
    }
}
