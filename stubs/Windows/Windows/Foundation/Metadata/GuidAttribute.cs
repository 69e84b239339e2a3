// Stand-in for the phone's Windows.Foundation.Metadata.GuidAttribute (Windows Runtime metadata).
using System;

namespace Windows.Foundation.Metadata
{
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Delegate)]
    public sealed class GuidAttribute : Attribute
    {
        public GuidAttribute(uint a, ushort b, ushort c, byte d, byte e, byte f, byte g, byte h, byte i, byte j, byte k)
        {
        }
    }
}
