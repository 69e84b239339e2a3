using System.Collections.Generic;

namespace Nokia.CreativeStudio.Model.Contracts
{
    /// <summary>
    /// Implemented by NAC and by EmptyNAC, which does nothing.
    /// </summary>
    public interface INac
    {
        void Start();
        void Activate();
        void Deactivate();
        void Stop();
        /// <param name="screenName">Name of the page shown in NAC (will be displayed in all actions)</param>
        /// <param name="eventIdentifier">Name of the event</param>
        /// <param name="parameters">Custom parameters list</param>
        void LogUserActivity(string screenName, string eventIdentifier, Dictionary<string, object> parameters = null);
        /// <summary>
        /// Logs one save event with the adjustments taken from the context.
        /// </summary>
        void LogSaveActionToNac(string description,string mode, IEditingContext context);
        /// <param name="screenName">Name of the page shown in NAC (will be displayed in all actions)</param>
        /// <param name="eventIdentifier">Name of the event</param>
        /// <param name="parameters">Custom parameters. If null, no custom parameters are sent.</param>
        void LogPrimaryData(string screenName, string eventIdentifier, Dictionary<string, object> parameters = null);
    }
}
