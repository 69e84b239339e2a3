/*
 * Builds a WebResponse from the header lines read off a NetworkStream, which then serves as the
 * body stream. The constructor parses the status line, throws for status 400 and above, and fills
 * the header collection. When Content-Length is present, it caps the stream so reads stop at the
 * end of the body.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Logging;

namespace velneNex.Umbrella.Web.Sockets
{
	/// <summary>
	///   An http response based on a <see cref="NetworkStream" />
	/// </summary>
	public sealed class SocketsHttpWebResponse : WebResponse
	{
		private NetworkStream _stream;
		private HttpStatusCode _statusCode;
		private string _statusDescription;
		private Uri _responseUri;
		private WebHeaderCollection _headers;
		private string _method;

		internal SocketsHttpWebResponse(Uri uri, string method, List<string> lines, NetworkStream stream)
		{
			if (stream.Exception != null)
			{
				throw stream.Exception;
			}

			_responseUri = uri;
			_stream = stream;
			_method = method;

			_headers = new WebHeaderCollection();
			// Splitting into at most three parts keeps a description with spaces whole; e.g.
			// "HTTP/1.1 404 Not Found" gives 404 and "Not Found".
			var statusLine = lines[0].Split(new[] { ' ' }, 3);
			_statusCode = (HttpStatusCode)int.Parse(statusLine[1], CultureInfo.InvariantCulture);
			_statusDescription = statusLine[2];

			if (_statusCode >= HttpStatusCode.BadRequest)
			{
				throw new WebException(string.Format(CultureInfo.InvariantCulture, "The server returned {0}", _statusDescription));
			}

			// Each line. Except the first one, which is the status line
			foreach (var line in lines.Skip(1))
			{
				// Do not use split (as value can contin ':'
				var firstIndex = line.IndexOf(':');
				// Splitting at the first colon keeps any colons inside values; a repeated header
				// name keeps its last value.
				_headers[line.Substring(0, firstIndex).Trim()] = line.Substring(firstIndex + 1).Trim();
			}

			var cl = this.ContentLength;
			// MaxLength is compared with the stream's running TotalReadBytes, so it is set to the
			// count read so far plus the body length; e.g. 128 read and Content-Length 500 give
			// 628.
			if (this.ContentLength != -1)
			{
				// Limits the read bytes
				stream.MaxLength = (int)(stream.TotalReadBytes + cl);
			}

			if (this.Log().IsDebugEnabled)
			{
				this.Log().DebugFormat("Received headers from {0} ({1})", this.ResponseUri, lines[0]);
			}
		}

		public override WebHeaderCollection Headers { get { return _headers; } }

		public string Method { get { return _method; } }

		public HttpStatusCode StatusCode { get { return _statusCode; } }

		public string StatusDescription { get { return _statusDescription; } }

		public override Stream GetResponseStream()
		{
			// A receive error recorded by the stream is rethrown here instead of surfacing as an
			// empty read.
			if (_stream.Exception != null)
			{
				throw _stream.Exception;
			}
			return _stream;
		}
		
		public override Uri ResponseUri { get { return _responseUri; } }

		public override long ContentLength
		{
			get
			{
				int cl;
				// A missing or non-numeric header yields -1, the value the constructor checks to
				// leave the stream unlimited.
				if (!int.TryParse(this.Headers["Content-Length"], out cl))
				{
					return -1;
				}
				return cl;
			}
		}
		public override string ContentType { get { return this.Headers["Content-Type"]; } }
	}
}
