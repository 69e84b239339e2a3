using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace libnca
{
	public delegate void readerActionHandler(string f_content);
	public delegate void readerCanceledHandler();
	public delegate void readerStateChangedHandler(bool f_connected);

	/// <summary>
	/// Holds one streaming HTTP request to the NCA on hostname:port open: the response is read as it
	/// arrives and each piece read is raised as ActionEvent. Reaching the response raises
	/// StateChangedEvent(true), failing to reach it StateChangedEvent(false); the end of the request
	/// (the server closing the stream, an error, or stop) raises CanceledEvent.
	/// </summary>
	public class ChunkedHttpReaderImpl
	{
		private static readonly HttpClient _client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

		private readonly string _method;
		private readonly string _hostname;
		private readonly int _port;
		private readonly Dictionary<string, string> _headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private string _url;
		private string _content;
		private CancellationTokenSource _cancel;

		public event readerActionHandler ActionEvent;
		public event readerCanceledHandler CanceledEvent;
		public event readerStateChangedHandler StateChangedEvent;

		public ChunkedHttpReaderImpl(string f_name, string f_method, string f_hostname, int f_port)
		{
			_method = f_method;
			_hostname = f_hostname;
			_port = f_port;
		}

		public void setHeader(string f_name, string f_value)
		{
			_headers[f_name] = f_value;
		}

		public void setUrl(string f_url)
		{
			_url = f_url;
		}

		public void setContent(string f_content)
		{
			_content = f_content;
		}

		public bool isRunning()
		{
			return _cancel != null;
		}

		public void start()
		{
			if (_cancel != null)
			{
				return;
			}
			CancellationTokenSource cancel = new CancellationTokenSource();
			_cancel = cancel;
			HttpRequestMessage request = createRequest();
			Task.Run(() => run(request, cancel));
		}

		public void stop()
		{
			CancellationTokenSource cancel = _cancel;
			if (cancel != null)
			{
				cancel.Cancel();
			}
		}

		private HttpRequestMessage createRequest()
		{
			HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(_method), new Uri("http://" + _hostname + ":" + _port + _url));
			if (!string.IsNullOrEmpty(_content))
			{
				request.Content = new StringContent(_content, Encoding.UTF8);
			}
			foreach (KeyValuePair<string, string> header in _headers)
			{
				if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
				{
					request.Content.Headers.Remove(header.Key);
					request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}
			}
			return request;
		}

		private async Task run(HttpRequestMessage request, CancellationTokenSource cancel)
		{
			bool connected = false;
			try
			{
				using (request)
				using (HttpResponseMessage response = await _client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
				{
					response.EnsureSuccessStatusCode();
					connected = true;
					raiseStateChanged(true);
					using (Stream stream = await response.Content.ReadAsStreamAsync(cancel.Token))
					{
						Decoder decoder = Encoding.UTF8.GetDecoder();
						byte[] buffer = new byte[4096];
						char[] chars = new char[Encoding.UTF8.GetMaxCharCount(buffer.Length)];
						int read;
						while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, cancel.Token)) > 0)
						{
							int count = decoder.GetChars(buffer, 0, read, chars, 0);
							if (count > 0)
							{
								readerActionHandler action = ActionEvent;
								if (action != null)
								{
									action(new string(chars, 0, count));
								}
							}
						}
					}
				}
			}
			catch (OperationCanceledException)
			{
			}
			catch (HttpRequestException)
			{
			}
			catch (IOException)
			{
			}
			finally
			{
				_cancel = null;
				cancel.Dispose();
			}

			if (!connected)
			{
				raiseStateChanged(false);
			}
			readerCanceledHandler canceled = CanceledEvent;
			if (canceled != null)
			{
				canceled();
			}
		}

		private void raiseStateChanged(bool f_connected)
		{
			readerStateChangedHandler changed = StateChangedEvent;
			if (changed != null)
			{
				changed(f_connected);
			}
		}
	}
}
