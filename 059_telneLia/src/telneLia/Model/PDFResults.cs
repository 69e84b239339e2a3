/*
 * Two response shapes for PDF document calls, each a root holding a result block (status, code,
 * description and one message), a common-data block of server id and time stamp, and a
 * binary-document block with the PDF data as a string and its content type. Both sets have
 * identical members but separate types, so a change to one is not carried to the other.
 */
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace telneLia.Model
{
    /// <summary>
    /// Internal, unlike its parts, so only this assembly can name the root type.
    /// </summary>
    class GetCSSPDFResponse
    {
        public GetCSSPDFResponseResult Result { get; set; }
        public GetCSSPDFResponseCommonData CommonData { get; set; }
        public GetCSSPDFResponseBDT BinaryDocumentType { get; set; }
    }

    public class GetCSSPDFResponseCommonData
    {
        public string ServerId { get; set; }
        public string TimeStamp { get; set; }
    }
    public class GetCSSPDFResponseResult
    {
        public string Status { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// A public field holding a single message object, not a list.
        /// </summary>
        public SimplifiedLoginWSResponseMsg Messages;
    }
    public class GetCSSPDFResponseBDT
    {
        public string PDFData { get; set; }
        public string ContentType { get; set; }
        public string PdfReturned { get; set; }
    }
    class GetFullPDFBillResponse
    {

        public GetFullPDFBillWSResponseResult Result { get; set; }
        public GetFullPDFBillWSResponseCommonData CommonData { get; set; }
        public GetFullPDFBillWSResponseBDT BinaryDocumentType { get; set; }
    }

    public class GetFullPDFBillWSResponseCommonData
    {
        public string ServerId { get; set; }
        public string TimeStamp { get; set; }
    }
    public class GetFullPDFBillWSResponseResult
    {
        public string Status { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public SimplifiedLoginWSResponseMsg Messages;
    }
    public class GetFullPDFBillWSResponseBDT
    {
        public string PDFData { get; set; }
        public string ContentType { get; set; }
        public string PdfReturned { get; set; }
    }
}
