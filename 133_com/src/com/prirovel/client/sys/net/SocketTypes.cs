/*
 * Kinds of CSISocket, and the transport used for plain sockets.
 */
namespace com.prirovel.client.sys.net
{
    public enum CSISocketType
    {
        SOCKET,
        HTTP,
        DIR,
        FILE,
    }

    public enum WinmoSocketType
    {
        UDP,
        TCP,
    }
}
