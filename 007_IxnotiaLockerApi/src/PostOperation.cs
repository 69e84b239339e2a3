/*
 * Sets up data-sending requests as POST with an application/xml content type; the generic variant
 * also parses the response XML into a typed Result.
 */
using Ixnotia.Locker.Interfaces;
using System;
using System.Net;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Ixnotia.Locker.Api
{
    public abstract class PostOperation : SendDataOperation
    {
        protected PostOperation(Endpoints endpoint, ISession session = null) : base(endpoint, session) { }
        /// <summary>
        /// Unlike PutOperation, this does not call base.DecorateRequest first, so only these two
        /// settings are applied here.
        /// </summary>
        protected override void DecorateRequest()
        {
            Request.Method = "POST";
            Request.ContentType = "application/xml";
        }
    }
    public abstract class PostOperation<TResult> : PostOperation
    {
        protected PostOperation(Endpoints endpoint, ISession session = null) : base(endpoint, session) { }
        public TResult Result { get; protected set; }
        protected override async Task ParseResult(XDocument xDocument, HttpStatusCode statusCode)
        {
            Result = await Operation.Parse<TResult>(xDocument);
            // Reached only if Parse returns without throwing, so a failed parse leaves Succeeded
            // unset.
            Succeeded = true;
        }
    }
}
