// Stand-in for the phone's Windows.Foundation.Metadata.WebHostHiddenAttribute (Windows Runtime metadata).
using System;

namespace Windows.Foundation.Metadata
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Delegate | AttributeTargets.Enum | AttributeTargets.Struct)]
    public sealed class WebHostHiddenAttribute : Attribute
    {
    }
}
