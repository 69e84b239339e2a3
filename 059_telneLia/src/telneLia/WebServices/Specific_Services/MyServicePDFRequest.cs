/*
 * Fetches a customer document PDF for the account, subscriber and document type held on the main
 * control, then saves it locally and opens it. CustomizeRequest builds the JSON body from those
 * values and swaps the shared cookie for the app's session cookie. ValidateResponse parses the
 * reply: on SUCCESS it decodes the base64 PDF, writes it as "<doc type>.pdf", keeps the file and
 * launches it. On any other status it reports a CommonResponse through the handler's
 * responseError. If parsing, decoding or writing throws, it posts NetworkErrorCall on the client's
 * dispatcher, when one is set.
 */
using lanmeVo;
using lanmeVo.WebServices.Common_Response;
using telneLia.Model;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Windows;
using Windows.Storage;

namespace telneLia.WebServices.Specific_Services
{
    public class MyServicePDFRequest : BaseService<IResponseHandler>
    {
        /// <summary>
        /// Last PDF written by a successful response; null until then and again after
        /// DeleteCurrentMyServicePDF succeeds.
        /// </summary>
        private StorageFile MyServicePDFFile;
        public MyServicePDFRequest(webServiceClient wsc)
            : base(wsc)
        {
            lanmeVoDebug.WriteLine("PDFMyServiceRequest -> PDFMyServiceRequest");
            MyServicePDFFile = null;
            WebServiceName = "/best/resources/auth/common/customerDocument/retrieve";
        }
        public override string CustomizeRequest()
        {
            lanmeVoDebug.WriteLine("PDFMyServiceRequest -> CustomizeRequest : ");
            App theApp = (App)Application.Current;
            // This replaces the cookie on the shared client, so other requests made through it
            // afterwards carry the session cookie too.
            webServiceClientObject.cookies = new Cookie("BESTSESSIONID", theApp.sessionId);
            MainControl theMain = ((App)Application.Current).theMainPage.mainWrapperControl;
            // Account "A", subscriber "S" and doc type "D" give
            // {"CommonData":{"AppName":"Win-LANMEVO","WirelessAccountData":[{"AccountNumber":"A","WirelessSubscriberData":{"SubscriberNumber":"S"}}]},"DocType":"D"}.
            string pdfJson = "{";
                pdfJson += "\"CommonData\":{";
                pdfJson += "\"AppName\":\"Win-LANMEVO\"";
                pdfJson += ",\"WirelessAccountData\":[{";
            pdfJson += "\"AccountNumber\":\"" + theMain.pdfMyServiceActId + "\"";
            pdfJson += ",\"WirelessSubscriberData\":{\"SubscriberNumber\":\"" + theMain.pdfMyServiceSubId + "\"}}]";
            pdfJson += "},";
            pdfJson += "\"DocType\":\"" + theMain.pdfMyServiceDocType + "\"";
            pdfJson += "}";

            lanmeVoDebug.WriteLine("PDFMyServiceRequest -> CustomizeRequest : " + pdfJson);
            return pdfJson;
        }

        /// <summary>
        /// Because the method is async void, the try block is the only place where failures of the
        /// awaited write and launch are handled.
        /// </summary>
        protected override async void ValidateResponse(string responseString)
        {
            try
            {
                MyServicePDFResponse pdfRsp = JsonConvert.DeserializeObject<MyServicePDFResponse>(responseString);
                lanmeVoDebug.WriteLine("PDFCSSRequest -> HandleCSSPDFResponse : Result Status = " + pdfRsp.Result.Status);
                // The comparison is exact and case-sensitive. A reply without Result or Status
                // throws here and goes to the catch block.
                if (pdfRsp.Result.Status.Equals("SUCCESS"))
                {
                    lanmeVoDebug.WriteLine("PDFCSSRequest -> HandleCSSPDFResponse : success");
                    ((App)Application.Current).theMainPage.mainWrapperControl.ProgressCanvas.Visibility = Visibility.Collapsed;
                    //Save file to the local storage
                    string fileName = ((App)Application.Current).theMainPage.mainWrapperControl.pdfMyServiceDocType + ".pdf";
                    // A doc type "X" is saved as "X.pdf". A malformed base64 payload throws
                    // FormatException, which ends in the network-error path.
                    var file = await WritePDFFile(Convert.FromBase64String(pdfRsp.PDFResponse), fileName);
                    MyServicePDFFile = file;

                    await LaunchPDF(MyServicePDFFile);
                }
                else
                {
                    CommonResponse commonResponseObject = ParseReceiveData(pdfRsp);
                    // The handler's public responseError is found by name on its runtime type and
                    // called with the parsed failure details.
                    System.Type type = callDelegateObject.GetType();
                    System.Reflection.MethodInfo method = type.GetMethod("responseError");
                    method.Invoke(callDelegateObject, new object[] { commonResponseObject });
                }
            }
            catch (Exception e)
            {
                lanmeVoDebug.WriteLine("PDFCSSRequest -> HandleCSSPDFResponse : JSON parser error : {0}", e.ToString());

                // Without a dispatcher the failure is only logged, and the handler gets no
                // callback.
                if (webServiceClientObject.currentDispatcher != null)
                {
                    lanmeVoDebug.WriteLine("PDFCSSRequest -> HandleCSSPDFResponse : error current dispatcher is not null");
                    Action AAA = NetworkErrorCall;
                    webServiceClientObject.currentDispatcher.BeginInvoke(AAA);
                }
            }
        }

        /// <summary>
        /// The file reference is cleared only after the delete succeeds. If the delete fails, it is
        /// logged and the reference kept, so a later call can retry.
        /// </summary>
        public async void DeleteCurrentMyServicePDF()
        {
            if (MyServicePDFFile != null)
            {
                try
                {
                    await MyServicePDFFile.DeleteAsync(StorageDeleteOption.PermanentDelete);
                    MyServicePDFFile = null;
                }
                catch (Exception e)
                {
                    lanmeVoDebug.WriteLine("PDFMyServiceRequest -> Detete pdf: {0}", e.Message);
                }

            }
        }
        /// <summary>
        /// Either branch adds exactly one detail; when Messages is null, the description is dropped
        /// along with the messages.
        /// </summary>
        private CommonResponse ParseReceiveData(MyServicePDFResponse pdfRsp)
        {
            lanmeVoDebug.WriteLine("PDFCSSRequest -> ParseReceiveData : ");
            CommonResponse commonResponseObject = new CommonResponse();

            if (pdfRsp.Result.Messages != null)
            {
                commonResponseObject.responseDetailList.Add(ResponseDetail.ExtractCommonResponse(pdfRsp.Result.Status, pdfRsp.Result.Code, pdfRsp.Result.Description, pdfRsp.Result.Messages));
            }
            else
            {
                commonResponseObject.responseDetailList.Add(ResponseDetail.ExtractCommonResponse(pdfRsp.Result.Status, pdfRsp.Result.Code, null, null));
            }
            if (commonResponseObject.responseDetailList.Count == 0)
            {
                commonResponseObject.responseDetailList.Add(ResponseDetail.ExtractDefaultResponse());
            }

            return commonResponseObject;
        }
    }
}
