/*
 * Logger whose WriteLog override discards every message it receives.
 */
namespace Logger.Log
{
    public class ConsoleLogger : ILogger
    {
        public override void WriteLog(string message)
        {
        }
    }
}
