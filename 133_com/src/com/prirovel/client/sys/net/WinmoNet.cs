/*
 * Implements the network and storage services on the phone. TCP and UDP go to WinmoNetSocket, HTTP
 * runs here on HttpWebRequest, and file and directory work goes to IsolatedStorageSocket. An HTTP
 * call returns a WinmoSocket at once and then continues through a chain of asynchronous callbacks:
 * the body write (only for a POST with a body), then the response headers, then repeated body
 * reads. Each step reports to the socket's NetNotification. Failures inside the chain go to
 * onError with code -1 instead of being thrown. The WinmoSocket carries the request, response,
 * POST body and read buffer from one callback to the next.
 */
using System;
using System.Windows;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.IO.IsolatedStorage;

using Microsoft.Phone;
using Microsoft.Phone.Net.NetworkInformation;
namespace com.prirovel.client.sys.net
{
    public class WinmoNet : AbstractNet
    {
        /// <summary>
        /// Size of each HTTP read buffer, and the most bytes a single body read can deliver.
        /// </summary>
        private const int BUFFER_SIZE = 8092;

        // get hardware string to send to server
        private static string HARDWARE = getHardwareName();

        
        public WinmoNet(Schedule schedule):base(schedule)
        {
        }

        /// <summary>
        /// Builds the default User-Agent from the device's extended properties. When both are found
        /// it joins manufacturer and name with a space; when only one is found it returns that one;
        /// when neither is found it returns null. It runs once, when the static HARDWARE field is
        /// initialised.
        /// </summary>
        private static string getHardwareName()
        {
            string DeviceName = null;
            object deviceName = null;
            string DeviceManufacturer = null;
            object deviceManufacturer = null;
            //Get service
            if (Microsoft.Phone.Info.DeviceExtendedProperties.TryGetValue("DeviceName", out deviceName))
            {
                DeviceName = deviceName as string;
            }
            if (Microsoft.Phone.Info.DeviceExtendedProperties.TryGetValue("DeviceManufacturer", out deviceManufacturer))
            {
                DeviceManufacturer = deviceManufacturer as string;
            }
            // Current hardware name
            if ((DeviceManufacturer == null) && (DeviceName == null))
            {
                return null;
            }
            if (DeviceManufacturer == null)
            {
                return DeviceName;
            }
            if (DeviceName == null)
            {
                return DeviceManufacturer;
            }
            return DeviceManufacturer + " " + DeviceName;
        }

        /// <summary>
        /// Returns a fixed message instead of an address on this platform.
        /// </summary>
        public static string getMacAddress()
        {
            return "not supported on wp7";
        }

        protected internal override AbstractFileOp createFile(int op, string path, int mode, NetNotification callback)
        {
            throw new NotImplementedException();
        }

        public override CSISocket socket(String host, int port, NetNotification callback, int timeout, NetOptions options)
        {
            // TCP sockets get the caller's timeout, while the datagram variant below passes -1.
            return new WinmoNetSocket(host, port, callback, timeout, options, WinmoSocketType.TCP);
        }

        public override CSISocket dgram(String host, int port, NetNotification callback, NetOptions options)
        {
            return new WinmoNetSocket(host, port, callback, -1, options, WinmoSocketType.UDP);
        }

