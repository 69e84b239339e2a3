/*
 * Adapts a System.Net.Sockets socket to the NetNotification callbacks. The constructor picks the
 * protocol, applies the interface option and starts an asynchronous connect. One static Completed
 * handler then dispatches on the operation: a successful connect reports onOpened, a finished send
 * posts a receive, and a finished receive reports onPacket, followed by onEndOfData for TCP. close
 * shuts the socket down and reports onClosed. read, size, seek and shutdown throw
 * NotImplementedException.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;

using com.prirovel.client.csi;

using Microsoft.Phone.Net.NetworkInformation;
namespace com.prirovel.client.sys.net
{
    /// <summary>
    /// TCP or UDP socket driven by SocketAsyncEventArgs: it connects first, then each write
    /// sends and posts exactly one receive on an args of its own.
    /// </summary>
    public class WinmoNetSocket : CSISocket
    {
        /// <summary>
        /// Created by the constructor for UDP or TCP only. InterNetwork limits it to IPv4
        /// addresses.
        /// </summary>
        public Socket m_Socket;
        /// <summary>
        /// Set to the connect's args when the connection succeeds.
        /// </summary>
        public SocketAsyncEventArgs m_SocketAsyncEventArgs;
        private NetNotification m_callback;
        /// <summary>
        /// Decides whether each received packet is followed by onEndOfData.
        /// </summary>
        private WinmoSocketType m_socketType;

        public WinmoNetSocket(String host, int port, NetNotification callback, int timeout, NetOptions options, WinmoSocketType sock_type)
        {
            SocketAsyncEventArgs socketEventArg = new SocketAsyncEventArgs();
            // DnsEndPoint lets the socket resolve the host name itself while connecting.
            DnsEndPoint hostEntry = new DnsEndPoint(host, port);

            m_callback = callback;
            m_socketType = sock_type;
            //Create a socket
            if (sock_type == WinmoSocketType.UDP)
            {
                m_Socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            }
            else if (sock_type == WinmoSocketType.TCP)
            {
                m_Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            }

            // An interface of -1, or a set APN, is reported through onError from inside the
            // constructor, but the connect still goes ahead.
            if (options != null)
            {
                // if we need to specify an interface
                if (options.iface == 1)
                {
                    m_Socket.SetNetworkRequirement(Microsoft.Phone.Net.NetworkInformation.NetworkSelectionCharacteristics.NonCellular);
                }
                else if (options.iface == 2)
                {
                    m_Socket.SetNetworkRequirement(Microsoft.Phone.Net.NetworkInformation.NetworkSelectionCharacteristics.Cellular);
                }
                else if (options.iface == -1)
                {
                    m_callback.onError(this, -1, "INVALID NETINTERFACE");
                }
                if (options.apn != null)
                {
                    m_callback.onError(this, -4, "APN NOT SUPPORTED ON WP7");
                }                    
            }
            

            //Assign callback
            socketEventArg.Completed += new EventHandler<SocketAsyncEventArgs>(SocketEventArg_Completed);
            //TCP is connection oriented, so need to connect first.
            socketEventArg.RemoteEndPoint = hostEntry;
            socketEventArg.UserToken = this;
            // The connect runs asynchronously, so the constructor returns before onOpened or any
            // connect error is reported.
            m_Socket.ConnectAsync(socketEventArg);

            
        }

        /// <summary>
        /// Each args carries its WinmoNetSocket in UserToken, which lets one static handler serve
        /// every instance.
        /// </summary>
        static void SocketEventArg_Completed(object sender, SocketAsyncEventArgs e)
        {
            switch (e.LastOperation)
            {
                case SocketAsyncOperation.Connect:
                    {
                        WinmoNetSocket winsocket = e.UserToken as WinmoNetSocket;
                        if (e.SocketError != System.Net.Sockets.SocketError.Success)
                        {
                            // A failed connect reports the socket error code and stops, so
                            // onOpened is never sent.
                            winsocket.m_callback.onError(winsocket, (int)e.SocketError, "Socked Error on Connect: " + e.ToString());
                            break;
                        }

                        // The connect's args are kept here; write needs the connection, so it
                        // must not be called before onOpened.
                        winsocket.m_SocketAsyncEventArgs = e;
                        winsocket.SendConnected();

                        break;
                    }
                case SocketAsyncOperation.Receive:
                    {
                        WinmoNetSocket winsocket = e.UserToken as WinmoNetSocket;
                        if (e.SocketError != System.Net.Sockets.SocketError.Success)
                        {
                            // The receive error is reported, and onPacket still follows with
                            // whatever byte count the args hold.
                            winsocket.m_callback.onError(winsocket, (int)e.SocketError, "Socked Error on Receive! " + e.ToString());
                        }
                        ProcessOnRead(e);
                        break;
                    }
                case SocketAsyncOperation.Send:
                    {
                        WinmoNetSocket winsocket = e.UserToken as WinmoNetSocket;
                        if (e.SocketError != System.Net.Sockets.SocketError.Success)
                        {
                            winsocket.m_callback.onError(winsocket, (int)e.SocketError, "Socked Error on Send! " + e.ToString());
                        }
                        // The receive reuses the send's args and buffer. A receive that completes
                        // at once raises no event, so it is processed here directly.
                        bool willRaiseEvent = winsocket.m_Socket.ReceiveAsync(e);
                        if (!willRaiseEvent)
                        {
                            ProcessOnRead(e);
                        }

                        break;
                    }

                default:
                    // Any other completed operation throws.
                    throw new Exception("Invalid operation completed in WinmoUDPSocket!");
            }
        }

        private static void ProcessOnRead(SocketAsyncEventArgs e)
        {
            WinmoNetSocket winsocket = e.UserToken as WinmoNetSocket;
            winsocket.SendOnData(e);
        }

        private void SendOnData(SocketAsyncEventArgs e)
        {
            // The received bytes are passed in place, from the args' own buffer at its offset.
            m_callback.onPacket(this, e.Buffer, e.Offset, e.BytesTransferred);
            // For TCP each received chunk counts as a complete reply and is followed by
            // onEndOfData. UDP packets get no end marker.
            if (m_socketType == WinmoSocketType.TCP)
            {
                m_callback.onEndOfData(this);
            }
        }

        private void SendConnected()
        {

            m_callback.onOpened(this);
        }

        public void write(ByteSegment bytes, int timeout)
        {
            try
            {
                byte[] buffer = bytes.asByteArray();
                // Each write sends, then receives its reply, on args and a buffer of its own, so a
                // receive still pending from an earlier write keeps both. The receive takes at
                // most as many bytes as this write sent.
                SocketAsyncEventArgs args = new SocketAsyncEventArgs();
                args.Completed += new EventHandler<SocketAsyncEventArgs>(SocketEventArg_Completed);
                args.UserToken = this;
                args.SetBuffer(buffer, 0, buffer.Length);
                bool willRaiseEvent = m_Socket.SendAsync(args);
                if (!willRaiseEvent)
                {
                    // A send that completes at once raises no Completed event, so it is handled
                    // here as that event would be: its receive is posted.
                    SocketEventArg_Completed(m_Socket, args);
                }
                // onWritten is reported once the send has started, which may be before it
                // completes.
                m_callback.onWritten(this);
            }
            catch (System.Net.Sockets.SocketException social)
            {
                // Only SocketException is caught here; any other exception propagates to the
                // caller.
                m_callback.onError(this, social.ErrorCode, social.Message);
            }
        }

        public void shutdown(int how)
        {
            throw new NotImplementedException();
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
            try
            {
                // Shutdown is applied only to a connected TCP stream. UDP sockets and unconnected
                // ones are simply closed.
                if (m_Socket.Connected && m_socketType == WinmoSocketType.TCP)
                {
                    m_Socket.Shutdown(SocketShutdown.Both);
                }

                m_Socket.Close();

                // onClosed follows a close that succeeds. If closing throws, onError is sent
                // instead and onClosed is not.
                m_callback.onClosed(this);
            }
            catch (System.Net.Sockets.SocketException social)
            {
                m_callback.onError(this, social.ErrorCode, social.Message);
            }
            catch (Exception e)
            {
                m_callback.onError(this, -1, e.Message);
            }
        }
    }
}
