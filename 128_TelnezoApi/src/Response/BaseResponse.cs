/*
 * Base for the typed API responses: the constructor stores the query and derives IsSuccess, a
 * typed Reason and a parsed ErrorObject from it, all before any derived constructor body runs.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json.Linq;
using Telnezo.Api.Model;

namespace Telnezo.Api.Response
{
    /// <summary>
    /// T is the status-code type; the cast in Initialize succeeds only when T is int or an
    /// int-backed enum.
    /// </summary>
    public class BaseResponse<T> where T : struct, IConvertible
    {
        public BaseResponse(TelnezoQuery query)
        {
            Query = query;
            
            Initialize();
        }

        public T Reason { get; set; }
        public bool IsSuccess { get; set; }
        public JObject ErrorObject { get; private set; }

        internal TelnezoQuery Query { get; private set; }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void Initialize()
        {
            // Without a query, IsSuccess stays false, Reason keeps default(T) and ErrorObject
            // stays null.
            if (Query == null)
            {
                return;
            }

            if (Query.IsSuccessStatusCode)
            {
                IsSuccess = true;
            }
            else
            {
                IsSuccess = false;

                // ReSharper disable once PossibleUnintendedReferenceComparison
                if (Query.Exception != null && Query.Exception.Response != null)
                {
                    // HACK: watch HttpWebResponse cast
                    var intStatusCode = (int) (((System.Net.HttpWebResponse)Query.Exception.Response).StatusCode);
                    // Unboxes the HTTP status as T, so a 404 response yields the T value numbered
                    // 404; a T not backed by int throws here.
                    Reason = (T)(object)intStatusCode;
                }

                // parse error description
                if (!string.IsNullOrWhiteSpace(Query.ErrorContent))
                {
                    try
                    {
                        ErrorObject = JObject.Parse(Query.ErrorContent);
                    }
                    catch (Exception)
                    {
                        // Non-JSON error text still yields an empty object, so callers can tell
                        // unparsable content from no content, which leaves ErrorObject null.
                        ErrorObject = new JObject();
                    }
                }
            }
        }
    }
}
