// Stands in for the phone's native LumiaStandbyScreen.StandbyScreenIncompatibleVersionException: the glance screen service is of another version.
using System;

namespace LumiaStandbyScreen
{
    public sealed class StandbyScreenIncompatibleVersionException : Exception
    {
    }
}
