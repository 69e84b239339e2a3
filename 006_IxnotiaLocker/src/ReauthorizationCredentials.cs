namespace Ixnotia.Locker
{
    /// <summary>
    /// The token an operation signs in with again when the service asks the user to confirm who
    /// they are (ISession.AuthenticateToken).
    /// </summary>
    public class ReauthorizationCredentials
    {
        public ReauthorizationCredentials(string token)
        {
            Token = token;
        }

        public string Token { get; private set; }
    }
}
