/*
 * Runs one file-system operation on its own worker thread and reports every outcome through the
 * NetNotification callback: a directory listing, a list of roots, a file delete, or an open file.
 * The constructor starts the thread. Its runWorker opens the connection through the abstract hooks
 * that a platform subclass supplies, and for an open file it then loops in readWriteFile. Callers
 * on other threads use read, write, seek and size, which only add an op array to the Fifo and
 * signal queueEvent; the worker takes those ops one at a time in arrival order. close sets the
 * shared closed flag under lock(this), which stops the worker loop and silences most callbacks.
 */
using System;
using System.Collections;
using System.Threading;
using com.prirovel.client.sys.net;
using com.prirovel.client.sys.util;

namespace com.prirovel.client.sys.net
{
    public abstract class AbstractFileOp :CSISocket
    {
        /// <summary>
        /// Code sent with any exception that runWorker catches and reports.
        /// </summary>
        private const int ERROR_GENERAL = Net_Fields.GENERAL;
        // bytes to read for each NetNotification.onPacket() operation. Used only for type FILE reads, not writes.
        private const int BLOCK_SIZE = 1024 * 2;

        /// <summary>
        /// Kind of operation, fixed at construction: AbstractNet.dir picks DIR or ROOTS, file picks
        /// FILE, and remove picks DELETE. Only FILE gets a queue and accepts read, write, seek and
        /// size.
        /// </summary>
        internal const int FILE_OP_DIR = 1;
        internal const int FILE_OP_FILE = 2;
        internal const int FILE_OP_ROOTS = 3;
        internal const int FILE_OP_DELETE = 4;

        /// <summary>
        /// Tag in element 0 of each queued op array. READ is followed by an int count, WRITE by a
        /// ByteSegment, SEEK by a long offset and an int mode, and SIZE by nothing.
        /// </summary>
        internal const int OP_READ = 0;
        internal const int OP_WRITE = 1;
        internal const int OP_SEEK = 2;
        internal const int OP_SIZE = 3;

        private static void DBG_OUT(string s)
        {
        }

        private int opType;
        /// <summary>
        /// CSI open mode; it is protected because subclasses decide from it how to open the file.
        /// </summary>
        protected int mode;
        private string filename;
        private NetNotification callback;
        private Thread worker;
        /// <summary>
        /// Connection object from the open hooks. It is set on the worker thread and read by close
        /// on the caller's thread, so it is still null if close comes first or opening failed.
        /// </summary>
        protected internal Object cxn;
        /// <summary>
        /// Guarded by lock(this); once true, the worker stops taking ops and most callbacks are
        /// dropped.
        /// </summary>
        private bool closed;
        /// <summary>
        /// Auto-reset signal that wakes the worker from WaitOne in nextOp whenever an op is queued
        /// or close is called.
        /// </summary>
        private AutoResetEvent queueEvent;
        /// <summary>
        /// Pending ops, created only for FILE_OP_FILE and touched only under lock(this). The public
        /// op methods check opType first, so they never reach a null queue.
        /// </summary>
        private Fifo queue;

        // abstract methods filled in by OS depenent subclass
        protected abstract Object openFileDirConnection(string dirname);

        /// <summary>
        /// Used when mode is READ; every other mode goes through openFileRWConnection.
        /// </summary>
        protected abstract Object openFileReadConnection(string filename);

        protected abstract Object openFileRWConnection(string filename);

        /// <summary>
        /// Yields the entry names of the opened directory. Each name is passed to toDirectoryName
        /// to decide whether it is reported as a directory or as a file.
        /// </summary>
        protected abstract IEnumerator enumerateFileDirEntries(Object cxn);

        /// <summary>
        /// Returns a non-null name for a subdirectory and null for anything else.
        /// </summary>
        protected abstract String toDirectoryName(String dirname, String entry);

        /// <summary>
        /// Worker-side counterpart of the public seek overload; the position it returns is what
        /// queueSeeked passes on.
        /// </summary>
        protected abstract long seek(Object cxn, long offset, int mode);

        protected abstract void closeDirConnection(Object cxn);

        protected abstract void closeFileConnection(Object cxn);

        /// <summary>
        /// A null result counts as no roots.
        /// </summary>
        protected abstract string[] enumerateRoots();

        // protect the subclasss from inconsistency between the 'closed' flag and its corresponding member variable
        public virtual bool Closed
        {
            get
            {
                lock (this)
                {
                    return closed;
                }
            }
        }

