/*
 * Base for platform Net implementations. It maps the file requests of the interface onto
 * AbstractFileOp workers built by the abstract createFile. Each call returns at once, and results
 * come later through the given callback. dir, file and remove choose the operation kind, and file
 * checks the mode first. The socket, datagram, HTTP, SMS, mkdir, rmdir and availfs calls all throw
 * in this class.
 */
using System;
using com.prirovel.client.sys.net;

namespace com.prirovel.client.sys.net
{
    public abstract class AbstractNet : Net
    {
        // bytes to read for each NetNotification.onPacket() operation. Used only for non-datagram reads, not writes.
        private const int BLOCK_SIZE = 1024 * 2;

        private static void DBG_OUT(string s)
        {
        }

        private static void DBG_ERR(Exception e)
        {
        }

        protected virtual int getUnsupportedOptions(int optionsRequested)
        {
            // Marks none of the requested options as unsupported unless a subclass overrides this.
            return 0;
        }

        /// <summary>
        /// Scheduler given at construction and kept for subclasses.
        /// </summary>
        protected internal Schedule schedule ;

        public AbstractNet(Schedule sched)
        {
            schedule = sched;
        }

        public virtual CSISocket sms(String address, string message, NetNotification callback) 
        { 
            throw new SystemException("sms not supported"); 
        }

        public virtual CSISocket dir(String dirname, NetNotification callback)
        {
            // A null dirname lists the file-system roots instead of a directory; listings pass
            // mode as 0.
            int op = dirname == null ? AbstractFileOp.FILE_OP_ROOTS
                   : AbstractFileOp.FILE_OP_DIR;
            return createFile(op, dirname, 0, callback);
        }

        public virtual CSISocket file(String path, int mode, NetNotification callback)
        {
            // Only the four CSI modes are accepted; anything else throws before a worker thread is
            // started.
            switch (mode)
            {
                case CSI.READ:
                case CSI.WRITE:
                case CSI.RW:
                case CSI.APPEND:
                    return createFile(AbstractFileOp.FILE_OP_FILE, path, mode, callback);
                default:
                    throw new ArgumentException("unknown mode");
            }
        }

        public virtual void remove(String filename, NetNotification callback)
        {
            // Starts a delete worker without returning it, so the outcome comes only through
            // onRemoved or onError.
            createFile(AbstractFileOp.FILE_OP_DELETE, filename, 0, callback);
        }

        public virtual void mkdir(String path, NetNotification callback)
        {
            throw new NotImplementedException("not implemented");
        }

        public virtual void rmdir(String path, NetNotification callback)
        {
            throw new NotImplementedException("not implemented");
        }

        public virtual long[] availfs()
        {
            throw new NotImplementedException("not implemented");
        }

        public virtual CSISocket socket(String host, int port, NetNotification callback, int timeout, NetOptions options)
        {
            throw new NotImplementedException();
        }

        public virtual CSISocket dgram(String host, int port, NetNotification callback, NetOptions options)
        {
            throw new NotImplementedException();
        }

        public virtual CSISocket http(String url, NetNotification callback, String[][] headers,
                              ByteSegment body, String method, int timeout, NetOptions options)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Subclasses build the platform AbstractFileOp, whose constructor starts its worker.
        /// </summary>
        protected internal abstract AbstractFileOp createFile(int op, String path, int mode, NetNotification callback);

    }
}
