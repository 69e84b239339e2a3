/*
 * Names how a network request can fail and which stage it has reached.
 */
namespace Alrovia.Foundation.Network
{
    public enum NetworkRequestError
    {
        TimedOut = 0,
        Disconnected = 1,
        Abort = 2,
    }

    public enum NetworkRequestStatus
    {
        Standby = 0,
        Sent = 1,
        Failed = 2,
        Responsed = 3,
    }
}
