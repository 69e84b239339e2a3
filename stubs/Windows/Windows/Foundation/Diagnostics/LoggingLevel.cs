// Stand-in for the phone's Windows.Foundation.Diagnostics.LoggingLevel (Windows Runtime); present so the
// parts' using directive for this namespace resolves.
namespace Windows.Foundation.Diagnostics
{
    public enum LoggingLevel
    {
        Verbose = 0,
        Information = 1,
        Warning = 2,
        Error = 3,
        Critical = 4
    }
}
