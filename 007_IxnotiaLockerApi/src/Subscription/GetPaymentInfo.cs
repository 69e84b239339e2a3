using System;
using Ixnotia.Locker.Models.Subscription;
using System.Collections.Generic;

namespace Ixnotia.Locker.Api.Subscription
{
    ///<summary>
    /// Get the payment info of the current user
    ///</summary>
    public class GetPaymentInfo : GetOperation<PaymentInfoResponse>
    {
        /// <summary>
        /// Constructor for GetPaymentInfo.
        /// </summary>
        public GetPaymentInfo(): base(Endpoints.subscriptionmanager)
        {
            // By default every filter is requested. Callers can replace or empty this list before
            // executing.
            filters = new List<PaymentInfoFilterTypes>() {PaymentInfoFilterTypes.All};
        }

        /// <summary>
        /// Returns the specific path for this get endpoint
        /// </summary>
        /// <returns></returns>
        protected override string OperationPath
        {
            get { return "service/subscription/1/paymentinfo"; }
        }

        /// <summary>
        /// See <see cref="Operation.GetUriQuery" />
        /// </summary>
        protected override string GetUriQuery()
        {
            var qs = new SimpleQueryString(false);
            DecorateQueryString(qs);
            return qs.ToString();
        }

        /// <summary>
        /// Creates a simple query string incremented by the Public Properties of this class.
        /// </summary>
        /// <param name="qs">The Query String</param>
        protected virtual void DecorateQueryString(SimpleQueryString qs)
        {
            // An empty filter list omits the filter parameter entirely. A null list would throw
            // here.
            if (filters.Count > 0)
            {
                var filterString = "";
                for (var i = 0; i < filters.Count; i++)
                {
                    // Names are lowercased and joined with "|". For example, the filters All and
                    // Card produce "all|card".
                    filterString += string.Format("{1}{0}", filters[i].ToString().ToLower(), i > 0 ? "|" : "");
                }
                qs["filter"] = filterString;
            }
            // The ctn parameter is sent only when a value is set.
            if (!String.IsNullOrEmpty(CTN))
            {
                qs["ctn"] = CTN;
            }
        }

        /// <summary>
        /// Filter item
        /// </summary>
        public string CTN { get; set; }
        /// <summary>
        /// Filter item
        /// </summary>
        public List<PaymentInfoFilterTypes> filters { get; set; } 
    }
}
