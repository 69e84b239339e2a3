using System;

namespace velneNex.Umbrella.Logging
{
	/// <summary>
	/// Writes entries of one source to the registered loggers. A Format method formats its text
	/// with the arguments when there are any.
	/// </summary>
	public interface ILog
	{
		bool IsDebugEnabled { get; }

		void Debug(object message);
		void Debug(object message, Exception exception);
		void DebugFormat(object format, params object[] args);
		void Info(object message);
		void InfoFormat(object format, params object[] args);
		void Warn(object message);
		void Warn(object message, Exception exception);
		void WarnFormat(object format, params object[] args);
		void Error(object message);
		void Error(object message, Exception exception);
		void ErrorFormat(object format, params object[] args);
	}
}
