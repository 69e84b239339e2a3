// Stands in for TweetSharp's VerifyCredentialsOptions (no options are read).
namespace TweetSharp
{
    public class VerifyCredentialsOptions
    {
    }
}
