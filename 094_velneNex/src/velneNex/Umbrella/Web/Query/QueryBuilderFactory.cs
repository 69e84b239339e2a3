/*
 * Creates query builders for a base URI, giving each the service locator and scheduler this
 * factory was built with. Get sets only the method. Post, Put and Delete also set the content type
 * and the body stream, which callers may pass as null. PostMultipart returns a
 * MultipartQueryBuilder, whose method is fixed to POST and whose content type carries its own
 * boundary. The members are explicit interface implementations, reachable only through
 * IQueryBuilderFactory.
 */
using System;
using System.IO;
using System.Reactive.Concurrency;
using Microsoft.Practices.ServiceLocation;

namespace velneNex.Umbrella.Web.Query
{
    public class QueryBuilderFactory : IQueryBuilderFactory
    {
        private readonly IServiceLocator _serviceLocator;
        private readonly IScheduler _scheduler;

        public QueryBuilderFactory(IServiceLocator serviceLocator, IScheduler scheduler)
        {
            _serviceLocator = serviceLocator;
            _scheduler = scheduler;
        }

        IQueryBuilder IQueryBuilderFactory.Get(Uri baseUri)
        {
            return new QueryBuilder(baseUri, _serviceLocator, _scheduler) { Method = "GET" };
        }

        IQueryBuilder IQueryBuilderFactory.Post(Uri baseUri, Stream requestStream, string contentType)
        {
            return new QueryBuilder(baseUri, _serviceLocator, _scheduler) { Method = "POST", ContentType = contentType, RequestStream = requestStream };
        }

        IQueryBuilder IQueryBuilderFactory.Put(Uri baseUri, Stream requestStream, string contentType)
        {
            return new QueryBuilder(baseUri, _serviceLocator, _scheduler) { Method = "PUT", ContentType = contentType, RequestStream = requestStream };
        }

        IQueryBuilder IQueryBuilderFactory.Delete(Uri baseUri, Stream requestStream, string contentType)
        {
            return new QueryBuilder(baseUri, _serviceLocator, _scheduler) { Method = "DELETE", ContentType = contentType, RequestStream = requestStream };
        }

        IMultipartQueryBuilder IQueryBuilderFactory.PostMultipart(Uri baseUri)
        {
            return new MultipartQueryBuilder(baseUri, _serviceLocator, _scheduler);
        }
    }
}
