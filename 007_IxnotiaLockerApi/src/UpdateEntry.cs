/*
 * Base class for updating one entry. The constructor requires a non-empty id and a request. The
 * body is always the serialized request, and the request is sent as a POST carrying a PUT override
 * header with an XML content type. Subclasses must supply the path; otherwise reading
 * OperationPath throws.
 */
using System;
using System.IO;
using Ixnotia.Locker.InvalidatableItems;
using Ixnotia.Locker.Models.Content;

namespace Ixnotia.Locker.Api
{
    public abstract class UpdateEntry<TEntry> : PostOperation<TEntry> where TEntry : Entry
    {
        protected readonly string Id;
        protected readonly UpdateEntryRequest UpdateEntryRequest;

        protected UpdateEntry(string id, UpdateEntryRequest request) : base(Endpoints.Content)
        {
            if (string.IsNullOrEmpty(id))
            {
                // An empty id also throws, as ArgumentNullException rather than ArgumentException.
                throw new ArgumentNullException("id");
            }
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            this.Id = id;
            this.UpdateEntryRequest = request;
        }

        /// <summary>
        /// This is sealed so that every subclass sends exactly the request it was built with.
        /// </summary>
        protected sealed override Stream GetDataStreamToSend()
        {
            return this.UpdateEntryRequest.GetSerializedStream();
        }

        protected override string OperationPath
        {
            get
            {
                // The message names the concrete type, so it shows which subclass has not set a
                // path.
                throw new NotImplementedException(string.Format("{0} must implement OperationPath", GetType()));
            }
        }
        protected override void DecorateRequest()
        {
            base.DecorateRequest();
            Request.Headers["X-HTTP-Method-Override"] = "PUT"; // For supporting Clients that can't deal with PUT method.
            // The content type is set after the base decoration, so it replaces any content type
            // the base set.
            Request.ContentType = "application/xml";
        }
    }
}
