using System.Diagnostics;

namespace Nokia.MobileDevices.Ymtf
{
    /// <summary>
    /// The framework's log: each comment a line of the debug output, with its level.
    /// </summary>
    public static class CommonLogger
    {
        public static void AddComment(string comment, CLLogLevel level)
        {
            Debug.WriteLine(level + ": " + comment);
        }
    }
}
