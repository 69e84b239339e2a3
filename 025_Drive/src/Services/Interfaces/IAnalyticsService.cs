/*
 * Contract for an analytics sink. It has a lifecycle (Start, Stop, Activate, Deactivate), a
 * read-only consent flag and a settable logging switch.
 */
using System.Collections.Generic;

namespace Drive.Services.Interfaces
{
    public interface IAnalyticsService
    {
        bool HasCentralizedConsent { get; }
        bool LoggingEnabled { get; set; }

        void Start();
        void Stop();
        void Activate();
        void Deactivate();

        void LogEvent(string eventName);
        /// <summary>
        /// The three overloads log a bare event name, one name-value pair, or a dictionary of
        /// pairs.
        /// </summary>
        void LogEvent(string eventName, string parameterName, string parameterValue);
        void LogEvent(string eventName, Dictionary<string, string> parameters);
    }
}
