/*
 * Reads values out of raw HTTP response header text and maps HttpStatusCode values to the
 * library's Result codes. Each MK_HTTP_Parse* method takes the whole header block. It uses either
 * the private GetKeyValue lookup or a plain substring test, and stores the outcome in a public
 * field that callers read afterwards. MK_HTTP_Reset restores the defaults, and the constructor
 * calls it, so a new instance starts in the same state as a reset one. The status mapping is
 * independent of the parsed fields.
 */
using System;
using ElvaZo;
using System.Net;
using System.Globalization;

namespace FileMgr
{
    public class MK_HTTP
    {
        /// <summary>
        /// Value of the Location header from the last MK_HTTP_ParseLocation call, or null when none
        /// was found.
        /// </summary>
        public string mLocation;
        /// <summary>
        /// Seconds to wait, set by MK_HTTP_ParseRetryAfterValue; it is 1 when the header was absent
        /// and never negative when the header carried a date.
        /// </summary>
        public int mRetryAfter;
        public uint mContentLen;
        /// <summary>
        /// True when the last header text given to MK_HTTP_ParseClosedConnection contained "Close".
        /// </summary>
        public bool mClosedConnection;

        public MK_HTTP()
        {
            MK_HTTP_Reset();
        }

        public void MK_HTTP_Reset()
        {
            mLocation = null;
            // One second is also the value MK_HTTP_ParseRetryAfterValue uses when no Retry-After
            // header is found.
            mRetryAfter = 1;
            mContentLen = 0;
            mClosedConnection = false;
        }
        /// <summary>
        /// Finds aKey in the header text and returns what follows it up to the next CRLF, or null
        /// when the key is not found. The key must be followed by exactly ": " and the value by
        /// "\r\n". The search is case-sensitive and matches the key anywhere in the text. A match
        /// at index 0 counts as not found. Example: in "HTTP/1.1 302 Found\r\nLocation: /a\r\n" the
        /// key sits at 20, the value starts at 20+8+2=30, and "/a" is returned.
        /// </summary>
        private string GetKeyValue(string aData, string aKey)
        {
            string val = null;
            int pos;
            int nextpos;
            pos = aData.IndexOf(aKey);
            nextpos = 0;
            if (0 < pos)
            {
                pos += aKey.Length + (": ").Length;
                nextpos = aData.IndexOf("\r\n", pos);
                val = aData.Substring(pos, nextpos - pos);
            }
            return val;
        }

        public void MK_HTTP_ParseLocation(string aData)
        {
            // A missing header sets mLocation back to null, replacing any earlier value.
            mLocation = GetKeyValue(aData, "Location");
        }

        public void MK_HTTP_ParseRetryAfterValue(string aData)
        {
            string val = null;

            val = GetKeyValue(aData, "Retry-After");
            // With no header, the default of one second is used, matching MK_HTTP_Reset.
            if (val == null)
            {
                mRetryAfter = 1;
            }
            else
            {
                // A date-form Retry-After becomes the number of seconds from now until that date;
                // otherwise the value is read as a number of seconds.
                DateTime when;
                // The "r" format is the RFC 1123 date pattern; Trim drops spaces left around the
                // value by the ": " separator.
                if (DateTime.TryParseExact(val.Trim(), "r", CultureInfo.InvariantCulture,
                        DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out when))
                {
                    // Example: a date 90.7 seconds ahead gives 90 because the cast truncates, and
                    // a date already past gives a negative span that Math.Max turns into 0.
                    mRetryAfter = Math.Max(0, (int)(when - DateTime.UtcNow).TotalSeconds);
                }
                else
                {
                    // Delta-seconds form, so "120" gives 120.
                    mRetryAfter = Convert.ToInt32(val);
                }
            }
        }

        public void MK_HTTP_ParseClosedConnection(string aData)
        {
            // Case-sensitive test over the whole header text, not just a Connection header;
            // finding no "Close" clears the flag.
            mClosedConnection = aData.Contains("Close");
        }

