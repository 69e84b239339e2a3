using System.Collections.Generic;

namespace velneNex.Umbrella.Logging.Default
{
	/// <summary>
	/// Keeps the registered loggers; the last repository created is the one LogManager writes to.
	/// </summary>
	public class DefaultLoggerRepository : ILoggerRepository
	{
		private readonly List<ILogger> _loggers = new List<ILogger>();

		public DefaultLoggerRepository()
		{
			LogManager.Repository = this;
		}

		public void Register(ILogger logger)
		{
			lock (_loggers)
			{
				_loggers.Add(logger);
			}
			LogManager.RefreshLogLevel();
		}

		public ILogger[] Loggers
		{
			get
			{
				lock (_loggers)
				{
					return _loggers.ToArray();
				}
			}
		}
	}
}