        // abstract methods, called on worker thread, implemented in subclass
        protected abstract void delete(String filename);

        /// <summary>
        /// Returns the number of bytes read, or a negative number at end of data; readWriteFile
        /// keeps calling it until the request is met or the result goes negative.
        /// </summary>
        protected abstract int read(Object cxn, byte[] buf, int off, int len);

        protected abstract void write(Object cxn, byte[] buf, int off, int len);

        protected abstract long getFileSize(Object cxn);

        /// <summary>
        /// Called from a finally on the worker once readWriteFile ends, whether it ended through
        /// close or through an exception.
        /// </summary>
        protected abstract void closeFileStreams(Object cxn);


        /// <summary>
        /// The thread is started last, after every field it reads has been set. Because it starts
        /// inside this base constructor, the worker can call subclass overrides before any subclass
        /// constructor body has run.
        /// </summary>
        public AbstractFileOp(int opType, String filename, int mode, NetNotification callback)
        {
            this.opType = opType;
            this.filename = filename;
            this.callback = callback;
            worker = new Thread(Run);
            this.mode = mode;
            if (opType == FILE_OP_FILE)
            {
                queue = new Fifo();
            }
            queueEvent = new AutoResetEvent(false);
            worker.Start();
        }
        // ### Methods that may be called from any thread
        public override string ToString()
        {
            return "Socket" + GetHashCode();
        }
        // #### the worker code

        public void Run()
        {
            try
            {
                DBG_OUT("started worker thread");
                runWorker();
            }
            finally
            {
                DBG_OUT("ending worker thread");
            }
        }

        /// <summary>
        /// Body of the worker: performs the operation for opType and reports its results. Any
        /// exception from a hook is caught at the bottom and sent as a single onError, unless close
        /// has already happened.
        /// </summary>
        protected virtual void runWorker()
        {
            try
            {
                switch (opType)
                {

                    case FILE_OP_DIR:
                        DBG_OUT("opening dir connection to " + filename);
                        cxn = openFileDirConnection(filename);
                        queueEvent.Set();
                        DBG_OUT("enumerating entries");
                        IEnumerator list = enumerateFileDirEntries(cxn);
                        while (list.MoveNext())
                        {

                            // Convert.ToString turns a null entry into an empty string rather than
                            // throwing.
                            String entry = Convert.ToString(list.Current);
                            DBG_OUT("got entry " + entry);
                            string d = toDirectoryName(filename, entry);

                            // A subdirectory is reported under the name toDirectoryName returns;
                            // anything else is reported as a file under its raw entry name.
                            if (d != null)
                            {
                                queueDirEntry(d, true);
                            }
                            else
                            {
                                queueDirEntry(entry, false);
                            }

                        }
                        // Ends the listing with onEndOfData after the last entry.
                        queueEndOfData();
                        break;

                    case FILE_OP_FILE:
                        DBG_OUT("opening file connection to " + filename);
                        // READ opens read-only; WRITE, RW and APPEND all open read-write.
                        if (mode == CSI.READ)
                        {
                            cxn = openFileReadConnection(filename);
                        }
                        else
                        {
                            cxn = openFileRWConnection(filename);
                        }
                        if (mode == CSI.APPEND)
                        {
                            // appending starts at the end of the file
                            seek(cxn, 0, CSI.SEEK_END);
                        }
                        // A pending signal only makes the next WaitOne in nextOp return at once
                        // and recheck the queue, so this extra set costs one more pass of that
                        // loop.
                        queueEvent.Set();

                        // The try starts only after opening succeeded, so closeFileStreams never
                        // receives a connection from a failed open.
                        try
                        {
                            // onOpened goes out before any op runs; ops queued earlier wait in the
                            // Fifo.
                            queueOpened();
                            readWriteFile();
                        }
                        finally
                        {

                            DBG_OUT("closing file");

                            closeFileStreams(cxn);
                        }
                        break;

                    case FILE_OP_ROOTS:
                        DBG_OUT("opening dir connection to enumerate roots");
                        string[] roots = enumerateRoots();
                        // A null array from enumerateRoots counts as zero roots.
                        int rootCount = roots == null ? 0 : roots.Length;
                        DBG_OUT("got " + rootCount + " roots");
                        for (int i = 0; i < rootCount; i++)
                        {
                            DBG_OUT("found root " + roots[i]);
                            // Each root is reported as a directory, and onEndOfData follows the
                            // last one.
                            queueDirEntry(roots[i], true);
                        }
                        queueEndOfData();
                        break;

                    case FILE_OP_DELETE:
                        // A failing delete throws, which skips onRemoved and lands in the catch
                        // below as an error.
                        delete(filename);
                        queueRemoved();
                        break;
                }
            }
            catch (Exception t)
            {
                // An exception after close is swallowed with no callback.
                if (!Closed)
                {
                    queueError(ERROR_GENERAL, t);
                }
            }
        }

