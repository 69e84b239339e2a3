/*
 * Implements ISimpleDiagnostics with empty memory-logging and trace methods, so callers can invoke
 * diagnostics anywhere and the calls return without recording anything.
 */
#region

using System.Diagnostics;

#endregion

namespace Ixnotia.Locker.WP8.Common
{
    public class SimpleDiagnostics : ISimpleDiagnostics
    {
        public void LogMemory(object self = null, string methodName = "")
        {
        }

        public void Trace(object self = null, string methodName = "", string message = "")
        {
        }

        public void Trace(object self = null, string methodName = "", string formatProvider = "", params object[] args)
        {
        }
    }
}
