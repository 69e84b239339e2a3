// Stands in for the feedback-survey SDK's Nokia.NPS.NPSConfig: the settings of one survey.
using Microsoft.Phone.Controls;

namespace Nokia.NPS
{
    public class NPSConfig
    {
        public enum UIStyle
        {
            Landscape
        }

        public enum NPSEnvironment
        {
            PROD
        }

        public NPSConfig(string projectId)
        {
            ProjectId = projectId;
        }

        public string ProjectId { get; private set; }
        public string SourceId { get; set; }
        public string Release { get; set; }
        public string ApplicationName { get; set; }
        public UIStyle Style { get; set; }
        public SupportedPageOrientation SupportedOrientations { get; set; }
        public bool Memory { get; set; }
        public NPSEnvironment Environment { get; set; }
        public bool EmailOptIn { get; set; }
        public string GenericName1 { get; set; }
        public string GenericValue1 { get; set; }
    }
}
