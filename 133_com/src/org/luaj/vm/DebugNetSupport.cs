/*
 * Start, stop and disconnect controls for a debug network connection.
 */
namespace org.luaj.vm
{
    public interface DebugNetSupport
    {
        void start();
        void stop();
        void disconnect();
    }
}
