/*
 * Combinable bit flags passed to backend retrievals; None sets no bits.
 */
using System;
namespace EvvoLor.Backends
{

    [Flags]
    internal enum FilterOptions
    {
        None = 0,
        Deleted = 0x01,
        ChildOfParent = 0x02,
        UseAccessKey = 0x04,
        IgnoreCreatorId = 0x08,
        ExcludeCreatorId = 0x10
    }

}
