/*
 * Base class for readers that consume a chunked HTTP response through a ChunkedHttpReaderImpl. The
 * constructor creates the implementation and subscribes to its action, canceled and state-changed
 * events, routing each to a virtual hook that derived classes override. Derived classes add
 * headers, then call readerStart, which sets URL, body and per-request headers before starting the
 * request.
 */
using System.ServiceModel;
using System.Net;

namespace libnca
{
	public class ChunkedHttpReader
	{
		private enum ChunkedReaderState :int
		{
			eReaderStateNone = 0,
			eReaderStateHttpResponse = 1,
			eReaderStateChunkResponse = 2,
		};

		protected string _derived_class_name;

		protected ChunkedHttpReaderImpl _chunkedHttpReaderImpl;

		protected ChunkedHttpReader(
			string derived_name,
			string f_method,
			string f_hostname,
			int f_port)
		{
			_chunkedHttpReaderImpl = new ChunkedHttpReaderImpl(derived_name, f_method,f_hostname,f_port);
			_chunkedHttpReaderImpl.ActionEvent += new readerActionHandler(_readerAction);
			_chunkedHttpReaderImpl.CanceledEvent += new readerCanceledHandler(_readerCanceled);
			_chunkedHttpReaderImpl.StateChangedEvent += new readerStateChangedHandler(_readerStateChanged);
		}

		private delegate void ChunkedReaderStateChangeHandler(bool f_connected);

		protected void addHeader(
			string f_name,
			string f_value)
		{
			_chunkedHttpReaderImpl.setHeader(f_name, f_value);
		}
		
		protected void readerStart(string f_url,NCAServer f_nca)
	    {
			// Starts the request with a null body.
			readerStart(f_url, null,f_nca);
	    }


		protected void readerStart (
			string f_url,
			string f_content,
			NCAServer f_nca)
		{
			_chunkedHttpReaderImpl.setUrl(f_url);
			_chunkedHttpReaderImpl.setContent(f_content);
			_chunkedHttpReaderImpl.setHeader("User-Agent", "nca_oba");
			if (f_nca != null)
			{
				// Signs the URL path as passed; with no NCAServer the request is sent without an
				// Authorization header.
				string auth = f_nca.sign(f_url);
				_chunkedHttpReaderImpl.setHeader("Authorization", auth);
				
			}
			_chunkedHttpReaderImpl.start();
		}

		protected void cancelReader()
		{
			_chunkedHttpReaderImpl.stop();
		}

		protected bool isRunning()
		{
			return _chunkedHttpReaderImpl.isRunning();
		}

		/// <summary>
		/// The three hooks do nothing here, so events are ignored unless a derived class overrides
		/// them.
		/// </summary>
		protected virtual void _readerAction(string f_content)
		{
		}

		protected virtual void _readerCanceled()
		{
		}

		protected virtual void _readerStateChanged(bool f_connected)
		{
		}
	}
}
