/*
 * Fluent helpers that add stream parts to a multipart builder and return it typed as the caller's
 * T, so chains keep their builder type. Each conditional overload calls its condition immediately
 * and adds nothing when the condition returns false.
 */
using System;
using System.IO;

namespace velneNex.Umbrella.Web.Query
{
    public static class MultipartQueryBuilderExtensions
    {
        public static T Part<T>(this T queryBuilder, string partName, Stream stream) where T : IMultipartQueryBuilder
        {
            queryBuilder.AddPart(partName, stream);
            return queryBuilder;
        }

        /// <summary>
        /// mimeType becomes the Content-Type header of this part.
        /// </summary>
        public static T Part<T>(this T queryBuilder, string partName, Stream stream, string mimeType) where T : IMultipartQueryBuilder
        {
            queryBuilder.AddPart(partName, stream, mimeType);
            return queryBuilder;
        }

        public static T Part<T>(this T queryBuilder, string partName, Stream stream, string mimeType, string filename) where T : IMultipartQueryBuilder
        {
            queryBuilder.AddPart(partName, stream, mimeType, filename);
            return queryBuilder;
        }

        /// <summary>
        /// The condition is evaluated here, while the chain is being built, not when the request is
        /// sent.
        /// </summary>
        public static T Part<T>(this T query, string partName, Stream stream, Func<bool> condition) where T : IMultipartQueryBuilder
        {
            if (!condition())
            {
                return query;
            }
            return query.Part<T>(partName, stream);
        }

        public static T Part<T>(this T query, string partName, Stream stream, string mimeType, Func<bool> condition) where T : IMultipartQueryBuilder
        {
            if (!condition())
            {
                return query;
            }
            return query.Part<T>(partName, stream, mimeType);
        }

        public static T Part<T>(this T query, string partName, Stream stream, string mimeType, string filename, Func<bool> condition) where T : IMultipartQueryBuilder
        {
            if (!condition())
            {
                return query;
            }
            return query.Part<T>(partName, stream, mimeType, filename);
        }

        /// <summary>
        /// Wraps the stream in a factory that returns this same instance, so the builder reads it
        /// from wherever its position is when the body is built.
        /// </summary>
        public static void AddPart(this IMultipartQueryBuilder builder, string partName, Stream stream, string contentType = "application/octet-stream", string filename = null)
        {
            builder.AddPart(partName, () => stream, contentType, filename);
        }

    }
}
