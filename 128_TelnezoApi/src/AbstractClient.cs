namespace Telnezo.Api
{
    /// <summary>The base class that TelnezoClient.MoviesAndFeeds.cs names for the client; the client's members are its own.</summary>
    public abstract class AbstractClient
    {
    }
}
