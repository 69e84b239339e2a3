// Stands in for the phone's native LumiaStandbyScreen.StandbyScreenNotAvailableException: the glance screen service is not on this phone.
using System;

namespace LumiaStandbyScreen
{
    public sealed class StandbyScreenNotAvailableException : Exception
    {
    }
}
