/*
 * Performs an HTTP request over a raw TCP socket. When subscribed, the socket connects to the
 * URI's host and port and the request line and headers are sent. The response headers are then
 * read on the default scheduler into a SocketsHttpWebResponse, whose stream carries the body.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Logging;

namespace velneNex.Umbrella.Web.Sockets
{
	/// <summary>
	///   Http client, based on async <see cref="Socket" />
	/// </summary>
	public static class SocketsHttpWebRequest
	{
		private static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		public static IObservable<SocketsHttpWebResponse> Create(Uri uri, string method, WebHeaderCollection headers)
		{
			var dep = new DnsEndPoint(uri.Host, uri.Port);
			var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			
			socket.NoDelay = false;

			// Defer delays connecting until subscription. The request is sent as a side effect
			// once the socket connects, and reading moves to Schedulers.Default because
			// BuildResponse blocks on the stream.
			var connect = Observable.Defer(() => socket.AsConnected(dep))
				.Do(
					connectedSocket =>
					{
						SendRequest(uri, method, headers, connectedSocket);
					}
				).ObserveOn(Schedulers.Default);

			return connect
				.SelectMany(
					responseSocket => BuildResponse(uri, method, responseSocket)
				);
		}


		private static IObservable<SocketsHttpWebResponse> BuildResponse(Uri uri, string method, Socket socket)
		{
			var stream = new NetworkStream(socket);

			var lines = new List<string>();

			string ll;
			// The reader fills a 128-byte buffer, so it can read past the blank line into the
			// body.
			var read = 128;
			var tr = new StreamReader(stream, Encoding.UTF8, false, read);
			while (!string.IsNullOrEmpty(ll = tr.ReadLine())) // End of Headers
			{
				lines.Add(ll);
			}

			// Each header line counts its length plus CRLF, and the blank line adds 2, assuming
			// one byte per char; e.g. lines of 15 and 20 chars give 17+22+2 = 41. Restore then
			// pushes the bytes read beyond that back onto the stream.
			var headerLength = lines.Aggregate(0, (v, _) => v + _.Length + 2) + 2;

			stream.Restore(stream.TotalReadBytes - headerLength);

			return Observable.Return(
				new SocketsHttpWebResponse(uri, method, lines, stream),
				Schedulers.Default
			);
		}

		private static void SendRequest(Uri uri, string method, WebHeaderCollection headers, Socket socket)
		{
			using (var ms = new MemoryStream())
			{
				var utf8 = new UTF8Encoding(false);
				using (var tw = new StreamWriter(ms, utf8))
				{
					var path = uri.GetComponents(UriComponents.Path | UriComponents.Query, UriFormat.UriEscaped);

					// The path and query are sent escaped, as the request line.
					tw.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} {1} HTTP/1.1", method.ToUpperInvariant(), path));
					tw.WriteLine(string.Format(CultureInfo.InvariantCulture, "Host: {0}", uri.Host));

					// Connection: Close asks the server to end the connection after the response.
					tw.WriteLine(string.Format(CultureInfo.InvariantCulture, "Connection: Close"));

					foreach (var k in headers.AllKeys)
					{
						tw.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}: {1}", k, headers[k]));
					}
					tw.WriteLine(); // Mark the end of headers
				}

				{
					// The send is started without waiting for its completion; the socket stays
					// open to receive the response.
					var saea = new SocketAsyncEventArgs();
					var buffer = ms.ToArray();
					saea.SetBuffer(buffer, 0, buffer.Length);
					socket.SendAsync(saea);
				}
			}
		}
	}
}
