/*
 * Shared constants for PIM lists: the id and contact mode values, and the name that stands for
 * uncategorized items.
 */
using System;

namespace com.tortatra.sync.client.engine.pim.api
{
    using System;
    using TSyncId = com.tortatra.sync.client.engine.engineclient.TSyncId;
    using BUtils = com.tortatra.utils.BUtils;

    public struct PIMList_Fields
    {
        public const int MODE_ID = 0;
        public const int MODE_CONTACT = 1;
        public static readonly String UNCATEGORIZED = "";
    }
}
