/*
 * Turns a socket's asynchronous receive into a blocking Stream. Buffers arriving from the socket
 * are queued under a lock and signalled through an auto-reset event. Read drains that queue,
 * waiting in one-second steps while it is empty. A buffer can be returned across several Reads,
 * with _alreadyRead marking progress in the head buffer. Restore pushes bytes back so a reader
 * that read too far can leave them for the next Read, and MaxLength caps the total bytes returned.
 * Write enqueues onto the same queue instead of sending.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Web.Sockets
{
	/// <summary>
	///   Adapt an asynchronous <see cref="Socket" /> to the API used by the BCL (e.g. StreamReader)
	/// </summary>
	internal class NetworkStream : Stream
	{
		private Queue<byte[]> _pendingBytes = new Queue<byte[]>();
		private AutoResetEvent _pendingEvent = new AutoResetEvent(false);
		/// <summary>
		/// Bytes already returned from the buffer at the head of the queue; reset to 0 when that
		/// buffer is dequeued.
		/// </summary>
		private int _alreadyRead;
		private bool _isDisposed;

		/// <summary>
		/// Cleared once the timeout elapses; from then on Read returns 0 as soon as the queue is
		/// empty instead of waiting.
		/// </summary>
		private bool _wait = true;

		private CompositeDisposable _subscriptions = new CompositeDisposable();

		private Exception _exception;

		private Socket _socket;

		private TimeSpan? _timeout;

		public NetworkStream(Socket socket, TimeSpan? timeout = null)
		{
			_socket = socket.DisposeWith(_subscriptions);
			_timeout = timeout;


			_socket.AsBufferReader(512)
				.Subscribe(
					buffer =>
					{
						lock (_pendingBytes)
						{
							_pendingBytes.Enqueue(buffer);
							_pendingEvent.Set();
						}
					},
					e =>
					{
						// The error is recorded even for a normal close, so Read reports end of
						// stream afterwards; only other errors are logged and wake a waiting Read
						// at once.
						_exception = e;

						if (e is SocketException)
						{
							var se = (SocketException)e;
							if (se.ErrorCode == 995)
							{
								// Normal closing
								return;
							}
						}
						this.Log().Error(e);
						_pendingEvent.Set();
					}
				)
				.DisposeWith(_subscriptions);
		}

		/// <summary>
		/// Marks the stream disposed so Read's loop stops, then releases the event and the
		/// subscriptions.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			_isDisposed = true;
			base.Dispose(disposing);

			_pendingEvent.Dispose();
			_subscriptions.Dispose();
		}

		public Exception Exception { get { return _exception; } }

		internal void Restore(int length)
		{
			// The read position moves back by length bytes. If they all lie in the head buffer's
			// consumed part, only the offset changes; e.g. _alreadyRead 100 and length 30 leave
			// 70.
			if (length <= _alreadyRead)
			{
				_alreadyRead -= length;
			}
			else
			{
				lock (_pendingBytes)
				{
					// Otherwise the queue is rebuilt in order: the last length bytes of
					// LastReadBuffer, then the head buffer minus its consumed part, then the rest.
					// The next Read therefore starts with the restored bytes.
					var remaining = _pendingBytes.ToArray();
					_pendingBytes.Clear();
					_pendingBytes.Enqueue(LastReadBuffer.Skip(LastReadBuffer.Length - length).ToArray());
					for (var i = 0; i < remaining.Length; i++)
					{
						_pendingBytes.Enqueue(i == 0 ? remaining[i].Skip(_alreadyRead).ToArray() : remaining[i]);
					}
					_alreadyRead = 0;
					_pendingEvent.Set();
				}
			}
			if (length < 0)
			{
				throw new Exception("TODO: Restore more data");
			}
		}

		public byte[] LastReadBuffer { get; private set; }

		public int? MaxLength { get; set; }

		public int TotalReadBytes { get; set; }

		public override bool CanRead { get { return true; } }
		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return true; } }

		public override void Flush() { }

		public override long Length { get { return long.MaxValue; } }

		public override long Position
		{
			get { throw new NotSupportedException(); }
			set { throw new NotSupportedException(); }
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			var lastCheckTime = DateTime.Now;
			do
			{
				if (_exception != null)
				{
					return 0;
				}
				
				// Once the running total reaches MaxLength, which the response sets from
				// Content-Length, Read reports end of stream.
				if (MaxLength != null && TotalReadBytes >= MaxLength)
				{
					return 0;
				}

				if (_pendingBytes.Count != 0)
				{
					var readBytes = new List<byte>();
					while (true)
					{
						if (_exception != null)
						{
							throw _exception;
						}

						lock (_pendingBytes)
						{
							if (_pendingBytes.Count <= 0)
							{
								break;
							}

							var pending = _pendingBytes.Peek();
							// Whole buffers are taken while they fit in count. The first one that
							// does not fit is split to fill count exactly. E.g. count 100, 80
							// already gathered and 50 unread in the head buffer: 20 are taken and
							// _alreadyRead grows by 20.
							if (readBytes.Count + (pending.Length - _alreadyRead) <= count)
							{
								pending = _pendingBytes.Dequeue();
								readBytes.AddRange(pending.Skip(_alreadyRead));
								_alreadyRead = 0;
							}
							else
							{
								var countdown = count - readBytes.Count;
								readBytes.AddRange(pending.Skip(_alreadyRead).Take(countdown));
								_alreadyRead += countdown;

								break; // Enough data
							}
						}
					}

					var returnValue = readBytes.ToArray();
					
					System.Buffer.BlockCopy(returnValue, 0, buffer, offset, returnValue.Length);
					TotalReadBytes += readBytes.Count;
					this.LastReadBuffer = returnValue;
					return returnValue.Length;
				}
				else
				{
					if (_wait)
					{
						// Waits at most one second for a new buffer, then loops to recheck errors,
						// limits and timeout.
						_pendingEvent.WaitOne(1000);
					}
					else
					{
						return 0;
					}
				}

				// The timeout is measured from the start of this Read call; once exceeded, this
				// and later Reads stop waiting on an empty queue.
				if (_timeout != null)
				{
					var now = DateTime.Now;
					if (now - lastCheckTime > _timeout)
					{
						_wait = false;
					}
				}
			} while (!_isDisposed);

			return 0;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			lock (_pendingBytes)
			{
				// A whole buffer is queued as the caller's own array, and a slice is copied.
				if (offset == 0 && buffer.Length == count)
				{
					_pendingBytes.Enqueue(buffer);
				}
				else
				{
					_pendingBytes.Enqueue(buffer.Skip(offset).Take(count).ToArray());
				}

				_pendingEvent.Set();
			}
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new InvalidOperationException();
		}

		public override void SetLength(long value)
		{
			throw new InvalidOperationException();
		}
	}
}
