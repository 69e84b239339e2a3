/*
 * Names three video quality tiers: Mobile, Sd and Hd, valued 0 to 2.
 */
using System;

namespace Valraria.InfraStructure.Utilities.Enum
{
    public enum VideoQuality
    {
        Mobile,
        Sd,
        Hd,
    }
}
