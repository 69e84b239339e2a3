/*
 * Sends a JSON POST to a web service and passes the reply or a network failure to a
 * caller-supplied delegate object. Start stores the delegate and gets the request body from
 * CustomizeRequest. GetURLRequest then builds the request and continues through two async
 * callbacks: one writes the body, the other reads the reply. Cookies from each reply go into the
 * shared webServiceClient and the App. The reply text reaches ValidateResponse on the client's
 * dispatcher. Failures reach NetworkErrorCall, which calls the delegate's NetworkError method by
 * reflection. Subclasses override CustomizeRequest, ValidateResponse and ParseReceiveData.
 */
namespace lanmeVo 
{
	using lanmeVo.WebServices.Common_Response;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using System;
	using System.IO;
	using System.IO.IsolatedStorage;
	using System.Linq;
	using System.Net;
	using System.Reflection;
	using System.Text;
	using System.Windows;
	using Windows.Storage;
	using telneLia;
	using telneLia.WebServices;

	public class BaseService<T>
	{
        /// <summary>
        /// Replaced on each GetURLRequest call, so it holds only the latest request.
        /// </summary>
        public HttpWebRequest httpWebRequest = null;

        /// <summary>
        /// Body computed by Start; GetRequestStreamCallback encodes it as UTF-8 and posts it.
        /// </summary>
        public string requestStr = null;

        /// <summary>
        /// Shared client that supplies the session cookie, the server ID, the cookie list that
        /// collects reply cookies, and the dispatcher used to reach the UI thread.
        /// </summary>
        public webServiceClient webServiceClientObject = null;

        /// <summary>
        /// NetworkErrorCall looks up a public method named NetworkError on this object's runtime
        /// type and passes it one ResponseDetail, so the object must have such a method.
        /// </summary>
        public T callDelegateObject;

        /// <summary>
        /// Returned as it is by the base ParseReceiveData, and stays null unless a subclass sets
        /// it.
        /// </summary>
        protected CommonResponse parsedCommonResponse = null;

        /// <summary>
        /// Appended directly to WEB_SERVICE_URL, so it must be set before Start is called.
        /// </summary>
        protected string WebServiceName {get; set;}

        /// <summary>
        /// Raised from the request-stream callback with featureRequestEventArgs, so
        /// featureRequestEventArgs must be assigned before Start whenever this event has handlers.
        /// </summary>
        public event EventHandler<RequestEventArgs> CollectConnectionEvent;

        /// <summary>
        /// Raised in the finally block of the request-stream step, so it fires whether the body was
        /// written or the write failed.
        /// </summary>
        public event EventHandler ReportingEvent;

        public RequestEventArgs featureRequestEventArgs { get; set; }

        public BaseService(webServiceClient websservObject)
        {
            lanmeVoDebug.WriteLine("BaseService -> BaseService : ");
            webServiceClientObject = websservObject;
        }

        /// <summary>
        /// Order matters: the delegate and requestStr must be set before GetURLRequest, because the
        /// async callbacks read both of them.
        /// </summary>
        public void Start(T delegateObject)
        {
			lanmeVoDebug.WriteLine("BaseService -> Start : "); 
            callDelegateObject = delegateObject;

            requestStr = CustomizeRequest();
            GetURLRequest();
        }

        /// <summary>
        /// The base returns an empty body, so a subclass that does not override this posts zero
        /// bytes.
        /// </summary>
        public virtual string CustomizeRequest()
        {
            return "";
        }

