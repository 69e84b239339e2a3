/*
 * Operation that calls the storage email path. It judges success only from the HTTP status and
 * ignores the response body. It reports no library item types to invalidate on success.
 */
using System.Threading.Tasks;
using System.Net;
using System.Xml.Linq;
using Ixnotia.Locker.Api.Errors;
using Ixnotia.Locker.Api.Sharing;
using Ixnotia.Locker.InvalidatableItems;
using Ixnotia.Locker.Models;

namespace Ixnotia.Locker.Api.StorageAlert
{
	public class StorageWarningEmail : Operation
	{
		public StorageWarningEmail()
			: base(Endpoints.None, null)
		{
		}

		protected override ItemType GetOnSuccessInvalidatableLibraryItemTypes()
		{
			return ItemType.None;
		}

        protected override string OperationPath
        {
            get { return "service/storagemail/1/sendemail"; }
        }
        
		/// <summary>
		/// Any status other than 200 OK, including 201 or 204, sets Succeeded to false. The text is
		/// not read.
		/// </summary>
		protected override Task ParseResult(string text, HttpStatusCode statusCode)
		{
			Succeeded = statusCode == HttpStatusCode.OK;

			return Task.FromResult(0);
		}

		protected override Task ParseResult(XDocument xDocument, HttpStatusCode statusCode)
		{
			Succeeded = statusCode == HttpStatusCode.OK;

			return Task.FromResult(0);
		}
	}
}
