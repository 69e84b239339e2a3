/*
 * Starts request builders for a repository. Each method resolves IQueryBuilderFactory from the
 * repository's service locator and asks it for a builder on the repository's BaseUri. Post and
 * Delete default to form-urlencoded content, and Put defaults to no content type.
 */
using System.IO;

namespace velneNex.Umbrella.Web.Query
{
    public static class RepositoryExtensions
    {
        const string FormUrlEncodedContentType = "application/x-www-form-urlencoded";
        
        public static IQueryBuilder Get(this IRepository repository)
        {
            var queryBuilderFactory = repository.ServiceLocator.GetInstance<IQueryBuilderFactory>();

            return queryBuilderFactory.Get(repository.BaseUri);
        }

        public static IQueryBuilder Post(this IRepository repository, Stream requestStream = null, string contentType = FormUrlEncodedContentType)
        {
            var queryBuilderFactory = repository.ServiceLocator.GetInstance<IQueryBuilderFactory>();

            return queryBuilderFactory.Post(repository.BaseUri, requestStream, contentType);
        }

        public static IQueryBuilder Put(this IRepository repository, Stream requestStream = null, string contentType = null)
        {
            var queryBuilderFactory = repository.ServiceLocator.GetInstance<IQueryBuilderFactory>();

            return queryBuilderFactory.Put(repository.BaseUri, requestStream, contentType);
        }

        /// <summary>
        /// A call with no arguments binds here rather than to the overload with defaults, so the
        /// content type passed on is null, not form-urlencoded.
        /// </summary>
        public static IQueryBuilder Delete(this IRepository repository)
        {
            return repository.Delete(null, null);
        }

        public static IQueryBuilder Delete(this IRepository repository, Stream requestStream = null, string contentType = FormUrlEncodedContentType)
        {
            var queryBuilderFactory = repository.ServiceLocator.GetInstance<IQueryBuilderFactory>();

            return queryBuilderFactory.Delete(repository.BaseUri, requestStream, contentType);
        }

        /// <summary>
        /// Builds a multipart POST with one part, named "photo" unless formPortName gives another
        /// name. More parts or parameters can be added to the returned builder.
        /// </summary>
        public static IMultipartQueryBuilder PostFile(this IRepository repository, Stream requestStream, string uploadFilename, string contentType = "application/octet-stream", string formPortName = "photo")
        {
            var builder = repository.PostMultipart();
            builder.AddPart(formPortName, requestStream, contentType, uploadFilename);

            return builder;
        }

        public static IMultipartQueryBuilder PostMultipart(this IRepository repository)
        {
            var queryBuilderFactory = repository.ServiceLocator.GetInstance<IQueryBuilderFactory>();

            return queryBuilderFactory.PostMultipart(repository.BaseUri);
        }
    }
}
