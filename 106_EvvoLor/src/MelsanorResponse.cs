using EvvoLor.DataModel;
using EvvoLor.Utils;
using System;
using System.Net;

namespace EvvoLor
{
    /// <summary>
    /// Exposes the fields and methods needed for MelsanorResponse and CacheResponse.
    /// The fields are used to communicate errors, both on the client and server side.
    /// </summary>
    public abstract class MelsanorResponseBase
    {
        private MelsanorResponseStatus _responseStatus;

        /// <summary>
        /// The status of the response.
        /// If status is Completed, it indicates that no error occured on either the client of the server
        /// In this case - the requested data can be found in the Data field.
        /// </summary>
        public MelsanorResponseStatus Status { get { return this._responseStatus; } set { this._responseStatus = value; } }

        /// <summary>
        /// The error message if an error occued.
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// The exception object if the error occued when performing a web request.
        /// </summary>
        public Exception ErrorException { get; set; }

        /// <summary>
        /// Standard HTTP Status code (200 if completed successfully)
        /// </summary>
        public HttpStatusCode HttpStatusCode { get; set; }

        /// <summary>
        /// Standard HTTP Status description (OK if request completed successfully)
        /// </summary>
        public string HttpStatusDescription { get; set; }


        /// <summary>
        /// MELSANOR server error message
        /// </summary>
        public string ServerErrorMessage { get; set; }

        /// <summary>
        /// MELSANOR server error code
        /// </summary>
        public string ServerErrorCode { get; set; }
        /// <summary>
        /// Copied between responses by the MelsanorResponse copy constructor, as are the other fields.
        /// </summary>
        public MelsanorRequestHandle RequestHandle { get; set; }

        internal long Timestamp { get; set; }

        /// <summary>
        /// Builds a caller name only for non-Completed responses and falls back to "MELSANOR" if the
        /// assembly name cannot be read.
        /// </summary>
        internal void PrettyPrintError()
        {
            if (this.Status != MelsanorResponseStatus.Completed)
            {
                string callerClassName;
                try
                {
                    callerClassName = System.Reflection.Assembly.GetExecutingAssembly().FullName.Split(',')[0];
                }
                catch (Exception)
                {
                    callerClassName = "MELSANOR";
                }
            }
        }
    }

    /// <summary>
    /// Aggregates data about the execution of a request, as well as data that is sent back.
    /// </summary>
    public class MelsanorResponse : MelsanorResponseBase
    {
        public MelsanorResponse() : base(){}

        /// <summary>
        /// A null source gives a response with default values.
        /// </summary>
        public MelsanorResponse(MelsanorResponse other)
        {
            if (other != null)
            {
                base.Status = other.Status;
                base.ErrorMessage = other.ErrorMessage;
                base.ErrorException = other.ErrorException;
                base.HttpStatusCode = other.HttpStatusCode;
                base.HttpStatusDescription = other.HttpStatusDescription;
                base.ServerErrorMessage = other.ServerErrorMessage;
                base.ServerErrorCode = other.ServerErrorCode;
                base.RequestHandle = other.RequestHandle;
                base.Timestamp = other.Timestamp;
            }
        }
    }
}