        /// <summary>
        /// Failures while building the request are only logged here; the delegate gets no callback
        /// for them.
        /// </summary>
        protected virtual void GetURLRequest()
        {
            string serverURL = webServiceURL.WEB_SERVICE_URL + WebServiceName;
            lanmeVoDebug.WriteLine("BaseService -> GetURLRequest : Server URL {0}", serverURL);
            try
            {
                httpWebRequest = (HttpWebRequest)WebRequest.Create(serverURL);
                httpWebRequest.Accept = "application/json";
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Headers["Pragma"] = "no-cache";
                httpWebRequest.Headers["Cache-Control"] = "no-cache=set-cookie";
                httpWebRequest.Headers["Expires"] = "-1";
                httpWebRequest.Headers["X-Requested-By"] = "LANMEVO";
                httpWebRequest.Method = "POST";
                httpWebRequest.CookieContainer = new CookieContainer();
                // A new container per request carries just the client's one stored cookie, scoped
                // to the server URI.
                httpWebRequest.CookieContainer.Add(new Uri(serverURL), new Cookie(webServiceClientObject.cookies.Name, webServiceClientObject.cookies.Value));
                // The coldapp-server header is added only when a server ID has been recorded.
                if (!String.IsNullOrEmpty(webServiceClientObject.serverID))
                {
                    httpWebRequest.Headers["coldapp-server"] = webServiceClientObject.serverID;
                }
                // The request itself is passed as AsyncState, and both callbacks cast it back from
                // there.
                httpWebRequest.BeginGetRequestStream(new AsyncCallback(GetRequestStreamCallback), httpWebRequest);
            }
            catch (Exception httpRequestError)
            {
                lanmeVoDebug.WriteLine("BaseService -> GetURLRequest : error " + httpRequestError.ToString());
                return;
            }

        }

        protected virtual void GetRequestStreamCallback(IAsyncResult asynchronousResult)
        {
            lanmeVoDebug.WriteLine("BaseService -> GetRequestStreamCallback : ");
            try
            {
                // Handlers receive the pending async result before EndGetRequestStream completes
                // it.
                if (CollectConnectionEvent != null)
                {
                    featureRequestEventArgs.AsyncConnection = asynchronousResult;
                    CollectConnectionEvent(this, featureRequestEventArgs);
                }
                var myHttpWebRequest = (HttpWebRequest)asynchronousResult.AsyncState;
                var postStream = myHttpWebRequest.EndGetRequestStream(asynchronousResult);

                // A null requestStr makes GetBytes throw, which is caught and reported to the
                // delegate through NetworkErrorCall.
                byte[] bytes = Encoding.UTF8.GetBytes(requestStr);
                postStream.Write(bytes, 0, bytes.Length);
                postStream.Close();
                myHttpWebRequest.BeginGetResponse(new AsyncCallback(GetResponseCallback), myHttpWebRequest);
            }
            catch (Exception requestStreamError)
            {
                lanmeVoDebug.WriteLine("BaseService -> GetRequestStreamCallback : error " + requestStreamError.ToString());
                // NetworkErrorCall is sent to the dispatcher thread; with no dispatcher the
                // failure is only logged.
                if (webServiceClientObject.currentDispatcher != null)
                {
                    Action failedConnCallBack = NetworkErrorCall;
                    webServiceClientObject.currentDispatcher.BeginInvoke(failedConnCallBack, null);
                }
                return;
            }
            finally
            {
                // This runs after the return in the catch block as well.
                if (ReportingEvent != null)
                    ReportingEvent(this, new EventArgs());
            }
        }

