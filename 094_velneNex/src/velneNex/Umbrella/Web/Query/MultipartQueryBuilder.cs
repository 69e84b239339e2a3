/*
 * Builds a multipart/form-data POST body in memory from named stream parts and the payload
 * parameters. Parts are held in order until GetRequestStream, which calls each part's stream
 * factory and writes a delimiter and headers before each part and each payload parameter. It then
 * ends the body with the closing delimiter. One boundary value is shared by ContentType and the
 * body, so the header and the body it describes match.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Text;
using Microsoft.Practices.ServiceLocation;

namespace velneNex.Umbrella.Web.Query
{
    internal class MultipartQueryBuilder : QueryBuilder, IMultipartQueryBuilder
    {
        private const string MultipartContentTypeBase = "multipart/form-data; boundary=";

        public MultipartQueryBuilder(Uri uri, IServiceLocator serviceLocator, IScheduler scheduler)
            : base(uri, serviceLocator, scheduler)
        {
        }

        /// <summary>
        /// The getter ends with the boundary; the setter accepts only values with the multipart
        /// prefix.
        /// </summary>
        public override string ContentType
        {
            get { return MultipartContentTypeBase + Boundary; }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentNullException("value", "Invalid ContentType, MultiPartQueryBuilder only support 'multipart/form-data; boundary=[token]' ContentType");
                }

                if (!value.StartsWith(MultipartContentTypeBase))
                {
                    throw new ArgumentException("Invalid ContentType, MultiPartQueryBuilder only support 'multipart/form-data; boundary=[token]' ContentType", "value");
                }

                // Example: "multipart/form-data; boundary=abc" sets Boundary to "abc".
                Boundary = value.Substring(MultipartContentTypeBase.Length);
            }
        }

        private readonly List<MultipartHelper> _parts = new List<MultipartHelper>();

        private string _boundary;
        private string Boundary
        {
            // The boundary is generated on first read and reused after that, so ContentType and
            // the body agree.
            get { return _boundary ?? (_boundary = Guid.NewGuid().ToString()); }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentNullException("value", "Invalid null/empty boundary");
                }

                _boundary = value;
            }
        }

        /// <summary>
        /// Always POST; the setter only validates and stores nothing.
        /// </summary>
        public override string Method
        {
            get { return "POST"; }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentNullException("value", "MultiPartQueryBuilder only support 'POST' Method.");
                }

                if (!value.Equals("POST"))
                {
                    throw new ArgumentException("MultiPartQueryBuilder only support 'POST' Method.", "value");
                }
            }
        }

        public override Stream GetRequestStream()
        {
            // A body stream set on the base builder can't be combined with parts, so it is
            // rejected.
            if (RequestStream != null)
            {
                throw new InvalidOperationException("Cannot specify a request stream for multipart requests, must use PayloadParameters and/or Parts.");
            }

            var boundary = Boundary;
            // Each delimiter carries a leading CRLF that ends the previous section's content.
            var boundaryBytes = Encoding.UTF8.GetBytes("\r\n--" + boundary + "\r\n");
            var endBoundaryBytes = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");

            var requestStream = new MemoryStream();
            bool isFirst = true;

            foreach (var param in _parts)
            {
                // The first delimiter skips its two leading bytes (the CRLF), so the body starts
                // with "--" and the boundary.
                var offset = isFirst ? 2 : 0;
                isFirst = false;

                requestStream.Write(boundaryBytes, offset, boundaryBytes.Length - offset);

                var sb = new StringBuilder();
                sb.AppendFormat(CultureInfo.InvariantCulture, "Content-Disposition: form-data; name=\"{0}\"", param.PartName);
                if (!string.IsNullOrWhiteSpace(param.Filename))
                {
                    sb.AppendFormat(CultureInfo.InvariantCulture, "; filename=\"{0}\"", param.Filename);
                }
                // The blank line after Content-Type separates the headers from the part's bytes.
                sb.AppendFormat(CultureInfo.InvariantCulture, "\r\nContent-Type: {0}\r\n\r\n", param.ContentType);

                var formHeader = Encoding.UTF8.GetBytes(sb.ToString());
                requestStream.Write(formHeader, 0, formHeader.Length);

                // The stream factory runs only now, and its whole content is copied into memory.
                param.GetStream()
                     .CopyTo(requestStream);
            }

            // Payload parameters follow all stream parts, each with only a Content-Disposition
            // header and its value as text.
            foreach (var data in PayloadParameters)
            {
                var offset = isFirst ? 2 : 0;
                isFirst = false;

                requestStream.Write(boundaryBytes, offset, boundaryBytes.Length - offset);

                var formData = string.Format(CultureInfo.InvariantCulture, "Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}", data.Key, data.Value);

                var formHeader = Encoding.UTF8.GetBytes(formData);
                requestStream.Write(formHeader, 0, formHeader.Length);
            }

            // With no parts and no parameters, the body is just the closing delimiter.
            requestStream.Write(endBoundaryBytes, 0, endBoundaryBytes.Length);

            // The stream is rewound so the caller reads from the start.
            requestStream.Position = 0;
            return requestStream;
        }

        public void AddPart(string partName, System.Func<Stream> getStream, string contentType = "application/octet-stream", string filename = null)
        {
            if (string.IsNullOrWhiteSpace(partName))
            {
                throw new ArgumentNullException("partName");
            }

            // Names must be unique among stream parts; payload parameter names are not checked
            // against them.
            if (_parts.Any(part => part.PartName == partName))
            {
                throw new ArgumentException("A part with the name '" + partName + "' already exists in the MultipartQueryBuilder.", "partName");
            }

            _parts.Add(new MultipartHelper
            {
                PartName = partName,
                ContentType = contentType,
                GetStream = getStream,
                Filename = filename
            });
        }

        /// <summary>
        /// Holds what GetRequestStream needs for each part; the stream itself is fetched through
        /// GetStream when the body is built.
        /// </summary>
        private class MultipartHelper
        {
            public string PartName { get; set; }
            public string Filename { get; set; }
            public Func<Stream> GetStream { get; set; }
            public string ContentType { get; set; }
        }
    }
}