        // read/write code

        private void readWriteFile()
        {
            // buf is shared across reads, and filled marks how much of it has been handed out.
            // Starting filled at BLOCK_SIZE forces a fresh array on the first read.
            byte[] buf = null;
            int filled = BLOCK_SIZE;
            object[] op;

            // Loops until nextOp returns null, which happens only after close.
            while ((op = nextOp()) != null)
            {
                switch ((int)op[0])
                {
                    case OP_READ:
                        {
                            int left = (int)op[1];
                            // A request for zero bytes skips this loop and produces no callback at
                            // all.
                            while (left > 0)
                            {
                                // New bytes always go past filled or into a fresh array, so slices
                                // already passed to onPacket are never overwritten. With
                                // BLOCK_SIZE 2048, a read of 3000 gives packets of 2048 and 952
                                // bytes from two arrays, and a following read of 500 lands at
                                // offset 952 of the second array.
                                if (filled >= BLOCK_SIZE)
                                {
                                    // allocate a new packet
                                    buf = new byte[BLOCK_SIZE];
                                    filled = 0;
                                }
                                // attempt to fill the buffer, but read no more
                                // than the current request asks for
                                int n = read(cxn, buf, filled, Math.Min(left, BLOCK_SIZE - filled));
                                // A negative count means end of file. It ends the request early
                                // with one onEndOfData, even if fewer bytes were delivered than
                                // were asked for.
                                if (n < 0)
                                {
                                    // no more data
                                    left = 0;
                                    queueEndOfData();
                                }
                                else if (n > 0)
                                {
                                    // got some bytes
                                    queuePacket(buf, filled, n);
                                    filled += n;
                                    left -= n;
                                    // A request met in full also ends with onEndOfData, so a
                                    // completed request finishes with that call either way.
                                    if (left <= 0)
                                    {
                                        queueEndOfData();
                                    }
                                }
                            }
                            break;
                        }
                    case OP_WRITE:
                        {
                            // Writes the whole segment in one call, then reports onWritten.
                            ByteSegment bytes = (ByteSegment)op[1];
                            write(cxn, bytes.m_bytes, bytes.m_offset, bytes.m_length);
                            queueWritten();
                            break;
                        }
                    case OP_SEEK:
                        // The mode was already checked by the public seek; the position the hook
                        // returns goes to onSeeked.
                        queueSeeked(seek(cxn, (long)op[1], (int)op[2]));
                        break;
                    case OP_SIZE:
                        queueSize(getFileSize(cxn));
                        break;
                }
            }
        }

        // write to a stream or socket
        public virtual void write(ByteSegment bytes, int timeout)
        {
            // Only queues the op; the write happens later on the worker and onWritten reports it.
            // It is allowed only for a file whose mode has the WRITE or APPEND bit, and timeout is
            // not used.
            if (opType != FILE_OP_FILE || !(((mode & CSI.WRITE) > 0) || ((mode & CSI.APPEND) > 0)))
            {
                throw new ArgumentException("file not opened for writing");
            }
            lock (this)
            {
                queue.add(new object[] { OP_WRITE, bytes });
                queueEvent.Set();
            }
        }
        // wait for next op from another thread
        private Object[] nextOp()
        {
            while (true)
            {
                lock (this)
                {
                    if (Closed)
                    {
                        return null;
                    }
                    if (!queue.Empty)
                    {
                        return (Object[])queue.remove();
                    }
                }
                queueEvent.WaitOne();
            }
        }

        // read some bytes from a stream or socket
        public virtual void read(int n)
        {
            // Queues a request for n bytes, whose results arrive as onPacket calls followed by
            // onEndOfData. Negative counts are rejected here, while zero is queued.
            if (opType != FILE_OP_FILE)
            {
                throw new ArgumentException("file not opened for reading");
            }
            if (n < 0)
            {
                throw new ArgumentException("read: count must be postive");
            }
            lock (this)
            {
                queue.add(new object[] { OP_READ, n });
                queueEvent.Set();
            }
        }

