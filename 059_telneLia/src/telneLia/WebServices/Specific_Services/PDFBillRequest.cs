/*
 * Requests a bill PDF for the account on the main control, with a bill date and region added only
 * when pdfBillEndDate is non-empty. That date also picks the mode. Empty means the current bill:
 * the result is stored, either a file in CurrentBillPDFFile or an error in
 * _currentBillCommonResponseObj, so that LaunchCurrentBillPDF can show it later. Non-empty means a
 * specific bill: it is launched, or its error reported through responseError, at once. Replies are
 * handled either as JSON carrying base64 data (ValidateResponse) or as raw MTOM bytes
 * (HandlePDFResponse), where two parts carry the PDF and one part carries only the JSON result.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Net;
using telneLia.Model;
using Newtonsoft.Json;
using System.Globalization;

using lanmeVo;
using lanmeVo.WebServices.Common_Response;
using Windows.Storage;

namespace telneLia.WebServices.Specific_Services
{
    public class PDFBillRequest : BaseService<IResponseHandler>
    {
        /// <summary>
        /// Failure details kept from a current-bill request so LaunchCurrentBillPDF can report them
        /// when no file exists.
        /// </summary>
        private CommonResponse _currentBillCommonResponseObj;
        /// <summary>
        /// Saved current-bill PDF. It is set only in current-bill mode and cleared by a one-part
        /// MTOM reply or by a successful delete.
        /// </summary>
        public StorageFile CurrentBillPDFFile { get; set; }
        public PDFBillRequest(webServiceClient webServ)
            :
            base(webServ)
        {
            lanmeVoDebug.WriteLine("PDFBillRequest -> PDFBillRequest : ");
            CurrentBillPDFFile = null;
            WebServiceName = "/best/resources/auth/billing/bill/getPDFBill";
        }
        public override string CustomizeRequest()
        {
            lanmeVoDebug.WriteLine("PDFBillRequest -> CustomizeRequest : ");
            App theApp = (App)Application.Current;
            // Replaces the cookie on the shared client, as the other PDF requests do.
            webServiceClientObject.cookies = new Cookie("BESTSESSIONID", theApp.sessionId);
            MainControl theMain = ((App)Application.Current).theMainPage.mainWrapperControl;
            string pdfJson = "{";
            pdfJson += "\"CommonData\":{";
            // A culture of "es-MX" or "es-ES" sends ES; "en-US", "fr-FR" or any other non-"es"
            // culture sends EN.
            if (CultureInfo.CurrentCulture.Name.StartsWith("es", StringComparison.OrdinalIgnoreCase))
            {
                pdfJson += "\"LANGUAGE\":\"ES\",";
            }
            else
            {
                pdfJson += "\"LANGUAGE\":\"EN\",";
            }

            pdfJson += "\"AppName\":\"Win-LANMEVO\",";
            // An account type not matched below falls back to the wireless key.
            switch (theMain.pdfAccountType)
            {
                case MainControl.PDFAccountTypeEM.Wireless:
                    pdfJson += "\"WirelessAccountData\":[{";
                    break;
                case MainControl.PDFAccountTypeEM.Wireline:
                    pdfJson += "\"WirelineAccountData\":[{";
                    break;
                case MainControl.PDFAccountTypeEM.Uverse:
                    pdfJson += "\"UverseAccountData\":[{";
                    break;
                default:
                    pdfJson += "\"WirelessAccountData\":[{";
                    break;
            }

            pdfJson += "\"AccountNumber\":\"" + theMain.pdfAccountId + "\"";
            pdfJson += "}]";
            pdfJson += "}";
            // pdfBillEndDate must be non-null. With date "D" and region "R" the body ends
            // ...[{"AccountNumber":"A"}]},"BillDate":"D","Region":"R"}; with an empty date it ends
            // ...[{"AccountNumber":"A"}]}}.
            if (!theMain.pdfBillEndDate.Equals(String.Empty))
            {
                pdfJson += ",\"BillDate\":\"" + theMain.pdfBillEndDate + "\",";
                pdfJson += "\"Region\":\"" + theMain.pdfBillRegionCode + "\"";
            }

            pdfJson += "}";

            lanmeVoDebug.WriteLine("PDFBillRequest -> CustomizeRequest : " + pdfJson);
            return pdfJson;
        }
        /// <summary>
        /// The default detail is used only when pdfRsp is null, which HandlePDFResponse can pass
        /// in; otherwise exactly one detail is added.
        /// </summary>
        private CommonResponse ParseReceiveData(GetFullPDFBillResponse pdfRsp)
        {
            lanmeVoDebug.WriteLine("PDFBillRequest -> ParseReceiveData : ");
            CommonResponse commonResponseObject = new CommonResponse();
            if (pdfRsp != null)
            {
                if (pdfRsp.Result.Messages != null)
                {
                    commonResponseObject.responseDetailList.Add(ResponseDetail.ExtractCommonResponse(pdfRsp.Result.Status, pdfRsp.Result.Code, pdfRsp.Result.Description, pdfRsp.Result.Messages));
                }
                else
                {
                    commonResponseObject.responseDetailList.Add(ResponseDetail.ExtractCommonResponse(pdfRsp.Result.Status, pdfRsp.Result.Code, null, null));
                }
            }
            if (commonResponseObject.responseDetailList.Count == 0)
            {
                commonResponseObject.responseDetailList.Add(ResponseDetail.ExtractDefaultResponse());
            }
            return commonResponseObject;
        }

        protected override async void ValidateResponse(string responseString)
        {
            try
            {
                // A null or malformed reply throws on the Result access and goes to the catch
                // block.
                GetFullPDFBillResponse pdfRsp = JsonConvert.DeserializeObject<GetFullPDFBillResponse>(responseString);
                if (pdfRsp.Result.Status.Equals("SUCCESS"))
                {
                    //Save file to the local storage
                    string fileName = "bill.pdf";
                    // Every bill, current or dated, is written under the same fixed name
                    // "bill.pdf".
                    var file = await WritePDFFile(Convert.FromBase64String(pdfRsp.BinaryDocumentType.PDFData), fileName);

                    // Despite its name, this is the bill date string. Non-empty means a specific
                    // bill was requested, so it opens now; empty means the current bill, which is
                    // kept for LaunchCurrentBillPDF.
                    var boolLaunch = (App.Current as App).theMainPage.mainWrapperControl.pdfBillEndDate;
                    if (boolLaunch != String.Empty)
                    {
                        //Launch the file
                        await LaunchPDF(file);
                    }
                    else
                    {
                        CurrentBillPDFFile = file;
                    }
                }
                else
                {
                    CommonResponse commonResponseObject = ParseReceiveData(pdfRsp);

                    var boolLaunch = (App.Current as App).theMainPage.mainWrapperControl.pdfBillEndDate;

                    if (boolLaunch != String.Empty)
                    {
                        System.Type type = callDelegateObject.GetType();
                        System.Reflection.MethodInfo method = type.GetMethod("responseError");
                        method.Invoke(callDelegateObject, new object[] { commonResponseObject });
                    }
                    else
                    {
                        // CurrentBillPDFFile is not touched here, so a file stored by an earlier
                        // success still wins in LaunchCurrentBillPDF.
                        _currentBillCommonResponseObj = commonResponseObject;
                    }
                }
            }
            catch (Exception e)
            {
                // Any parse, decode or write failure lands here and only reaches the handler if a
                // dispatcher is set.
                lanmeVoDebug.WriteLine("PDFBillRequest -> ValidateResponse : JSON parser error : {0}", e.ToString());

                if (webServiceClientObject.currentDispatcher != null)
                {
                    lanmeVoDebug.WriteLine("PDFBillRequest -> ValidateResponse : error current dispatcher is not null");
                    Action AAA = NetworkErrorCall;
                    webServiceClientObject.currentDispatcher.BeginInvoke(AAA);
                }
            }
        }

        /// <summary>
        /// Handles a multipart reply. One part is the JSON result with no attachment; two parts
        /// means the second part holds the raw PDF bytes. Any other part count does nothing.
        /// </summary>
        protected async void HandlePDFResponse(Byte[] responseBytes)
        {
            List<MimePart> parts = MimePart.ExtractAllMTOMParts(responseBytes);
            if (parts.Count == 1)
            {
                byte[] body = parts[0].Body;
                string data = System.Text.Encoding.UTF8.GetString(body, 0, body.Length);
                GetFullPDFBillResponse pdfRsp = JsonConvert.DeserializeObject<GetFullPDFBillResponse>(data);

                // Clearing the stored file sends a later LaunchCurrentBillPDF down its error path.
                CurrentBillPDFFile = null;

                var boolLaunch = (App.Current as App).theMainPage.mainWrapperControl.pdfBillEndDate;
                if (boolLaunch != String.Empty)
                {
                    // Only a dated-bill request reports the error now; in current-bill mode
                    // nothing is reported at this point.
                    CommonResponse commonResponseObject = ParseReceiveData(pdfRsp);

                    System.Type type = callDelegateObject.GetType();
                    System.Reflection.MethodInfo method = type.GetMethod("responseError");
                    method.Invoke(callDelegateObject, new object[] { commonResponseObject });
                }
            }
            else if (parts.Count == 2)
            {
                //Save file to the local storage                    
                string fileName = "bill.pdf";
                // The attachment is already binary, so it is written without base64 decoding.
                var file = await WritePDFFile(parts[1].Body, fileName);

                var boolLaunch = (App.Current as App).theMainPage.mainWrapperControl.pdfBillEndDate;
                if (boolLaunch != String.Empty)
                {
                    //Launch the file
                    await LaunchPDF(file);
                }
                else
                {
                    CurrentBillPDFFile = file;
                }
            }
        }

        /// <summary>
        /// On a failed delete the error is logged and the reference kept, so a later call can
        /// retry.
        /// </summary>
        public async void DeleteCurrentBillPDF()
        {
            if (CurrentBillPDFFile != null)
            {
                try
                {
                    await CurrentBillPDFFile.DeleteAsync(StorageDeleteOption.PermanentDelete);
                    CurrentBillPDFFile = null;
                }
                catch (Exception e)
                {
                    lanmeVoDebug.WriteLine("PDFBillRequest -> Detete pdf bill : {0}", e.Message);
                }
            }
        }

        /// <summary>
        /// With no stored file, the saved failure details are sent to responseError. Otherwise the
        /// PDF is handed to the system launcher without awaiting, so the method returns before the
        /// file opens.
        /// </summary>
        public void LaunchCurrentBillPDF()
        {
            try
            {
                if (CurrentBillPDFFile == null)
                {
                    System.Type type = callDelegateObject.GetType();
                    System.Reflection.MethodInfo method = type.GetMethod("responseError");
                    method.Invoke(callDelegateObject, new object[] { _currentBillCommonResponseObj });
                }
                else
                {
                    Windows.System.Launcher.LaunchFileAsync(CurrentBillPDFFile);
                }
            }
            catch (Exception e)
            {
                lanmeVoDebug.WriteLine("PDFBillRequest -> Launch pdf bill : {0}", e.Message);
            }
        }
    }
}
