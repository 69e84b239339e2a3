// Stands in for the native NativeLoggingProxy.LogEventArgs: one log message as the native logger hands it on.
namespace NativeLoggingProxy
{
    public sealed class LogEventArgs
    {
        public LogEventArgs(uint zone, string sender, string message, uint processId, uint threadId)
        {
            Zone = zone;
            Sender = sender;
            Message = message;
            ProcessId = processId;
            ThreadId = threadId;
        }

        public uint Zone { get; private set; }
        public string Sender { get; private set; }
        public string Message { get; private set; }
        public uint ProcessId { get; private set; }
        public uint ThreadId { get; private set; }
    }
}
