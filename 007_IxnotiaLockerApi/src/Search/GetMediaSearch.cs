/*
 * Builds the media search query string by parsing the base search query, setting the search text,
 * and adding the filter only when one is set.
 */
using Ixnotia.Locker.Models.Content;
using Ixnotia.Locker.Api.Media;

namespace Ixnotia.Locker.Api.Search
{
  public class GetMediaSearch : GetSearch<MediaList>
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public GetMediaSearch()
			: base(Endpoints.MediaSearch)
		{
		}

		protected override string OperationPath
		{
			get { return "/service/search/1/media"; }
		}

		protected override string GetUriQuery()
		{
			var query = SimpleQueryString.Parse(base.GetUriQuery());
			query["query"] = this.Query;
			if(this.Filter.HasValue)
				query["filter"] = this.Filter.Value.ToString();
			// Null and false both leave the parameter out; only true sends compressed=y.
			if(this.Compressed.HasValue && this.Compressed.Value)
				query["compressed"] = "y";
			return query.ToString();
		}

		public MediaFilters? Filter
		{
			get;
			set;
		}

		public bool? Compressed
		{
			get;
			set;
		}
	}
}
