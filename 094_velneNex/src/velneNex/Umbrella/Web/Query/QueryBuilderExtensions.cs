/*
 * Fluent setters for IQueryBuilder that return the builder typed as T so calls chain. Each
 * conditional overload evaluates its condition when called and leaves the builder untouched if the
 * condition is false.
 */
using System;
using System.Collections.Generic;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Web.Query
{
    public static class QueryBuilderExtensions
    {
        public static T Param<T>(this T query, string name, string value) where T : IQueryBuilder
        {
            // Parameters and PayloadParameters are separate maps; MultipartQueryBuilder writes
            // only PayloadParameters into its body.
            query.Parameters[name] = value;
            return query;
        }

        public static T Param<T>(this T query, string name, string value, Func<bool> condition) where T : IQueryBuilder
        {
            if (!condition())
            {
                return query;
            }
            return query.Param(name, value);
        }

        public static T PayloadParam<T>(this T query, string name, string value) where T : IQueryBuilder
        {
            query.PayloadParameters[name] = value;
            return query;
        }

        /// <summary>
        /// Parameters is handed to Merge before it is cleared; clearing first would give Merge an
        /// empty map.
        /// </summary>
        public static T ParamsToPayload<T>(this T builder) where T : IQueryBuilder
        {
            builder.PayloadParameters.Merge(builder.Parameters);
            builder.Parameters.Clear();
            return builder;
        }

        public static T PayloadParam<T>(this T query, string name, string value, Func<bool> condition) where T : IQueryBuilder
        {
            if (!condition())
            {
                return query;
            }
            return query.PayloadParam(name, value);
        }

        public static T Header<T>(this T query, string name, string value) where T : IQueryBuilder
        {
            query.HttpHeaders[name] = value;
            return query;
        }

        public static T ContentType<T>(this T query, string contentType) where T : IQueryBuilder
        {
            query.ContentType = contentType;
            return query;
        }

        public static T AcceptCompression<T>(this T query, bool acceptCompression) where T : IQueryBuilder
        {
            query.AcceptCompression = acceptCompression;
            return query;
        }

        /// <summary>
        /// The flag is inverted: the default call turns redirects off, and
        /// DisableAutoRedirect(false) turns them back on.
        /// </summary>
        public static T DisableAutoRedirect<T>(this T query, bool disableAutoRedirect = true) where T : IQueryBuilder
        {
            query.AllowAutoRedirect = !disableAutoRedirect;
            return query;
        }

        public static T UrlEncoder<T>(this T query, Func<string,string> urlEncoder) where T : IQueryBuilder
        {
            query.UrlEncoder = urlEncoder;
            return query;
        }

        /// <summary>
        /// Ordering is delegated to SetParametersComparer on the builder.
        /// </summary>
        public static T ParameterComparer<T>(this T query, IComparer<string> comparer) where T : IQueryBuilder
        {
            query.SetParametersComparer(comparer);
            return query;
        }
    }
}
