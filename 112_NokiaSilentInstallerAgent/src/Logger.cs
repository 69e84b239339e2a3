/*
 * Appends time-stamped lines to a dated log file in a fixed shared-data folder, through one lazily
 * created instance. The writer opens on the first write and stays open until Dispose. Failures to
 * open or close are swallowed, and logging then does nothing.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Nokia.SilentInstaller.Agent
{
	public sealed class Logger : IDisposable
	{
		private const string LogDir = @"C:\Data\SharedData\Oem\Public\Nokia\SIAgent";
		private const string LogFile = "siagent.log";
		private static Logger _instance;
		private FileStream _fileStream;
		private StreamWriter _streamWriter;

		private Logger()
		{
		}

		~Logger()
		{
			Dispose(false);
		}

		public static Logger Instance
		{
			get
			{
				return _instance ?? (_instance = new Logger());
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Calls to this method are dropped from builds without the DEBUG symbol, so only debug
		/// builds log.
		/// </summary>
		[Conditional("DEBUG")]
		public void WriteToLog(string message)
		{
			StreamWriter writer = GetWriter();

			// Null means the file could not be opened, so the message is lost.
			if (writer == null)
			{
				return;
			}

			var log = new Log(message);
			writer.WriteLine(string.Format("{0}\t{1}", log.LogTime, log.Message));
		}

		/// <summary>
		/// With disposing false, as from the finalizer, nothing is released.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					if (_streamWriter != null)
					{
						_streamWriter.Dispose();
						_streamWriter = null;
					}

					if (_fileStream != null)
					{
						_fileStream.Dispose();
						_fileStream = null;
					}
				}
				catch (Exception)
				{
					// suppress exception
				}
			}
		}

		private StreamWriter GetWriter()
		{
			if (_streamWriter == null)
			{
				try
				{
					FileMode fileMode = FileMode.Append;

					if (!Directory.Exists(LogDir))
					{
						Directory.CreateDirectory(LogDir);
						fileMode = FileMode.OpenOrCreate;
					}

					// The date comes from the first write, so a writer kept open past midnight
					// goes on using that day's file.
					string file = string.Format("{0}/{1:yyyy-MM-dd}_{2}", LogDir, DateTime.Now, LogFile);

					_fileStream = new FileStream(file, fileMode, FileAccess.Write, FileShare.ReadWrite);
					_streamWriter = new StreamWriter(_fileStream) { AutoFlush = true };
				}
				catch (Exception)
				{
					// suppress exception
				}
			}

			return _streamWriter;
		}
	}
}
