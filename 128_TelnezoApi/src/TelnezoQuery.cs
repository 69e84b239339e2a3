using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Telnezo.Api.Model;
using Telnezo.Api.Request;
using Windows.Storage;

namespace Telnezo.Api
{
    /// <summary>
    /// One HTTP request for an operation of the service: the operation's method and URL (the service's root when there is
    /// no operation), the device's code in a header, and the body: a part of a file, a whole file, or the JSON of a request.
    /// Keeps the response or the failure for the responses' status.
    /// </summary>
    public class TelnezoQuery
    {
        /// <summary>The service's root; the setting TELNEZO_API_URL.</summary>
        public static string TelnezoServices = Environment.GetEnvironmentVariable("TELNEZO_API_URL");

        public const string DeviceCodeHeader = "X-VYAPI-DEVICE-CODE";

        private readonly Operation operation;
        private readonly string parameters;
        private byte[] body;
        private string contentType;

        public TelnezoQuery(Operation operation)
        {
            this.operation = operation;
        }

        /// <summary>The parameters are added to the operation's URL.</summary>
        public TelnezoQuery(Operation operation, string parameters) : this(operation)
        {
            this.parameters = parameters;
        }

        public string Content { get; set; }
        public string ErrorContent { get; private set; }
        public WebException Exception { get; private set; }
        public HttpWebResponse Response { get; private set; }

        public bool IsSuccessStatusCode
        {
            get { return Response != null && (int)Response.StatusCode >= 200 && (int)Response.StatusCode < 300; }
        }

        public Uri RequestUri
        {
            get
            {
                string url = operation != null ? operation.Url : TelnezoServices;
                return new Uri(url + parameters, UriKind.Absolute);
            }
        }

        public void SetPostValue(object value)
        {
            var part = value as FileContent;
            var file = value as StorageFile;
            if (part != null || file != null)
            {
                byte[] bytes = File.ReadAllBytes((part != null ? part.File : file).Path);
                if (part != null)
                {
                    int offset = (int)Math.Min(part.Part.Offset, (ulong)bytes.Length);
                    int length = (int)Math.Min(part.Part.ContentLength, (ulong)(bytes.Length - offset));
                    Array.Copy(bytes, offset, bytes = new byte[length], 0, length);
                }
                body = bytes;
                contentType = "application/octet-stream";
            }
            else
            {
                body = Encoding.UTF8.GetBytes(ObjectFactory.SerializeObject(value));
                contentType = "application/json";
            }
        }

        /// <summary>
        /// The response's body; null when the request failed, and a closed stream when the service asks for the user to
        /// sign in again (401), so that the client can do that and try once more.
        /// </summary>
        public async Task<Stream> GetAsync(CancellationTokenSource cancelToken)
        {
            var request = WebRequest.CreateHttp(RequestUri);
            request.Method = operation != null && !string.IsNullOrEmpty(operation.Method) ? operation.Method : "GET";
            request.Headers[DeviceCodeHeader] = TelnezoClient.Instance.DeviceId ?? string.Empty;
            using (cancelToken != null ? cancelToken.Token.Register(request.Abort) : default(CancellationTokenRegistration))
            {
                try
                {
                    if (body != null)
                    {
                        request.ContentType = contentType;
                        using (var stream = await request.GetRequestStreamAsync())
                        {
                            await stream.WriteAsync(body, 0, body.Length);
                        }
                    }
                    Response = (HttpWebResponse)await request.GetResponseAsync();
                    var content = new MemoryStream();
                    using (var stream = Response.GetResponseStream())
                    {
                        await stream.CopyToAsync(content);
                    }
                    content.Position = 0;
                    return content;
                }
                catch (WebException e)
                {
                    Exception = e;
                    var failed = e.Response as HttpWebResponse;
                    if (failed == null)
                    {
                        return null;
                    }
                    using (var reader = new StreamReader(failed.GetResponseStream()))
                    {
                        ErrorContent = reader.ReadToEnd();
                    }
                    if (failed.StatusCode != HttpStatusCode.Unauthorized)
                    {
                        return null;
                    }
                    var closed = new MemoryStream();
                    closed.Dispose();
                    return closed;
                }
            }
        }
    }
}
