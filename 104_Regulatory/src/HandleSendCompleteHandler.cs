/*
 * Delegate type for handlers that take an analytics send-status argument.
 */
using Nokia.Analytics;

namespace Regulatory
{
    public delegate void HandleSendCompleteHandler(AnalyticsSendStatusArgs e);
}
