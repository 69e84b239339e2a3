/*
 * Base for operations whose response XML is parsed into a typed Result, ignoring the status code,
 * and which name no item types to invalidate on success.
 */
using Ixnotia.Locker.Interfaces;
using System;
using System.Net;
using System.Threading.Tasks;
using System.Xml.Linq;
using ItemType = Ixnotia.Locker.InvalidatableItems.ItemType;
namespace Ixnotia.Locker.Api
{
    public abstract class GetOperation<TResult> : Operation
    {
        protected GetOperation(Endpoints endpoint, ISession session = null) : base(endpoint, session) { }
        public TResult Result { get; protected set; }
        protected override async Task ParseResult(XDocument xDocument, HttpStatusCode statusCode)
        {
            Result = await Operation.Parse<TResult>(xDocument);
            // Set only once Parse has returned without throwing.
            Succeeded = true;
        }
        protected override ItemType GetOnSuccessInvalidatableLibraryItemTypes() => ItemType.None;
    }
}
