using System;
using System.IO;
using com.prirovel.client.sys;
using org.luaj.vm;

namespace com.prirovel.client.debug
{
	/// <summary>
	/// Output stream that hands the buffered bytes to the lua print function on the schedule.
	/// Output written before initialization is kept in a growing buffer.
	/// </summary>
	public class LuaPrintOutputStream : Stream, Callback
	{
		private const int DEFAULT_BUFFER_SIZE = 512;

		private Schedule sched;
		private LuaState vm;
		private int offset;
		private byte[] buf = new byte[DEFAULT_BUFFER_SIZE];

		/// <summary>
		/// A single shared instance; sout writes into it, and init binds it to the schedule and the
		/// VM.
		/// </summary>
		private static readonly LuaPrintOutputStream instance = new LuaPrintOutputStream();
		public static readonly StreamWriter sout = new StreamWriter(instance);

		/// <summary>
		/// Locks on the type. Once both are bound, the text buffered so far is flushed through the
		/// schedule.
		/// </summary>
		public static void init(Schedule sched, LuaState vm)
		{
			lock (typeof(LuaPrintOutputStream))
			{
				instance._init(sched, vm);
			}
		}

		private LuaPrintOutputStream()
		{
		}

		private void _init(Schedule sched, LuaState vm)
		{
			this.sched = sched;
			this.vm = vm;
			Flush();
		}

		public void WriteByte(int b)
		{
			lock (this)
			{
				// A newline flushes the text before it, so the newline byte starts the next chunk.
				if (b == '\n' || offset >= buf.Length)
				{
					Flush();
				}
				buf[offset++] = (byte) (b & 0xff);
			}
		}

		public override void WriteByte(byte b)
		{
			WriteByte((int) b);
		}

		public override void Write(byte[] b, int off, int len)
		{
			int end = off + len;
			int start = off;
			int index;
			// Copies the text between newlines; each newline byte goes through WriteByte, which
			// flushes the text before it.
			for (; (index = indexOf(b, start, end, (byte) '\n')) != -1; start = index + 1)
			{
				line(b, start, index);
				WriteByte(b[index]);
			}
			line(b, start, end);
		}

		public override void Flush()
		{
			// Until init sets both, nothing is queued and a full buffer doubles instead, keeping all
			// text: 512, then 1024, then 2048 bytes.
			if (vm != null && sched != null)
			{
				LString s = LString.newStringCopy(buf, 0, offset);
				sched.queue(this, new object[] { s });
				offset = 0;
				// After a flush, a buffer that grew before init shrinks back to 512 bytes.
				if (buf.Length > DEFAULT_BUFFER_SIZE)
				{
					buf = new byte[DEFAULT_BUFFER_SIZE];
				}
			}
			else if (offset >= buf.Length)
			{
				byte[] grown = new byte[buf.Length * 2];
				Array.Copy(buf, 0, grown, 0, offset);
				buf = grown;
			}
		}

		/// <summary>
		/// Runs from the schedule and calls the Lua global print with the queued string.
		/// </summary>
		public virtual void call(object[] args)
		{
			vm.getglobal("print");
			vm.pushlstring((LString) args[0]);
			vm.call(1, 0);
		}

		private void line(byte[] b, int start, int end)
		{
			int remaining = end - start;
			while (remaining > 0)
			{
				// Copies only what fits; a full buffer is flushed and the loop continues with the
				// rest.
				int n = Math.Min(remaining, buf.Length - offset);
				Array.Copy(b, start, buf, offset, n);
				offset += n;
				start += n;
				remaining -= n;
				if (offset == buf.Length)
				{
					Flush();
				}
			}
		}

		private int indexOf(byte[] b, int start, int limit, byte v)
		{
			for (int i = start; i < limit; i++)
			{
				if (b[i] == v)
				{
					return i;
				}
			}
			return -1;
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			return 0;
		}

		public override void SetLength(long value)
		{
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			return 0;
		}

		public override bool CanRead
		{
			get { return false; }
		}

		public override bool CanSeek
		{
			get { return false; }
		}

		public override bool CanWrite
		{
			get { return true; }
		}

		public override long Length
		{
			get { return 0; }
		}

		public override long Position
		{
			get { return 0; }
			set { }
		}
	}
}
