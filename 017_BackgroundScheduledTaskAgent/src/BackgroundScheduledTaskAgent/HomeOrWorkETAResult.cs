/*
 * Adds EtaTime and DelayTime, as long values, to the base operation result.
 */
namespace BackgroundScheduledTaskAgent
{
    public class HomeOrWorkETAResult : AsyncOperationResult
    {
        public long EtaTime { get; set; }
        public long DelayTime { get; set; }
    }
}
