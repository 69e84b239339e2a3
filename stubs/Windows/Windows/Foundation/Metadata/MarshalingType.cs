// Stand-in for the phone's Windows.Foundation.Metadata.MarshalingType (Windows Runtime metadata).
using System;

namespace Windows.Foundation.Metadata
{
    public enum MarshalingType
    {
        None = 1,
        Agile = 2,
        Standard = 3,
        InvalidMarshaling = 0,
    }
}
