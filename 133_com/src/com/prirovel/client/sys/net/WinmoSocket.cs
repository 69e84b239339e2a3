/*
 * Holds the state of one HTTP exchange as it passes through WinmoNet's asynchronous callbacks: the
 * listener to notify, the request, the response, the POST body and a read buffer created on
 * demand. Only close does any work, and only for HTTP, where it releases the response and reports
 * onClosed once. Every other operation throws NotImplementedException.
 */
using System;
using System.Net;
using System.IO.IsolatedStorage;


namespace com.prirovel.client.sys.net
{
    public class WinmoSocket : CSISocket
    {
        /// <summary>
        /// Starts true and is cleared by the first HTTP close, so onClosed is sent at most once.
        /// </summary>
        private bool isOpen;
        public CSISocketType type;
        public NetNotification notifications;

        // http data

        public String HttpUrl;
        public HttpWebRequest HttpRequest;
        public HttpWebResponse HttpResponse;
        public ByteSegment HttpPostBody;
        public int ReadBufferSize;
        private byte[] _ReadBuffer = null;
        /// <summary>
        /// Allocated on the first get while empty, provided ReadBufferSize is positive. Setting it
        /// to null makes the next get allocate a new array of ReadBufferSize bytes. With a size of
        /// 0 the getter returns null.
        /// </summary>
        public byte[] ReadBuffer
        {
            get
            {
                if (_ReadBuffer == null && ReadBufferSize > 0)
                {
                    _ReadBuffer = new byte[ReadBufferSize];
                }
                return _ReadBuffer;
            }
            set
            {
                _ReadBuffer = value;
            }
        }


        public WinmoSocket(CSISocketType st, int buffersize)
        {
            type = st;
            ReadBufferSize = buffersize;
            isOpen = true;
        }

        public void write(ByteSegment bytes, int timeout)
        {
            switch (type)
            {
                case CSISocketType.HTTP:
                    throw new NotImplementedException();
                case CSISocketType.FILE:
                    throw new NotImplementedException();
                default:
                    throw new NotImplementedException();
            }
        }

        public void shutdown(int how)
        {
            switch (type)
            {
                case CSISocketType.HTTP:
                    throw new NotImplementedException();
                case CSISocketType.FILE:
                    throw new NotImplementedException();
                default:
                    throw new NotImplementedException();
            }
        }

        public void read(int n)
        {
            throw new NotImplementedException();
        }

        public void size()
        {
            throw new NotImplementedException();
        }

        public void seek(long offset, int mode)
        {
            throw new NotImplementedException();
        }

        public void close()
        {
            if (type == CSISocketType.HTTP)
            {
                // The response is closed and cleared, so a second close skips it. Because isOpen
                // is by then false, the second close also sends nothing.
                if (HttpResponse != null)
                {
                    HttpResponse.Close();
                    HttpResponse = null;
                }
                if (isOpen)
                {
                    notifications.onClosed(this);
                    isOpen = false;
                }
            }
            else
            {
                switch (type)
                {
                    // Non-HTTP types throw on close.
                    default:
                        throw new NotImplementedException();
                }
            }
        }
    }
}
