/*
 * Asks the server for an account's CSS PDF, decodes the base64 document from the JSON reply, and
 * passes the bytes to WritePDFFile and then LaunchPDF; it also holds a parser that splits
 * multipart byte responses. PDFCSSRequest reads the account and subscriber numbers from the main
 * page's control when building the body. It keeps the written file so that DeleteCurrentCSSPDF can
 * remove it later. Non-success replies go to the delegate's responseError, and exceptions go to
 * NetworkErrorCall on the dispatcher. MimePart splits a response at a boundary line taken from its
 * first line, then splits each piece into header and body bytes at its first blank line.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using telneLia;
using lanmeVo;
using lanmeVo.WebServices;
using lanmeVo.WebServices.Common_Response;
using Windows.Storage;
using telneLia.Model;
using Newtonsoft.Json;
using telneLia.Controls;
namespace telneLia.WebServices.Specific_Services
{
    // PDF GET CSS REQUEST CLASS
    public class PDFCSSRequest : BaseService<IResponseHandler>
    {
        /// <summary>
        /// Holds the file from the last successful reply; it is null before that and after a
        /// successful DeleteCurrentCSSPDF.
        /// </summary>
        StorageFile CSSPDFFile;

        public PDFCSSRequest(webServiceClient webServ)
            : base(webServ)
        {
            lanmeVoDebug.WriteLine("PDFCSSRequest -> PDFCSSRequest : ");
            CSSPDFFile = null;
            WebServiceName = "/best/resources/auth/profile/account/getCssPdf";
        }

        // ================================================
        // REQUEST CUSTOMIZE
        // ================================================
        public override String CustomizeRequest()
        {
            lanmeVoDebug.WriteLine("PDFCSSRequest -> CustomizeRequest : ");
            App fAPP = (App)App.Current;
            webServiceClientObject.cookies = new Cookie("BESTSESSIONID", fAPP.sessionId);

            MainControl fMainControl = ((App)App.Current).theMainPage.mainWrapperControl;

            string reqString = "{";
            reqString += "\"CommonData\":{";
            reqString += "\"AppName\":\"Win-LANMEVO\"";

            // A non-empty subscriber number selects the wireless account object, with that
            // subscriber in a one-item list; an empty one selects the U-verse object.
            // pdfCssWrlssSubNmbr must not be null, since Equals is called on it.
            if (!fMainControl.pdfCssWrlssSubNmbr.Equals(String.Empty)) //wireless CSS
            {
                reqString += ",\"WirelessAccountData\":{";
                reqString += "\"AccountNumber\":\"" + fMainControl.pdfCssAccountId + "\"";
                reqString += ",\"WirelessSubscriberData\":[{\"SubscriberNumber\":\"" + fMainControl.pdfCssWrlssSubNmbr + "\"}]";
            }
            else
            {
                reqString += ",\"UverseAccountData\":{";
                reqString += "\"AccountNumber\":\"" + fMainControl.pdfCssAccountId + "\"";
            }
            // These three braces close, in order, the account object, CommonData and the whole
            // body, so the account data sits inside CommonData.
            reqString += "}";
            reqString += "}";
            reqString += "}";

            lanmeVoDebug.WriteLine("PDFCSSRequest -> CustomizeRequest : " + reqString);

            return reqString;
        }

        // ================================================
        // PARSE RECEIVED DATA
        // ================================================
        private CommonResponse ParseReceiveData(GetCSSPDFResponse pdfRsp)
        {
            // Builds a CommonResponse with one entry from Result. Description and Messages are
            // passed on only when Messages is present, and null is passed for both otherwise.
            lanmeVoDebug.WriteLine("PDFCSSRequest -> ParseReceiveData : ");
            CommonResponse ret = new CommonResponse();

            if (pdfRsp.Result.Messages != null)
            {
                ret.responseDetailList.Add(
                    ResponseDetail.ExtractCommonResponse(pdfRsp.Result.Status,
                                                         pdfRsp.Result.Code,
                                                         pdfRsp.Result.Description,
                                                         pdfRsp.Result.Messages));
            }
            else
            {
                ret.responseDetailList.Add(
                    ResponseDetail.ExtractCommonResponse(pdfRsp.Result.Status,
                                                         pdfRsp.Result.Code,
                                                         null, null));
            }

            if (ret.responseDetailList.Count == 0)
            {
                ret.responseDetailList.Add(ResponseDetail.ExtractDefaultResponse());
            }

            return ret;
        }

        // ================================================
        // GET VALUE FROM RECEIVED DATA
        // ================================================
        protected async override void ValidateResponse(String responseString)
        {

            GetCSSPDFResponse pdfRsp = null;
            try
            {
                pdfRsp = JsonConvert.DeserializeObject<GetCSSPDFResponse>(responseString);

                lanmeVoDebug.WriteLine("PDFCSSRequest -> HandleCSSPDFResponse : Result Status = " + pdfRsp.Result.Status);

                // Status must equal "SUCCESS" exactly. A null Result or Status throws and is
                // handled below like a parse error.
                if (pdfRsp.Result.Status.Equals("SUCCESS"))
                {
                    lanmeVoDebug.WriteLine("PDFCSSRequest -> HandleCSSPDFResponse : success");
                    ((App)App.Current).theMainPage.mainWrapperControl.ProgressCanvas.Visibility = Visibility.Visible;
                    // PDFData is base64 text, decoded to bytes and written as css.pdf. The file is
                    // stored in CSSPDFFile before launching so it can be deleted later.
                    CSSPDFFile = await WritePDFFile(System.Convert.FromBase64String(pdfRsp.BinaryDocumentType.PDFData),"css.pdf");
                    await LaunchPDF(CSSPDFFile);
                }
                else
                {
                    lanmeVoDebug.WriteLine("PDFCSSRequest -> HandleCSSPDFResponse : Not success");
                    CommonResponse ret = ParseReceiveData(pdfRsp);
                    Type tClassType = callDelegateObject.GetType();
                    // Non-success replies go to responseError by reflection; on the success path,
                    // no delegate method is called in this method.
                    tClassType.GetMethod("responseError").Invoke(callDelegateObject, new object[] { ret });
                }
            }
            catch (Exception e)
            {
                lanmeVoDebug.WriteLine("PDFCSSRequest -> HandleCSSPDFResponse : JSON parser error : {0}", e.ToString());
                // Any exception lands here, including ones from decoding, writing or launching.
                // NetworkErrorCall is queued on the client's dispatcher, and nothing is reported
                // when no dispatcher is set.
                if (webServiceClientObject.currentDispatcher != null)
                {
                    lanmeVoDebug.WriteLine("PDFCSSRequest -> HandleCSSPDFResponse : error current dispatcher is not null");
                    Action ui = NetworkErrorCall;
                    webServiceClientObject.currentDispatcher.BeginInvoke(ui, null);
                }
            }

        }
           
        /// <summary>
        /// async void, so callers cannot await the deletion. A failure is only logged, and
        /// CSSPDFFile then stays set.
        /// </summary>
        public async void DeleteCurrentCSSPDF()
        {
            try
            {
                if (CSSPDFFile != null)
                {
                    await CSSPDFFile.DeleteAsync(StorageDeleteOption.PermanentDelete);
                    CSSPDFFile = null;
                }
            }
            catch (Exception ex)
            {
                lanmeVoDebug.WriteLine("PDFCSSRequest -> Detete pdf CSS : {0}", ex.Message);
            }
        }
    }

    /// <summary>
    /// One part of a multipart body, split at its first blank line into Header and Body. Instances
    /// are made only by ExtractAllMTOMParts, because the constructor is private.
    /// </summary>
    public class MimePart
    {
        public byte[] Header { get; set; }

        public byte[] Body { get; set; }

        /// <summary>
        /// Becomes true only when a header and a non-empty body were found; ExtractAllMTOMParts
        /// drops parts without it.
        /// </summary>
        private bool isValid;

        private MimePart(byte[] data, bool ignoreFinalCRLF)
        {
            isValid = false;
            parse(data, ignoreFinalCRLF);
        }

        /// <summary>
        /// Checks that the buffer ends in CR LF and, if so, trims those two bytes through ref; e.g.
        /// 5 bytes ending 0D 0A become 3 bytes.
        /// </summary>
        private bool validateFinalCRLF(ref byte[] data)
        {
            int bytesRead = data.Length;

            if (bytesRead < 2)
            {
                return false;
            }

            if (data[bytesRead - 1] != 0x0A)
            {
                return false;
            }
            if (data[bytesRead - 2] != 0x0D)
            {
                return false;
            }

            Array.Resize<byte>(ref data, bytesRead - 2);

            return true;
        }

        /// <summary>
        /// Header keeps the first CR LF of the blank-line separator, and Body starts after all four
        /// bytes. For "A: b\r\n\r\nXY", the separator is found at index 4, Header is the 6 bytes
        /// "A: b\r\n", and Body is "XY".
        /// </summary>
        private void parse(byte[] data, bool ignoreFinalCRLF)
        {
            try
            {

                // When the caller passes ignoreFinalCRLF as true, the check is skipped; otherwise
                // data that does not end in CR LF leaves the part invalid.
                if (!ignoreFinalCRLF && !validateFinalCRLF(ref data))
                {
                    return;
                }


                byte[] CRLFCRLF = { 0x0D, 0x0A, 0x0D, 0x0A };

                int crlfcrlfIndex = IndexOf(data, CRLFCRLF);

                if (crlfcrlfIndex == -1)
                {
                    return;
                }


                Header = ExtractBytes(data, 0, crlfcrlfIndex + 2);


                int bodyStartIndex = crlfcrlfIndex + 4;
                int bodyLength = data.Length - bodyStartIndex;

                // A part whose body would be empty is left invalid.
                if (bodyLength <= 0)
                {
                    return;
                }


                Body = ExtractBytes(data, bodyStartIndex, data.Length);

                isValid = true;
            }
            catch (Exception ex)
            {
                lanmeVo.lanmeVoDebug.WriteLine("MimePart -> Parse : Multipart Parser error : {0}", ex.ToString());
                isValid = false;
            }
        }

        /// <summary>
        /// The bytes before the first CR LF are taken as the boundary. If that first line is
        /// shorter than 3 bytes, or there is no CR LF at all (IndexOf gives -1), the list comes
        /// back empty.
        /// </summary>
        public static List<MimePart> ExtractAllMTOMParts(byte[] responseBytes)
        {
            List<MimePart>  ret = new List<MimePart>();
         
            byte[] CRLF = {0x0D, 0x0A};
            int firstCRLF = IndexOf(responseBytes, CRLF);
            
            if (firstCRLF < 3)
            {
                return ret;
            }

            //Extract the boundary line
            byte[] CRLFDoubleDash = ExtractBytes(responseBytes, 0, firstCRLF);
               
            //Start after of the CRLFDoubleDash + CRLF 
            int searchPos = firstCRLF + CRLF.Length;

            //Walk until we reach the end of the response
            int count = 0;
            // count is pre-incremented from 0 and the loop stops at 50, so at most 49 parts are
            // examined.
            while (++count < 50)
            {
                // The next occurrence of the boundary bytes ends the current part, even if other
                // bytes follow that occurrence.
                int nextCRLFPos = IndexOf(responseBytes, CRLFDoubleDash, searchPos);

                if (nextCRLFPos == -1)
                {
                    break;
                }

                //Actually we right shift the buffer to not include the last CRLF (0x0D, 0x0A)
                bool ignoreFinalCRLF = false;
               
                
                // The part still ends with the CR LF before the boundary; with ignoreFinalCRLF
                // false, parse checks for it and trims it.
                byte[] part = ExtractBytes(responseBytes, searchPos, nextCRLFPos);

                //Don't append the final CRLF since we already looking ahead for the nextCRLF
                MimePart mpart = new  MimePart(part, ignoreFinalCRLF);
                               
                if (mpart.isValid)
                {
                    ret.Add(mpart);
                }

                if (nextCRLFPos >= responseBytes.Length)
                {
                    break;
                }

                // Skips the boundary and the two bytes after it, taken as CR LF; e.g. a 10-byte
                // boundary found at 100 moves the search to 112.
                searchPos = nextCRLFPos + CRLFDoubleDash.Length + CRLF.Length;

            }

            return ret;
        }

        /// <summary>
        /// Copies source from start up to but not including end into a new array, so the length is
        /// end - start.
        /// </summary>
        private static byte[] ExtractBytes(byte[] source, int start, int end)
        {
            int capacity = end - start;

            byte[] ret = new byte[capacity];

            Array.Copy(source, start, ret, 0, capacity);

            return ret;
        }

        /// <summary>
        /// Returns the first offset at or after startpos where the whole pattern matches, or -1 if
        /// there is none. The bound source.Length - pattern.Length keeps the inner compare inside
        /// the array.
        /// </summary>
        private static int IndexOf(byte[] source, byte[] pattern, int startpos = 0)
        {
            int sourceEnd = source.Length - pattern.Length;

            for (int offset = startpos; offset <= sourceEnd; offset++)
            {
                if (source[offset] == pattern[0])
                {
                    bool end = true;
                    for (int pos = 1; pos < pattern.Length; pos++)
                    {
                        if (source[offset + pos] != pattern[pos])
                        {
                            end = false;
                            break;
                        }
                    }
                    if (end)
                    {
                        return offset;
                    }
                }
            }

            return -1;
        }

    }
}
