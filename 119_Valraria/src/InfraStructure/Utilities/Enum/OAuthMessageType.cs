/*
 * Enumerates three kinds of OAuth message: login, statistics, or other.
 */
using System;

namespace Valraria.InfraStructure.Utilities.Enum
{
    public enum OAuthMessageType
    {
        Login,
        Statistics,
        Other
    }
}
