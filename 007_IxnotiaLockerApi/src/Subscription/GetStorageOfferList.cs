using System;
using Ixnotia.Locker.Models.Subscription;

namespace Ixnotia.Locker.Api.Subscription
{
    ///<summary>
    /// Get the list of storage offers
    ///</summary>
    public class GetStorageOfferList : GetOperation<StorageOfferList>
    {
        /// <summary>
        /// Specify which kind of subscriber the request is for.
        /// </summary>
        public BillingTypeEnum BillingType { get; set; }
        /// <summary>
        /// Constructor for GetStorageOfferList.
        /// </summary>
        public GetStorageOfferList()
            : base(Endpoints.subscriptionmanager)
        {
            // IXNOTIA is the billing type used unless a caller overrides it.
            BillingType = BillingTypeEnum.IXNOTIA;
        }


        /// <summary>
        /// Returns the specific path for this get endpoint
        /// </summary>
        protected override string OperationPath
        {
            get { return "service/subscription/1/storageoffers"; }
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
            // The enum name is sent as is, so renaming an enum member changes the query value.
            qs["billingType"] = BillingType.ToString();
        }
   }
}
