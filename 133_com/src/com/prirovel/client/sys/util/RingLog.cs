/*
 * Keeps the last 32 messages in a ring buffer under lock(this); resetlog returns them oldest first
 * and starts a fresh buffer.
 */
using System;

namespace com.prirovel.client.sys.util
{
	public class RingLog : Log
	{
		private string[] slog = new string[MESSAGE_LIMIT];
		private const int MESSAGE_LIMIT = 32;

		private int next;
		private bool wrapped;
		private bool printStackTraces;

		public RingLog(bool printStackTraces)
		{
			this.printStackTraces = printStackTraces;
		}

		public virtual void log(string msg)
		{
			lock (this)
			{
				// next is where the following message goes; once wrapped it also points at the
				// oldest entry.
				slog[next++] = msg;
				if (next >= slog.Length)
				{
					next = 0;
					wrapped = true;
				}
			}
		}

		public virtual void log(string location, Exception t)
		{
			string msg = location + ": " + t;
			if (printStackTraces)
			{
				Console.Error.WriteLine(msg);
			}
			log(msg);
		}

		public virtual string[] resetlog()
		{
			string[] result;
			lock (this)
			{
				if (wrapped)
				{
					result = new string[slog.Length];
					// E.g. after 35 messages next is 3, so slots 3..31 come first, then 0..2.
					int bottom = slog.Length - next;
					Array.Copy(slog, next, result, 0, bottom);
					Array.Copy(slog, 0, result, bottom, next);
				}
				else
				{
					result = new string[next];
					Array.Copy(slog, 0, result, 0, next);
				}
				wrapped = false;
				next = 0;
				slog = new string[MESSAGE_LIMIT];
			}
			return result;
		}
	}
}
