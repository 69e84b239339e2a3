/*
 * Holds the login and session state shared by all web service requests, and owns one request
 * object per service. The constructor creates every request object and passes this client in, so
 * each request reads and writes the same cookies, tokens and dispatcher. Each Start method only
 * forwards the caller's response handler to the matching request's Start. The PDF requests post a
 * network-error callback through currentDispatcher only while it is non-null, so it must be set
 * before starting a request for such errors to reach the UI.
 */
using System.Collections.Generic;
using System.Net;
using System.Windows;
using System.Windows.Threading;

using lanmeVo.WebServices.Common_Response;

using telneLia.WebServices.Specific_Services;
using telneLia.Model;

namespace lanmeVo
{
    //auxillary class webServiceClient
    public class webServiceClient
    {
        // BEGIN: Auth object handle
        public LoginType loginType;
        public string loginID = "";
        public string password = "";
        public bool IsSavePassword;
        public Cookie cookies;
        public Dispatcher currentDispatcher;
        public List<System.Net.Cookie> cookieList = new List<Cookie>();
        public LoginServiceAuth loginAuth;
        public string authToken = "";
        public string loginToken = "";
        public string nativeAuthToken="";
        public string serverID = string.Empty;
        // END: Auth object handle

        public PDFBillRequest pdfBillRequest;
        public PDFCSSRequest pdfCssRequest;
        public MyServicePDFRequest pdfMyServiceRequest;

        public webServiceClient()
        {
            // Default cookie only; the PDF requests replace it with a BESTSESSIONID cookie each
            // time they build a request body.
            cookies = new Cookie("lanmeVo", "12345");

            // Passing this instance lets each request change the shared state, such as the cookie,
            // seen by the others.
            loginAuth = new LoginServiceAuth(this);
            pdfBillRequest = new PDFBillRequest(this);
            pdfCssRequest = new PDFCSSRequest(this);
            pdfMyServiceRequest = new MyServicePDFRequest(this);
        }

        public void StartAuthService(IResponseHandler loginAuthObject)
        {
            loginAuth.Start(loginAuthObject);
        }

        #region start any other service request

        public void StartPDFBillService(IResponseHandler pdfBillResponse)
        {
            pdfBillRequest.Start(pdfBillResponse);
        }

        public void StartPDFCSSService(IResponseHandler pdfCssResponse)
        {
            pdfCssRequest.Start(pdfCssResponse);
        }

        public void StartPDFMyService(IResponseHandler pdfMyServiceResponse)
        {
            pdfMyServiceRequest.Start(pdfMyServiceResponse);
        }

        //to clear connections
        public void ClearConnections()
        {
            // With the dispatcher null, the PDF requests' error handlers only log failures and no
            // longer post NetworkErrorCall.
            currentDispatcher = null;
        }

        #endregion
    }
}
