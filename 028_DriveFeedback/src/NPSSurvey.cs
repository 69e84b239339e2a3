/*
 * Builds a survey configuration from the four settable properties plus a caller-supplied license
 * ID and passes it to the launcher. Separately, the static IsEnabled reads a stored timestamp from
 * the registry and allows a survey only if at least 24 hours have passed.
 */
using System;
using Nokia.NPS;
using Microsoft.Phone.Controls;
using RegistryRT;

namespace Drive.Feedback
{
    public class NPSSurvey
    {
        private const string FEEDBACK_RESULTS_REG_PATH = @"Software\OEM\Nokia\Feedback\Results";
        private const int FEEDBACK_TRESHOLD_HOURS = 24;

        public string ProjectId { get; set; }
        public string SourceId { get; set; }
        public string Release { get; set; }
        public string ApplicationName { get; set; }

        public void Launch(string licenseID)
        {
            NPSConfig lSurveyConfig = new NPSConfig(ProjectId) 
            {
                SourceId = SourceId,
                Release = Release,
                ApplicationName = ApplicationName,
                Style = NPSConfig.UIStyle.Landscape,
                SupportedOrientations = SupportedPageOrientation.PortraitOrLandscape,
                Memory = false,
                Environment = NPSConfig.NPSEnvironment.PROD,
                EmailOptIn = true,
                GenericName1 = "LicenseID", 
                GenericValue1 = licenseID
            };

            NPSLauncher.LaunchFeedback(lSurveyConfig);

        }

        public static bool IsEnabled(string projectId)
        {
            bool lRet = true;
            CRegistryRT lReg = new CRegistryRT();
            string lReadValue = lReg.GetRegistryValue(FEEDBACK_RESULTS_REG_PATH, projectId);

            // An empty read means no stored result, and an unparseable value is skipped too, so
            // both leave the survey enabled.
            if (lReadValue != "")
            {
                long lRegValue;
                if (long.TryParse(lReadValue, out lRegValue))
                {
                    // The value is taken as milliseconds since the Unix epoch; 86400000 gives 2
                    // January 1970.
                    TimeSpan lRegDate = TimeSpan.FromMilliseconds((double)lRegValue);
                    DateTime lTime = new DateTime(1970, 1, 1, 0, 0, 0) + lRegDate;

                    TimeSpan lDeltaTime = TimeSpan.FromHours(FEEDBACK_TRESHOLD_HOURS);
                    DateTime currentDate = DateTime.UtcNow;
                    DateTime deadLine = currentDate.Subtract(lDeltaTime);

                    // For example, a stored time of 10:00 with now 09:00 the next day gives a
                    // deadline of 09:00 the day before, so the result is false.
                    lRet = (lTime <= deadLine);
                }
            }

            return lRet;
        }
    }
}
