/*
 * Exceptions for failed API calls that carry the returned result and the network status alongside
 * the message. The generic form also keeps a typed error and builds its message from the error's
 * text. Its ToString puts a status line before that text only for transport-level failures.
 */
using System;
using System.Net;
using Raldavan.Common;

namespace Raldavan.Common.REST
{
    public class APIException : Exception
    {
        public object Result { get; set; }

        public WebExceptionStatus Status { get; set; }

        public APIException(string message, object result, WebExceptionStatus status = WebExceptionStatus.Success) : base(message)
        {
            this.Result = result;
            this.Status = status;
        }
    }

    public class APIException<ErrorResult> : APIException
    {
        public ErrorResult Error { get; private set; }

        public string ErrorString
        {
            get
            {
                return Error.Safe(s => s.ToString(), "");
            }
        }

        public APIException(ErrorResult error, WebExceptionStatus status = WebExceptionStatus.Success) : base(error.Safe(s => s.ToString(), ""), error, status)
        {
            this.Error = error;
        }

        public override string ToString()
        {
            // Example: a Timeout status gives "Timeout", a newline, then the error text, while
            // Success and ProtocolError give the error text alone.
            return (((Status != WebExceptionStatus.Success) && (Status != WebExceptionStatus.ProtocolError)) ? Status.ToString() + Environment.NewLine : string.Empty) + ErrorString;
        }
    }
}
