using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Drive.Feedback;
using PhoneHostRuntime;
using Xunit;

namespace Tests.DriveFeedback
{
    public class NPSSurveyTests
    {
        [Fact]
        public void Launch_OpensTheSurveyWithTheLicence()
        {
            HostRecords.Clear();
            new NPSSurvey { ProjectId = "drive-1", SourceId = "app", Release = "4.2", ApplicationName = "Drive" }.Launch("LIC-7");
            string record = HostRecords.All.Single();
            Assert.StartsWith("launcher: NPS survey drive-1", record);
            Assert.Contains("LicenseID=LIC-7", record);
        }

        [Fact]
        public void IsEnabled_OnlyWhenTheLastAnswerIsADayOld()
        {
            string file = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("PHONE_REGISTRY", file);
            try
            {
                long now = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
                long hour = 3600L * 1000;
                File.WriteAllText(file, "[Software\\OEM\\Nokia\\Feedback\\Results]\n"
                    + "\"recent\"=\"" + (now - 23 * hour).ToString(CultureInfo.InvariantCulture) + "\"\n"
                    + "\"old\"=\"" + (now - 25 * hour).ToString(CultureInfo.InvariantCulture) + "\"\n"
                    + "\"broken\"=\"yesterday\"\n");
                Assert.False(NPSSurvey.IsEnabled("recent"));
                Assert.True(NPSSurvey.IsEnabled("old"));
                Assert.True(NPSSurvey.IsEnabled("broken"));
                Assert.True(NPSSurvey.IsEnabled("never"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHONE_REGISTRY", null);
                File.Delete(file);
            }
        }
    }
}