        public override CSISocket http(String url, NetNotification callback, String[][] headers, ByteSegment body, String method, int timeout, NetOptions options)
        {
            // The socket is created before anything can fail, so every error path has a socket to
            // report against and to return.
            WinmoSocket sock = new WinmoSocket(CSISocketType.HTTP, BUFFER_SIZE);
            sock.notifications = callback;
            sock.HttpUrl = url;

            HttpWebRequest request = null;
            // post is true only for an exact, case-sensitive "POST" that has a body. It decides
            // below whether a Content-Type header is applied.
            bool post = String.Compare(method, "POST") == 0 && body != null;
            try
            {
                request = WebRequest.CreateHttp(url);
                // Interface 1 requests a non-cellular network and 2 requests cellular. An
                // interface of -1, or a set APN, is reported through onError, but the request
                // still goes ahead.
                if (options != null)
                {
                    // if we need to specify an interface
                    if (options.iface == 1)
                    {
                        request.SetNetworkRequirement(Microsoft.Phone.Net.NetworkInformation.NetworkSelectionCharacteristics.NonCellular);
                    }
                    else if (options.iface == 2)
                    {
                        request.SetNetworkRequirement(Microsoft.Phone.Net.NetworkInformation.NetworkSelectionCharacteristics.Cellular);
                    }
                    else if (options.iface == -1)
                    {
                        sock.notifications.onError(sock, -1, "INVALID NETINTERFACE");
                    }
                    if (options.apn != null)
                    {
                        sock.notifications.onError(sock, -4, "APN NOT SUPPORTED ON WP7");
                    }                    
                }
            }
            catch (UriFormatException uex)
            {
                // After a URL failure the socket is returned without an HttpRequest, so no
                // callback chain starts.
                sock.notifications.onError(sock, -1, string.Format("HTTP bad url {0}", uex.Message));
                return sock;
            }
            catch (Exception e)
            {
                sock.notifications.onError(sock, -1, string.Format("HTTP bad url {0}", e.Message));
                return sock;
            }
            sock.HttpRequest = request;
            
            bool userAgentSet = false;
            if (headers != null)
            {
                foreach (String[] h in headers)
                {
                    // Header names are matched exactly and case-sensitively. Content-Type is
                    // applied only to a POST with a body and is dropped otherwise.
                    if (h[0].CompareTo("ContentType") == 0 || h[0].CompareTo("Content-Type") == 0)
                    {
                        if (post)
                        {
                            request.ContentType = h[1];
                        }
                    }
                    else if (h[0].CompareTo("Accept") == 0)
                    {
                        request.Accept = h[1];
                    }
                    else if (h[0].CompareTo("Method") == 0)
                    {
                        // This value does not last, because the method argument is assigned after
                        // the loop.
                        request.Method = h[1];
                    }
                    else if (h[0].CompareTo("UserAgent") == 0)
                    {
                        request.UserAgent = h[1];
                        userAgentSet = true;
                    }
                    else
                    {
                        try
                        {
                            request.Headers[h[0]] = h[1];
                        }
                        catch (Exception)
                        {
                            //if some of the http headers are restricted, error will be adding to header collection
                        }
                    }
                }
            }
            // include hardware name in client string if user agent isn't already set
            if (!userAgentSet)
            {
                // HARDWARE is null when the device reports neither property.
                request.UserAgent = HARDWARE;
            }
            
            // This is set after the header loop, so the method argument overrides any Method
            // header.
            request.Method = method;
            try
            {
                // A POST with a body first obtains the request stream, and HttpWriteCallback
                // writes the body. Any other request asks for the response directly.
                if (String.Compare(method, "POST") == 0 && body != null)
                {
                    sock.HttpPostBody = body;
                    request.BeginGetRequestStream(new AsyncCallback(HttpWriteCallback), sock);
                }
                else
                {
                    request.BeginGetResponse(new AsyncCallback(HttpResponseCallback), sock);
                }
            }
            catch (WebException wex)
            {
               sock.notifications.onError(sock, -1, string.Format("HTTP request failed {0}", wex.Status));
            }
            catch (Exception e)
            {
                sock.notifications.onError(sock, -1, string.Format("HTTP request failed {0}", e.Message));
            }
            return sock;
        }

        private static void HttpWriteCallback(IAsyncResult asynchronousResult)
        {
            WinmoSocket sock = (WinmoSocket)asynchronousResult.AsyncState;

            try
            {
                // The body segment is written and the stream closed to complete the request; only
                // then is the response requested.
                Stream postStream = sock.HttpRequest.EndGetRequestStream(asynchronousResult);
                postStream.Write(sock.HttpPostBody.m_bytes, sock.HttpPostBody.m_offset, sock.HttpPostBody.m_length);
                postStream.Close();

                sock.HttpRequest.BeginGetResponse(new AsyncCallback(HttpResponseCallback), sock);
            }
            catch (WebException wex)
            {
               sock.notifications.onError(sock, -1, string.Format("HTTP write failed {0}", wex.Status));
            }
            catch (Exception e)
            {
                sock.notifications.onError(sock, -1, string.Format("HTTP write failed {0}", e.Message));
            }
        }

        private static void PostHttpResponse(HttpWebResponse resp, WinmoSocket sock)
        {
            // Reports the numeric status code and the headers as name/value pairs with lower-cased
            // names; for example, Content-Type: text/html becomes {"content-type", "text/html"}.
            // With no headers, the array passed on is null.
            int httpresp = (int)resp.StatusCode;
            String[][] headerField = null;
            if (resp.Headers.Count > 0)
            {
                headerField = new String[resp.Headers.Count][];
                int i = 0;
                String[] keys = resp.Headers.AllKeys;
                for (int a = 0; a < keys.Length; a++)
                {
                    String val = resp.Headers[keys[a]];
                    headerField[i] = new String[2];
                    headerField[i][0] = keys[a].ToLower();
                    headerField[i][1] = val;
                    i++;
                }
            }
            sock.notifications.onHeaders(sock, httpresp, headerField);
        }

