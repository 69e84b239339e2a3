using System.IO;
using System.IO.IsolatedStorage;
using PhoneHost;
using Xunit;

namespace Tests.OnboardingTileScheduledTask
{
    public class ScheduledAgentTests
    {
        private const string GuidePath = "html/index.xml";

        private static string RunAgent(string guide)
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (store.FileExists(GuidePath)) store.DeleteFile(GuidePath);
                if (guide != null)
                {
                    store.CreateDirectory("html");
                    using (StreamWriter writer = new StreamWriter(store.CreateFile(GuidePath))) writer.Write(guide);
                }
            }
            try
            {
                Host host = new Host();
                host.Start("OnboardingTileScheduledTask");
                return host.Execute("agent ScheduledAgent");
            }
            finally
            {
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                    if (store.FileExists(GuidePath)) store.DeleteFile(GuidePath);
            }
        }

        [Fact]
        public void Agent_ShowsAGuideTopicOnThePrimaryTile()
        {
            string output = RunAgent("<guide><topics id=\"tips\"><topic title=\"Take a screenshot\" image=\"a.png\" target=\"/a.html\" priority=\"1\"/></topics></guide>");
            Assert.Contains("[tile] Update / FlipTileData", output);
            Assert.Contains("Take a screenshot", output);
        }

        [Fact]
        public void Agent_TakesOnlyTheFirstTopicGroupsCompleteTopics_AndNoGuideLeavesTheTiles()
        {
            string output = RunAgent("<guide><topics id=\"tips\">"
                + "<topic title=\"No image\" target=\"/b.html\"/><topic title=\"Pin a contact\" image=\"c.png\" target=\"/c.html\"/></topics>"
                + "<topics id=\"more\"><topic title=\"Other group\" image=\"d.png\" target=\"/d.html\"/></topics></guide>");
            Assert.Contains("Pin a contact", output);
            Assert.DoesNotContain("No image", output);
            Assert.DoesNotContain("Other group", output);

            Assert.DoesNotContain("[tile]", RunAgent(null));
        }
    }
}
