// Replaces Sterling's SterlingLogLevel.
namespace Wintellect.Sterling
{
    public enum SterlingLogLevel
    {
        Verbose,
        Information,
        Warning,
        Error
    }
}
