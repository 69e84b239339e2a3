namespace Valraria.Client.Concurrency
{
    /// <summary>
    /// The kinds of background work, each one priority of the shared event loop; the value is the
    /// priority, and a lower value runs first.
    /// </summary>
    public enum SchedulerScope : byte
    {
        ServiceRequests = 10,
        GenericBackgroundProcessing = 20,
        FileAndDatabase = 30,
        Logging = 40,
        Idle = 50
    }
}
