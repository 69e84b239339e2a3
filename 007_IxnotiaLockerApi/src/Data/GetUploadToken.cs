/*
 * Fetches an upload token from the content endpoint with a fixed ttl query value, and can hand
 * back its session only after a successful run.
 */
using Ixnotia.Locker.Interfaces;
using Ixnotia.Locker.Models.Ticket;

namespace Ixnotia.Locker.Api.Data
{
    public class GetUploadToken : GetOperation<UploadToken>
    {
        public GetUploadToken(ISession session = null)
            : base(Endpoints.Content, session)
        {
        }

        protected override string OperationPath
        {
            get
            {
                return "service/upload/1";
            }
        }

        protected override string GetUriQuery()
        {
	        SimpleQueryString query = new SimpleQueryString(isFirstQuery: false);

	        query["ttl"] = "1800";

	        return query.ToString();
        }

		public ISession GetSessionOnSuccess()
		{
			// Succeeded is nullable, so a run that has not finished (null) is treated like a
			// failure and returns null.
			if (this.Succeeded ?? false)
			{
				return this.Session;
			}
			else
			{
				return null;
			}
		}

    }
}
