// Replaces the usage-analytics SDK's AnalyticsSendStatusArgs: the outcome of a send (nothing is ever sent here).
namespace Nokia.Analytics
{
    public class AnalyticsSendStatusArgs
    {
        public bool Succeeded { get; set; }
    }
}