        /// <summary>
        /// Maps each listed status to the Result constant of matching name. 1xx, 2xx and 3xx
        /// statuses give MK_S_ codes, while 4xx and 5xx give MK_E_ codes. Any value without its own
        /// case falls to MK_E_HTTP_FAIL.
        /// </summary>
        public int MK_HTTP_StatusCodeToResult(HttpStatusCode aEvt)
        {
            switch (aEvt)
            {
                /*----------- ResultCodes supported by both Silverlight API and ADK ----------*/
                case HttpStatusCode.Continue:
                    return Result.MK_S_HTTP_CONTINUE;
                case HttpStatusCode.SwitchingProtocols:
                    return Result.MK_S_HTTP_SWITCHING_PROTOCOLS;
                case HttpStatusCode.OK:
                    return Result.MK_S_HTTP_OK;
                case HttpStatusCode.Created:
                    return Result.MK_S_HTTP_CREATED;
                case HttpStatusCode.Accepted:
                    return Result.MK_S_HTTP_ACCEPTED;
                case HttpStatusCode.NonAuthoritativeInformation:
                    return Result.MK_S_HTTP_NON_AUTHORITATIVE_INFORMATION;
                case HttpStatusCode.NoContent:
                    return Result.MK_S_HTTP_NO_CONTENT;
                case HttpStatusCode.ResetContent:
                    return Result.MK_S_HTTP_RESET_CONTENT;
                case HttpStatusCode.PartialContent:
                    return Result.MK_S_HTTP_PARTIAL_CONTENT;
                case HttpStatusCode.MultipleChoices:
                    return Result.MK_S_HTTP_MULTIPLE_CHOICES;
                case HttpStatusCode.MovedPermanently:
                    return Result.MK_S_HTTP_MOVED_PERMANENTLY;
                case HttpStatusCode.Found:
                    return Result.MK_S_HTTP_FOUND;
                case HttpStatusCode.SeeOther:
                    return Result.MK_S_HTTP_SEE_OTHER;
                case HttpStatusCode.NotModified:
                    return Result.MK_S_HTTP_NOT_MODIFIED;
                case HttpStatusCode.UseProxy:
                    return Result.MK_S_HTTP_USE_PROXY;
                case HttpStatusCode.TemporaryRedirect:
                    return Result.MK_S_HTTP_TEMPORARY_REDIRECT;
                case HttpStatusCode.BadRequest:
                    return Result.MK_E_HTTP_BAD_REQUEST;
                case HttpStatusCode.Unauthorized:
                    return Result.MK_E_HTTP_UNAUTHORIZED;
                case HttpStatusCode.PaymentRequired:
                    return Result.MK_E_HTTP_PAYMENT_REQUIRED;
                case HttpStatusCode.Forbidden:
                    return Result.MK_E_HTTP_FORBIDDEN;
                case HttpStatusCode.NotFound:
                    return Result.MK_E_HTTP_NOT_FOUND;
                case HttpStatusCode.MethodNotAllowed:
                    return Result.MK_E_HTTP_METHOD_NOT_ALLOWED;
                case HttpStatusCode.NotAcceptable:
                    return Result.MK_E_HTTP_NOT_ACCEPTABLE;
                case HttpStatusCode.ProxyAuthenticationRequired:
                    return Result.MK_E_HTTP_PROXY_AUTHENTICATION_REQUIRED;
                case HttpStatusCode.RequestTimeout:
                    return Result.MK_E_HTTP_REQUEST_TIME_OUT;
                case HttpStatusCode.Conflict:
                    return Result.MK_E_HTTP_CONFLICT;
                case HttpStatusCode.Gone:
                    return Result.MK_E_HTTP_GONE;
                case HttpStatusCode.LengthRequired:
                    return Result.MK_E_HTTP_LENGTH_REQUIRED;
                case HttpStatusCode.PreconditionFailed:
                    return Result.MK_E_HTTP_PRECONDITION_FAILED;
                case HttpStatusCode.RequestEntityTooLarge:
                    return Result.MK_E_HTTP_REQUEST_ENTITY_TOO_LARGE;
                case HttpStatusCode.RequestUriTooLong:
                    return Result.MK_E_HTTP_REQUEST_URI_TOO_LARGE;
                case HttpStatusCode.UnsupportedMediaType:
                    return Result.MK_E_HTTP_UNSUPPORTED_MEDIA_TYPE;
                case HttpStatusCode.RequestedRangeNotSatisfiable:
                    return Result.MK_E_HTTP_REQUESTED_RANGE_NOT_SATISFIABLE;
                case HttpStatusCode.ExpectationFailed:
                    return Result.MK_E_HTTP_EXPECTATION_FAILED;
                case HttpStatusCode.InternalServerError:
                    return Result.MK_E_HTTP_INTERNAL_SERVER_ERROR;
                case HttpStatusCode.NotImplemented:
                    return Result.MK_E_HTTP_NOT_IMPLEMENTED;
                case HttpStatusCode.BadGateway:
                    return Result.MK_E_HTTP_BAD_GATEWAY;
                case HttpStatusCode.ServiceUnavailable:
                    return Result.MK_E_HTTP_SERVICE_UNAVAILABLE;
                case HttpStatusCode.GatewayTimeout:
                    return Result.MK_E_HTTP_GATEWAY_TIME_OUT;
                case HttpStatusCode.HttpVersionNotSupported:
                    return Result.MK_E_HTTP_HTTP_VERSION_NOT_SUPPORTED;
                // Unused (306) gets the same generic failure code as any unlisted status.
                case HttpStatusCode.Unused:
                default:
                    return Result.MK_E_HTTP_FAIL;
                /*--------- End of ResultCodes supported by both Silverlight API and ADK -----*/
            }
        }
    }
}
