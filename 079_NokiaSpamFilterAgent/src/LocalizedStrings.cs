using Nokia.SpamFilter.Agent.Resources;

namespace Nokia.SpamFilter.Agent
{
    /// <summary>
    /// Provides access to string resources.
    /// </summary>
    public class LocalizedStrings
    {
        /// <summary>
        /// One resource instance is shared by every LocalizedStrings object, so bindings all read
        /// the same texts.
        /// </summary>
        private static AppResource _localizedResources = new AppResource();

        public AppResource LocalizedResources { get { return _localizedResources; } }
    }
}
