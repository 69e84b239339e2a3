using Microsoft.Phone.Info;
using SimpleJson;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Nokia.Beamer.Server
{
    /// <summary>
    /// Implements <see cref="IBeamerServerAPI"/> as internal HTTP RESTful API calls
    /// </summary>
    public class BeamerServerAPI : IBeamerServerAPI
    {
        /// <summary>
        /// Version checks and session create and delete go to this host, while granting goes to
        /// SESSION_URL. The setting BEAMER_SERVER_URL points both at another server.
        /// </summary>
        private static string ROOT_URL { get { return Environment.GetEnvironmentVariable("BEAMER_SERVER_URL") ?? "https://sb.beam.example/"; } }
        private static string SESSION_URL { get { return Environment.GetEnvironmentVariable("BEAMER_SERVER_URL") ?? "https://beam.example/"; } }
        
        // HTTP connection management
        private HttpClientHandler m_handler;
        private HttpClient m_httpClient;

        /// <summary>
        /// Creates a new instance of <see cref="BeamerServerAPI"/>.
        /// </summary>
        public BeamerServerAPI()
        {
            m_handler = new HttpClientHandler();
            m_httpClient = new HttpClient(m_handler);
            // One client and its default headers serve every call made by this instance.
            m_httpClient.DefaultRequestHeaders.Add("user-agent", CreateUserAgentString());
        }

        /// <summary>
        /// Creates a user agent string based on HTTP User-Agent header structure.
        /// </summary>
        /// <returns>User Agent String</returns>
        private string CreateUserAgentString()
        {
            String UserAgentString = "Mozilla/5.0";
            // String sent to the server.
            // date and time format used -> yyyy.mm.dd.hh.mm.ss
            UserAgentString = UserAgentString + "/" + DateTime.Now.ToString("yyyy.MM.dd.HH.mm.ss");

            // device model + platform shortName + platform version
            UserAgentString += "/unknown.unknown";

            // device model
            // device family + os name + os version + mobile browser + model
            UserAgentString += " (";
            UserAgentString += DeviceStatus.DeviceName;
            UserAgentString = UserAgentString + ", " + Environment.OSVersion.Platform.ToString();
            UserAgentString = UserAgentString + ", " + Environment.OSVersion.Version.ToString();
            UserAgentString += ", p0";
            UserAgentString += " )";

            // application name + versions
            UserAgentString += " " + "Nokia Beamer" + "/1.0.0.0" + "/1.0.0.0";

            // Everything built above is overwritten, so the header always carries this fixed
            // value.
            UserAgentString = "UserAgent";

            return UserAgentString;
        }

        #region api implementation

        /// <summary>
        /// Gets the version information from Beamer Server
        /// </summary>
        /// <param name="appVersion">The current version of running application</param>
        /// <returns>The version information</returns>
        public Task<string> GetVersionInfoAsync(String appVersion)
        {
            return GetVersionInfoInternalAsync(appVersion);
        }

        /// <summary>
        /// Internal implementation for <see cref="GetVersionInfoAsync"/>.
        /// </summary>
        /// <param name="appVersion">The current version of running application</param>
        /// <returns>The version information</returns>
        private async Task<string> GetVersionInfoInternalAsync(String appVersion)
        {

            // If you encounter the exception during https communication, 
            // please redirect them to use http instead.
            HttpRequestException exceptionSsl = null;
            // Stays null only if both requests fail, and in that case an exception is thrown
            // before it is returned.
            string result = null;

            // HTTPS communication to retrieve the version information
            string vid = "sb/config/";
            try
            {
                // Only HttpRequestException takes the fallback path; any other exception passes
                // straight to the caller.
                result = await m_httpClient.GetStringAsync(ROOT_URL + vid + appVersion);                
            }
            catch (HttpRequestException e)
            {
                exceptionSsl = e;
            }

            // Use http to communicate with backend server again if there are 
            // exceptions happened in the previous https communications.
            if (exceptionSsl != null)
            {
                // Remove 'https' then add 'http'
                String key = ROOT_URL + vid + appVersion;
                // Finds the first "https" in the whole URL, which is the scheme since ROOT_URL
                // starts with it.
                int httpIndex = key.IndexOf("https");
                if (httpIndex != -1)
                {
                    key = key.Remove(httpIndex, 5);
                    key = key.Insert(httpIndex, "http");

                    // HTTP Get request to retrieve the version information
                    try
                    {
                        result = await m_httpClient.GetStringAsync(key);                        
                    }
                    catch
                    {
                        // If plain HTTP fails too, the caller receives the original HTTPS error,
                        // not the HTTP one.
                        throw exceptionSsl;
                    }

                    // The server is reachable over http only.
                    throw new Exception("OnlySupportsHTTP");
                }  
            }

            return result;
        }

        /// <summary>
        /// Create the Session/web-link.
        /// </summary>
        /// <returns>The session id url.</returns>
        public Task<JsonObject> CreateSessionAsync()
        {
            return CreateSessionInternalAsync();
        }

        /// <summary>
        /// This function will perform http post request to request a session id(url).
        /// The return value includes the session url and the generated token.
        /// </summary>
        /// <returns>The session id(url), out source url, and the generated token.</returns>
        private async Task<JsonObject> CreateSessionInternalAsync()
        {
            var sessionId = "sb/session";

            JsonObject json = null;

            // The POST is sent with no body; the server creates the session on its own.
            var response = await m_httpClient.PostAsync(ROOT_URL + sessionId, null, CancellationToken.None);
            
            // A non-success status throws here, before the body is parsed.
            response.EnsureSuccessStatusCode();              

            //the response content should looks like as following:
            //{
            //  "token": "<token>",
            //  "num_clients": 0,
            //  "time_left": 600,
            //  "display_name": "",
            //  "session_url": "<session url>",
            //  "number_return_codes": 0
            //}
            var result = await response.Content.ReadAsStringAsync();

            // Callers read fields such as "token" and "session_url" from this object; the cast
            // throws if the body is not a JSON object.
            json = (JsonObject)SimpleJson.SimpleJson.DeserializeObject(result);

            return json;
        }

        /// <summary>
        /// This function will be used to grant the mobile device to share the phone screen based the 
        /// given token.
        /// </summary>
        /// <param name="sessionUrl">The url of the received session.</param>
        /// <param name="clientId">The client id of the target mobile device. It can be retrived when we request a session id.</param>
        /// <returns>Return bool indicating whether it succeed or not.</returns>
        public Task<bool> GrantSessionAsync(string sessionUrl, string clientId)
        {
            return GrantSessionInternalAsync(sessionUrl, clientId);
        }

        /// <summary>
        /// This function will be used to grant the mobile device to share the phone screen based the 
        /// given token.
        /// </summary>
        /// <param name="sessionUrl">The url of the received session.</param>
        /// <param name="clientId">The client id of the target mobile device. It can be retrived when we request a session id.</param>
        /// <returns>Return true if the grant is succeed; otherwise return false.</returns>
        private async Task<bool> GrantSessionInternalAsync(string sessionUrl, string clientId)
        {
            if (sessionUrl == null || clientId == null)
            {
                // Both values are joined into the URL, so a null is rejected before any request
                // goes out.
                throw new ArgumentNullException();
            }

            // sessionUrl is appended without escaping, so its own '&' or '#' characters will
            // change how the query is read.
            string url = "qr/" + clientId + "?url=" + sessionUrl;
            
            bool ret = false;

            // Unlike the other calls, granting goes to SESSION_URL.
            var response = await m_httpClient.PutAsync(SESSION_URL + url, null, CancellationToken.None);
            // A failed status yields false instead of throwing; network errors still throw.
            if (!response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadAsStringAsync();
            }
            else
            {
                ret = true;
            }
            
            return ret;
        }

        /// <summary>
        /// Delete the current session.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <param name="token">The token.</param>
        /// <returns></returns>
        public Task DeleteSessionAsync(string sessionId, string token)
        {
            return DeleteSessionInternalAsync(sessionId, token);
        }

        /// <summary>
        /// Delete the current session.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <param name="token">The token.</param>
        /// <returns></returns>
        private async Task DeleteSessionInternalAsync(string sessionId, string token)
        {
            // The token is sent as a query parameter to authorise the delete.
            var url = "sb/session/" + sessionId + "?token=" + token;

            // The response status is never checked, so a failed delete on the server is not
            // reported to the caller.
            var response = await m_httpClient.DeleteAsync(ROOT_URL + url, CancellationToken.None);
        }
        #endregion api implementation
    }
}