        private static void HttpResponseCallback(IAsyncResult asynchronousResult)
        {
            WinmoSocket sock = (WinmoSocket)asynchronousResult.AsyncState;

            try
            {
                try
                {
                    HttpWebRequest myHttpWebRequest = sock.HttpRequest;
                    if (!myHttpWebRequest.HaveResponse)
                    {
                        // Without a response there is nothing to read, so the chain ends here with
                        // onError.
                        sock.notifications.onError(sock, -1, "HTTP response failed");
                        return;
                    }
                    // Headers are reported before the first body read is posted, so onHeaders
                    // comes before every onPacket.
                    sock.HttpResponse = (HttpWebResponse)myHttpWebRequest.EndGetResponse(asynchronousResult);
                    PostHttpResponse(sock.HttpResponse, sock);

                    Stream response = sock.HttpResponse.GetResponseStream();
                    response.BeginRead(sock.ReadBuffer, 0, BUFFER_SIZE, new AsyncCallback(HttpReadCallBack), sock);

                }
                catch (WebException webex)
                {
                    // skip to handling response status error
                    HttpWebResponse resp = (HttpWebResponse)webex.Response;
                    // Send the headers for the response code
                    if (resp != null) PostHttpResponse(resp, sock);
                    // check to see if this is a proper response
                    HttpWebResponse errorResp = webex.Response as HttpWebResponse;
                    // Error statuses such as 404 arrive as a WebException that carries the
                    // response. Its headers are reported and its body is read exactly like a
                    // successful one.
                    if (errorResp != null)
                    {
                        sock.HttpResponse = errorResp;
                        Stream response = sock.HttpResponse.GetResponseStream();
                        response.BeginRead(sock.ReadBuffer, 0, BUFFER_SIZE, new AsyncCallback(HttpReadCallBack), sock);
                    }
                    // requst truly failed
                    else
                    {
                        // With no response at all, the chain ends with onEndOfData and no onError.
                        sock.notifications.onEndOfData(sock);
                    }
                }
            }
            catch (Exception e)
            {
                // Also catches failures thrown while handling the WebException above.
                sock.notifications.onError(sock, -1, string.Format("HTTP response failed {0}", e.Message));
            }
        }

        private static void HttpReadCallBack(IAsyncResult asyncResult)
        {
            WinmoSocket sock = (WinmoSocket)asyncResult.AsyncState;
            try
            {
                // The stream is fetched again from the stored response on every read.
                Stream respStream = sock.HttpResponse.GetResponseStream();
                int n = respStream.EndRead(asyncResult);
                if (n > 0)
                {
                    byte[] buffer = sock.ReadBuffer;
                    // The filled array goes to the listener and the property is cleared. The
                    // ReadBuffer getter then allocates a new array for the next read, so the
                    // delivered bytes are never overwritten.
                    sock.ReadBuffer = null;
                    sock.notifications.onPacket(sock, buffer, 0, n);
                    // The next read is posted only after onPacket returns, so packets arrive in
                    // order, one at a time.
                    respStream.BeginRead(sock.ReadBuffer, 0, BUFFER_SIZE, new AsyncCallback(HttpReadCallBack), sock);
                }
                else
                {
                    // A zero-byte read marks the end of the body.
                    sock.notifications.onEndOfData(sock);
                }
            }
            catch (WebException wex)
            {
                sock.notifications.onError(sock, -1, string.Format("HTTP read failed {0}", wex.Status));
            }
            catch (Exception e)
            {
                sock.notifications.onError(sock, -1, string.Format("HTTP read failed {0}", e.Message));
            }
        }

        public override CSISocket sms(String address, String message, NetNotification callback)
        {
            // Opens the compose screen filled in with the address and text, where the user sends
            // the message. The method returns null.
            Microsoft.Phone.Tasks.SmsComposeTask task = new Microsoft.Phone.Tasks.SmsComposeTask();
            task.To = address;
            task.Body = message;
            task.Show();
            return null;
        }

        public override CSISocket dir(String dirname, NetNotification callback)
        {
            IsolatedStorageSocket sock = new IsolatedStorageSocket(CSISocketType.DIR);
            sock.notifications = callback;
            if (dirname == null)
            {
                // With no name, the current directory "." is reported and nothing is enumerated.
                sock.path = ".";
                sock.notifications.onDirectory(sock, sock.path);
            }
            else
            {
                sock.path = dirname;
                sock.enumerate();
            }
            // onEndOfData is reported in both branches, right after the listing work here returns.
            sock.notifications.onEndOfData(sock);
            return sock;
        }

        public override CSISocket file(String path, int mode, NetNotification callback)
        {
            IsolatedStorageSocket sock = new IsolatedStorageSocket(CSISocketType.FILE);
            // The socket gets its path, callback and mode before open() runs on it.
            sock.path = path;
            sock.notifications = callback;
            sock.mode = mode;
            sock.open();
            return sock;
        }

        public override void remove(String path, NetNotification callback)
        {
            IsolatedStorageSocket sock = new IsolatedStorageSocket(CSISocketType.FILE);
            sock.path = path;
            sock.notifications = callback;
            sock.delete();
        }

        public override void mkdir(String path, NetNotification callback)
        {
            IsolatedStorageSocket sock = new IsolatedStorageSocket(CSISocketType.DIR);
            sock.path = path;
            sock.notifications = callback;
            sock.create();
        }

        public override void rmdir(String path, NetNotification callback)
        {
            IsolatedStorageSocket sock = new IsolatedStorageSocket(CSISocketType.DIR);
            sock.path = path;
            sock.notifications = callback;
            sock.delete();
        }

        public override long[] availfs()
        {
            IsolatedStorageSocket sock = new IsolatedStorageSocket(CSISocketType.DIR);
            // Free-space figures come from a DIR-type IsolatedStorageSocket created only for this
            // call.
            return sock.availfs();
        }
    }
}
