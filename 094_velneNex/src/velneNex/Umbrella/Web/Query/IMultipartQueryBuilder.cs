/*
 * Extends the query builder with named parts, each given as a function returning its stream.
 */
using System;
using System.IO;

namespace velneNex.Umbrella.Web.Query
{
	public interface IMultipartQueryBuilder : IQueryBuilder
	{
		void AddPart(string partName, Func<Stream> getFile, string contentType = "application/octet-stream", string filename = null);
	}
}
