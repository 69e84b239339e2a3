// Stands in for the feedback-survey SDK's Nokia.NPS.NPSLauncher: the survey that would open is
// recorded for the host to print; nothing is sent.
using System;
using PhoneHostRuntime;

namespace Nokia.NPS
{
    public static class NPSLauncher
    {
        public static void LaunchFeedback(NPSConfig config)
        {
            if (config == null) throw new ArgumentNullException("config");
            if (string.IsNullOrEmpty(config.ProjectId)) throw new ArgumentException("The survey needs a project id.", "config");
            HostRecords.Add("launcher", "NPS survey " + config.ProjectId + " (" + config.ApplicationName + " " + config.Release + ", source " + config.SourceId
                + ", " + config.Environment + (string.IsNullOrEmpty(config.GenericName1) ? "" : ", " + config.GenericName1 + "=" + config.GenericValue1) + ")");
        }
    }
}
