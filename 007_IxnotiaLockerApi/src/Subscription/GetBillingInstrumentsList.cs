using System;
using Ixnotia.Locker.Models.Subscription;

namespace Ixnotia.Locker.Api.Subscription
{
    /// <summary>
    /// Get the list of billing instruments
    /// </summary>
    public class GetBillingInstrumentsList : GetOperation<BillingInstrumentsList>
    {

        ///<summary>
        /// Ctn will return all the billing instruments for this number,
        /// or if not specified for all accounts associated with the user.
        ///</summary>
        public string Ctn { get; set; }

        /// <summary>
        /// Constructor for GetBillingInstrumentsList.
        /// </summary>
        public GetBillingInstrumentsList(): 
            base(Endpoints.subscriptionmanager)
        {
        }

        /// <summary>
        /// Returns the path for the request to the server
        /// </summary>
        protected override string OperationPath
        {
            // Without Ctn, the server returns instruments for all accounts of the user.
            get { return "service/subscription/1/billinginstruments"; }
        }

        /// <summary>
        /// Returns the querystring for the request to the server
        /// </summary>
        protected override string GetUriQuery()
        {
            var qs = new SimpleQueryString(false);
            DecorateQueryString(qs);
            return qs.ToString();
        }

        /// <summary>
        /// Adds Api specific query parameters to the SimpleQueryString
        /// </summary>
        /// <param name="qs">CTN</param>
        protected virtual void DecorateQueryString(SimpleQueryString qs)
        {
            // An empty Ctn is treated like null and is left out of the query.
            if (!String.IsNullOrEmpty(Ctn))
            {
                qs["ctn"] = Ctn;
            }
        }
    }
}
