/*
 * Holds the parts of a PDF service response as plain data classes: a result with status and
 * messages, common data naming the server and time, and the PDF payload itself.
 */
namespace telneLia.Model
{
    /// <summary>
    /// This class has no access modifier, so it is internal, while its member types are public.
    /// </summary>
    class MyServicePDFResponse
    {
        public MyServicePDFResponseResult Result { get; set; }
        public MyServicePDFResponseCommonData CommonData { get; set; }
        public string PDFResponse { get; set; }

        /// <summary>
        /// Availability is kept as a string, not a bool.
        /// </summary>
        public string PDFResponseAvailable { get; set; }
    }

    public class MyServicePDFResponseCommonData
    {
        public string ServerId { get; set; }
        public string TimeStamp { get; set; }
    }

    public class MyServicePDFResponseResult
    {
        /// <summary>
        /// Messages is a public field, not a property.
        /// </summary>
        public SimplifiedLoginWSResponseMsg Messages;

        public string Status { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }

    }
}
