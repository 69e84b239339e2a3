// Stand-in for the phone's Windows.Networking.Sockets.SocketProtectionLevel (Windows Runtime); present so the
// parts' using directive for this namespace resolves.
namespace Windows.Networking.Sockets
{
    public enum SocketProtectionLevel
    {
        PlainSocket = 0,
        Ssl = 1,
        SslAllowNullEncryption = 2
    }
}
