using System.Collections.Generic;
using Nokia.CreativeStudio.FiltersPipeline;
using Nokia.CreativeStudio.Model.Contracts;

namespace Nokia.CreativeStudio.Model
{
    /// <summary>
    /// Class that is for singleton initialization. This class doesn't implement anything (in comparison to NAC class),
    /// and should be used as backup in case when the analytics service won't initialize.
    /// </summary>
    public class EmptyNAC : INac
    {
        public void Start()
        {
        }

        public void Activate()
        {
        }

        public void Deactivate()
        {
        }

        public void Stop()
        {
        }

        public void LogUserActivity(string screenName, string eventIdentifier, Dictionary<string, object> parameters = null)
        {
        }

        public void LogPrimaryData(string screenName, string eventIdentifier, Dictionary<string, object> parameters = null)
        {
        }

        public void LogSaveActionToNac(string description, string mode, IEditingContext contex)
        {
        }
    }
}
