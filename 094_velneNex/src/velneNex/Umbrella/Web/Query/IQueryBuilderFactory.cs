/*
 * Starts a query builder for a base address: GET without a body; POST, PUT and DELETE with a
 * request stream and content type; or a multipart POST.
 */
using System;
using System.IO;

namespace velneNex.Umbrella.Web.Query
{
	public interface IQueryBuilderFactory
	{
		IQueryBuilder Get(Uri baseUri);

		IQueryBuilder Post(Uri baseUri, Stream requestStream, string contentType);

		IQueryBuilder Put(Uri baseUri, Stream requestStream, string contentType);

		IQueryBuilder Delete(Uri baseUri, Stream requestStream, string contentType);

		IMultipartQueryBuilder PostMultipart(Uri baseUri);
	}
}
