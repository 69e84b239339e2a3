// Stand-in for the phone's Windows.Foundation.Metadata.VersionAttribute (Windows Runtime metadata).
using System;

namespace Windows.Foundation.Metadata
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class VersionAttribute : Attribute
    {
        public VersionAttribute(uint version)
        {
        }
    }
}
