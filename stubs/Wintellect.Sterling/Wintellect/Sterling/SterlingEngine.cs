// Replaces Sterling's SterlingEngine: activates the databases registered through SterlingDatabase and logs
// their work to the attached loggers.
using System;
using System.Collections.Generic;

namespace Wintellect.Sterling
{
    public sealed class SterlingEngine : IDisposable
    {
        internal static readonly List<SterlingDefaultLogger> Loggers = new List<SterlingDefaultLogger>();
        private readonly SterlingDatabase _database = new SterlingDatabase();

        public ISterlingDatabase SterlingDatabase
        {
            get
            {
                if (!_database.IsActive)
                {
                    throw new InvalidOperationException("The Sterling engine is not activated.");
                }
                return _database;
            }
        }

        public void Activate()
        {
            _database.IsActive = true;
        }

        public void Dispose()
        {
            _database.IsActive = false;
        }

        internal static void Log(SterlingLogLevel level, string message)
        {
            lock (Loggers)
            {
                foreach (var logger in Loggers)
                {
                    logger.Write(level, message);
                }
            }
        }
    }
}