        // seek to a position in a file or a stream
        public virtual void seek(long offset, int mode)
        {
            if (opType != FILE_OP_FILE)
            {
                throw new ArgumentException("not seekable");
            }
            // Rejects an unknown mode on the caller's thread before queueing, so the worker only
            // ever sees SEEK_SET, SEEK_CUR or SEEK_END.
            switch (mode)
            {
                case CSI.SEEK_SET:
                case CSI.SEEK_CUR:
                case CSI.SEEK_END:
                    break;
                default:
                    throw new ArgumentException("#3 :invalid mode");
            }
            lock (this)
            {
                queue.add(new object[] { OP_SEEK, offset, mode });
                queueEvent.Set();
            }
        }

        // get the size of a file
        public virtual void size()
        {
            // The length is not returned here; it arrives later through onSize.
            if (opType != FILE_OP_FILE)
            {
                throw new ArgumentException("size on non-file");
            }
            lock (this)
            {
                queue.add(new object[] { OP_SIZE });
                queueEvent.Set();
            }
        }

        // close the connection to the dir or file - after this, you can't call any other methods
        public virtual void close()
        {
            // The flag is set and the worker woken under the lock, so a second close returns at
            // once and the worker's next nextOp returns null. The connection is then closed on the
            // calling thread, possibly while the worker is inside a hook, and onClosed is sent
            // even if that close throws.
            lock (this)
            {
                if (Closed)
                {
                    return;
                }
                closed = true;
                // wake up the worker
                queueEvent.Set();
            }
            // let the subclass do something here
            try
            {
                // cxn stays null for ROOTS and DELETE, which never set it, and for any operation
                // the worker has not opened yet.
                if (cxn != null)
                {
                    switch (opType)
                    {
                        case FILE_OP_DIR:
                            DBG_OUT("closing directory connection");
                            closeDirConnection(cxn);
                            break;

                        case FILE_OP_FILE:
                            DBG_OUT("closing file connection");
                            closeFileConnection(cxn);
                            break;
                    }
                }
            }
            finally
            {
                queueClosed();
            }
        }

        public virtual void shutdown(int how)
        {
            // File operations are not sockets, so half-closing is refused.
            throw new ArgumentException("not a socket");
        }

        // pass messages from the worker to the callback
        protected internal virtual void queueOpened()
        {
            // Each queue method calls the callback directly on the worker thread and drops the
            // call after close. queueRemoved and queueClosed are the exceptions and always call
            // it.
            if (!Closed)
            {
                callback.onOpened(this);
            }
        }

        public virtual void queuePacket(byte[] bytes, int offset, int length)
        {
            // Passes a slice of the worker's shared buffer; only the bytes from offset for length
            // belong to this packet.
            if (!Closed)
            {
                callback.onPacket(this, bytes, offset, length);
            }
        }

        protected internal virtual void queueDirEntry(String entry, bool isdir)
        {
            if (!Closed)
            {
                if (isdir)
                {
                    callback.onDirectory(this, entry);
                }
                else
                {
                    callback.onFile(this, entry);
                }
            }
        }

        protected internal virtual void queueEndOfData()
        {
            if (!Closed)
            {
                callback.onEndOfData(this);
            }
        }

        protected internal virtual void queueRemoved()
        {
            // Not gated on Closed, so it is sent even after close.
            callback.onRemoved(this);
        }

        protected internal virtual void queueError(int code, Exception t)
        {
            // Sends the exception's full ToString text as the message.
            queueError(code, t.ToString());
        }

        protected internal virtual void queueError(int code, String message)
        {
            if (!Closed)
            {
                callback.onError(this, code, message);
            }
        }

        protected internal virtual void queueSeeked(long offset)
        {
            if (!Closed)
            {
                callback.onSeeked(this, offset);
            }
        }

        protected internal virtual void queueWritten()
        {
            if (!Closed)
            {
                callback.onWritten(this);
            }
        }

        protected internal virtual void queueSize(long fileLength)
        {
            if (!Closed)
            {
                callback.onSize(this, fileLength);
            }
        }

        protected internal virtual void queueClosed()
        {
            // Not gated on Closed; close calls it once, from its finally.
            callback.onClosed(this);
        }
    }
}
