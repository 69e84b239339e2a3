using System;
using System.IO;
using System.Linq;

namespace velneNex.Umbrella.Services.BackgroundTransfer.Utils
{
	public static class StreamUtils
	{
		/// <summary>
		/// One read-only stream that reads the given streams one after the other; disposing it
		/// disposes them all.
		/// </summary>
		public static Stream ToStream(params Stream[] streams)
		{
			return new ConcatenatedStream(streams);
		}

		private sealed class ConcatenatedStream : Stream
		{
			private readonly Stream[] _streams;
			private int _current;
			private long _position;

			public ConcatenatedStream(Stream[] streams)
			{
				_streams = streams;
			}

			public override int Read(byte[] buffer, int offset, int count)
			{
				while (_current < _streams.Length)
				{
					var read = _streams[_current].Read(buffer, offset, count);
					if (read > 0)
					{
						_position += read;
						return read;
					}
					_current++;
				}
				return 0;
			}

			public override bool CanRead { get { return true; } }
			public override bool CanSeek { get { return false; } }
			public override bool CanWrite { get { return false; } }
			public override long Length { get { return _streams.Sum(s => s.Length); } }

			public override long Position
			{
				get { return _position; }
				set { throw new NotSupportedException(); }
			}

			public override void Flush()
			{
			}

			public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
			public override void SetLength(long value) { throw new NotSupportedException(); }
			public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }

			protected override void Dispose(bool disposing)
			{
				if (disposing)
				{
					foreach (var stream in _streams)
					{
						stream.Dispose();
					}
				}
				base.Dispose(disposing);
			}
		}
	}
}
