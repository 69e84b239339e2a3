/*
 * Handle returned by the Net openers. read, size and seek return nothing, and NetNotification has
 * matching onPacket, onSize and onSeeked calls.
 */
namespace com.prirovel.client.sys
{
    public interface CSISocket
    {
        void write(ByteSegment bytes, int timeout);
        void shutdown(int how);
        void read(int n);
        void size();
        void seek(long offset, int mode);
        void close();
    }
}
