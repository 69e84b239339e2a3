/*
 * Collects the parts of an HTTP query: the base URI, headers, URL parameters, body parameters or a
 * raw body stream, plus request options. The Uri property rebuilds the address on each read,
 * sorting the parameters by key with the configured comparer, which is ordinal by default.
 * GetRequestStream builds the body either from PayloadParameters or from RequestStream, and
 * refuses when both are set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Text;
using Microsoft.Practices.ServiceLocation;

namespace velneNex.Umbrella.Web.Query
{
	class QueryBuilder : IQueryBuilder
	{
		private Uri _baseUri;
		/// <summary>
		/// Used only to order URL parameters; payload parameters are always sorted with the default
		/// string ordering.
		/// </summary>
		private IComparer<string> _comparer = StringComparer.Ordinal;
        private bool _allowAutoRedirect = true;

		public QueryBuilder(Uri uri, IServiceLocator serviceLocator, IScheduler scheduler)
		{
			_baseUri = uri;
			HttpHeaders = new Dictionary<string, string>();
			Parameters = new Dictionary<string, string>();
            PayloadParameters = new Dictionary<string, string>();
			Scheduler = scheduler;
			ServiceLocator = serviceLocator;
		}

		public IDictionary<string, string> HttpHeaders { get; private set; }

		public IDictionary<string, string> Parameters { get; private set; }

        public IDictionary<string, string> PayloadParameters { get; private set; }

		public void SetParametersComparer(IComparer<string> comparer)
		{
			_comparer = comparer;
		}

		public Uri Uri
		{
			get
			{
				if (!Parameters.Any()) return _baseUri;

				// Sorting makes equal parameter sets produce the same URI whatever order they were
				// added in.
				return UriFactory.Create(_baseUri, Parameters.OrderBy(a => a.Key, _comparer), UrlEncoder);
			}
		}

		public virtual string Method { get; set; }

		public virtual string ContentType { get; set; }

		public virtual bool AcceptCompression { get; set; }

        public virtual bool AllowAutoRedirect
        {
            get
            {
                return _allowAutoRedirect;
            }
            set
            {
                _allowAutoRedirect = value;
            }
        }

		public virtual Func<string, string> UrlEncoder { get; set; }

		public IScheduler Scheduler { get; set; }

        /// <summary>
        /// The getter is protected, so outside code can set the raw body but only reads it back
        /// through GetRequestStream.
        /// </summary>
        public Stream RequestStream
        {
            protected get;
            set;
        }

        public virtual Stream GetRequestStream() 
        {
            if (PayloadParameters.Any())
            {
                if (RequestStream != null)
                {
                    throw new InvalidOperationException("Cannot set both RequestStream and PayloadParameters");
                }
                else
                {
                    // Each call builds a new stream, encoded as UTF-8 without a byte-order mark
                    // and rewound to position 0 so it can be copied directly.
                    var payload = UriFactory.CreateUrlEncodedParameters(PayloadParameters.OrderBy(x => x.Key), UrlEncoder);
                    var stream = new MemoryStream();
                    var writer = new StreamWriter(stream, new UTF8Encoding(false));

                    writer.Write(payload);
                    writer.Flush();
                    stream.Seek(0, SeekOrigin.Begin);
                    return stream;
                }
            }
            else
            {
                // Can be null when neither a body nor payload parameters were given.
                return RequestStream;
            }
        }

		public IQueryBuilder AppendPath(string value)
		{
			_baseUri = new Uri(_baseUri + value);
			return this;
		}

		public IServiceLocator ServiceLocator { get; private set; }
	}
}