        protected virtual void GetResponseCallback(IAsyncResult asynchronousResult)
        {
            lanmeVoDebug.WriteLine("BaseService -> GetResponseCallback : ");
            try
            {
                HttpWebRequest webRequest = (HttpWebRequest)asynchronousResult.AsyncState;
                HttpWebResponse response = (HttpWebResponse)webRequest.EndGetResponse(asynchronousResult);
                // Every reply cookie is added to the shared cookieList, and two names are also
                // copied onto the App.
                foreach (Cookie responseCookie in response.Cookies)
                {
                    webServiceClientObject.cookieList.Add(responseCookie);
                    if(responseCookie.Name.Equals("BESTSESSIONID"))
                    {
                        (Application.Current as App).sessionId = responseCookie.Value;
                    }
                    if(responseCookie.Name.Equals("dss_stack"))
                    {
                        (Application.Current as App).dssStack = responseCookie.Value;
                    }
                }
                StreamReader streamReader1 = new StreamReader(response.GetResponseStream());
                string responseString = streamReader1.ReadToEnd();

                streamReader1.Close();
                response.Close();

                (Application.Current as App).responseString = responseString;


                // Validation runs on the dispatcher thread, after the reply text has been stored
                // on the App.
                Action<String> callparser = ValidateResponse;
                webServiceClientObject.currentDispatcher.BeginInvoke(
                    callparser, responseString);
            }
            catch (WebException responseWebExecption)
            {
                lanmeVoDebug.WriteLine("BaseService -> GetResponseCallback : error \n " + responseWebExecption.ToString());
                // Without a dispatcher a network failure is only logged and the delegate is never
                // told; a request aborted by a cancelled login (ClearConnection) is no failure.
                if (webServiceClientObject.currentDispatcher != null && responseWebExecption.Status != WebExceptionStatus.RequestCanceled)
                {
                    Action failedConnCallBack = NetworkErrorCall;
                    webServiceClientObject.currentDispatcher.BeginInvoke(failedConnCallBack, null);

                }
                return;
            }
        }

        /// <summary>
        /// Copies the reader in 4096-byte chunks until Read returns 0; for example, 10000 bytes
        /// arrive as 4096, 4096 and 1808.
        /// </summary>
        public byte[] ReadAllBytes(BinaryReader reader)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                byte[] chunk = new byte[4096];
                int bytesRead;
                while ((bytesRead = reader.Read(chunk, 0, chunk.Length)) != 0)
                {
                    ms.Write(chunk, 0, bytesRead);
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Opens or creates DataFolder under the app's local folder and overwrites any file with
        /// the same name.
        /// </summary>
        protected async System.Threading.Tasks.Task<StorageFile> WritePDFFile(Byte[] fileBytes, String fileName)
        {
            var localFolder = ApplicationData.Current.LocalFolder;
            var dataFolder = await localFolder.CreateFolderAsync("DataFolder",
                CreationCollisionOption.OpenIfExists);
            var writeFile = await dataFolder.CreateFileAsync(fileName, CreationCollisionOption.ReplaceExisting);
            using (System.IO.Stream s = await writeFile.OpenStreamForWriteAsync())
            {
                s.Write(fileBytes, 0, fileBytes.Length);
            }

            return writeFile;
        }


        /// <summary>
        /// A null file is skipped, and the launch result is not checked.
        /// </summary>
        protected async System.Threading.Tasks.Task LaunchPDF(StorageFile pdfFile)
        {
            if (pdfFile != null)
            {
                var success = await Windows.System.Launcher.LaunchFileAsync(pdfFile);
            }
        }

        /// <summary>
        /// A new CommonResponse has an empty list, so ResponseAtIndex(0) returns a default detail:
        /// type NotFound with empty strings.
        /// </summary>
        protected virtual void NetworkErrorCall()
        {
            lanmeVoDebug.WriteLine("BaseService -> NetworkErrorCall : ");
           
            CommonResponse failedCR = new CommonResponse();
            ResponseDetail crDetailObj = failedCR.ResponseAtIndex(0);
            
            Type delegateType = callDelegateObject.GetType();    
            MethodInfo delegateMethodInfo = delegateType.GetMethod("NetworkError");
            delegateMethodInfo.Invoke(callDelegateObject, new object[] { crDetailObj });
            return;
        }

        /// <summary>
        /// The base only logs the reply; subclasses parse it.
        /// </summary>
        protected virtual void ValidateResponse(String responseString)
        {
            lanmeVoDebug.WriteLine("BaseService -> ValidateResponse : \n" + responseString);
        }

        protected virtual CommonResponse ParseReceiveData()
        {
            lanmeVoDebug.WriteLine("BaseService -> ParseReceiveData : ");
            return parsedCommonResponse;
        }

     }   
}
