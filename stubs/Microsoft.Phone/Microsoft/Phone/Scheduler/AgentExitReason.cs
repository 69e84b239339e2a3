// Stands in for the phone's Microsoft.Phone.Scheduler.AgentExitReason (Microsoft.Phone.dll).
namespace Microsoft.Phone.Scheduler
{
    public enum AgentExitReason
    {
        None = 0,
        Completed = 1,
        Aborted = 2,
        MemoryQuotaExceeded = 3,
        ExecutionTimeExceeded = 4,
        UnhandledException = 5,
        Terminated = 6,
        Other = 7
    }
}
