/*
 * Requests a billing-type value from the server as binary data and reads the first two bytes of
 * the reply as a big-endian number. It reports success or error through WebAPIResultEvent.
 * SubmitToServer sends the request, and Result holds the parsed value after HandleResponseString
 * has run.
 */
using System;
using System.IO;
using Platform;
using System.Net;
using System.Xml.Linq;
using System.ComponentModel;

namespace ZensaVex.Controller
{
    public class IXNOTIABillingTypeController : WebAPIWrapper, INotifyPropertyChanged
    {
        public int Result { get; private set; }

        internal void SubmitToServer()
        {
            // The query part is the current tick count, so each call's URL differs from the last.
            SubmitGetBinary(
                "?" + HttpUtility.UrlEncode(DateTime.Now.Ticks.ToString()),
                                        Platform.Platform.RadioServerUrl + PropertiesManager.GetProperty("IxnotiaBillingType"));
        }

        protected override void HandleResponseString(System.IO.Stream ResponseStream)
        {
            // A reply shorter than three bytes is reported as an error and leaves Result
            // unchanged.
            if (ResponseStream.Length < 3)
            {
                if (WebAPIResultEvent != null)
                    WebAPIResultEvent(WEBAPI_RESULT.ERROR);
            }
            else
            {
                int b1 = ResponseStream.ReadByte();
                int b2 = ResponseStream.ReadByte();
                // For example, bytes 0x01 then 0x2C give (1 << 8) | 44 = 300.
                Result = (b1 << 8) | b2;
                if (WebAPIResultEvent != null)
                    WebAPIResultEvent(WEBAPI_RESULT.SUCCESS);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyName)
        {
            // Copying the handler to a local first means a handler removed between the check and
            // the call cannot lead to invoking null.
            var Handler = PropertyChanged;
            if (null != Handler)
                Handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// These overrides do nothing here.
        /// </summary>
        protected override void OnError()
        {
        }

        protected override void OnFail()
        {
        }

        protected override void OnCancel()
        {
        }

        protected override void OnSuccess(XDocument Result)
        {
        }

        protected override void HandleXMLResults(XDocument Results)
        {
        }
    }
}
