// Replaces Sterling's SterlingDefaultLogger: writes the engine's messages of at least its level to the debug
// output until detached.
using System.Diagnostics;

namespace Wintellect.Sterling
{
    public class SterlingDefaultLogger
    {
        private readonly SterlingLogLevel _minimumLevel;

        public SterlingDefaultLogger(SterlingLogLevel minimumLevel)
        {
            _minimumLevel = minimumLevel;
            lock (SterlingEngine.Loggers)
            {
                SterlingEngine.Loggers.Add(this);
            }
        }

        public void Detach()
        {
            lock (SterlingEngine.Loggers)
            {
                SterlingEngine.Loggers.Remove(this);
            }
        }

        internal void Write(SterlingLogLevel level, string message)
        {
            if (level >= _minimumLevel)
            {
                Debug.WriteLine("Sterling " + level + ": " + message);
            }
        }
    }
}
