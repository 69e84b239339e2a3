using System.Linq;
using GoogleAnalytics;
using RenraVel;
using Xunit;

namespace Tests.RenraVel
{
    public class RenraVelEngineTests
    {
        [Fact]
        public void TrackSendsTheEventNameAsActionAndTheNameAsLabel_AndNoValueAsZero()
        {
            RenraVelEngine.Instance.Track("family", "locate-child", ATTFM_WP8_GAEvents.locate_success.ToString(), null);
            Assert.Equal("event ec=family ea=locate_success el=locate-child ev=0", EasyTracker.GetTracker().Hits.Last());
            RenraVelEngine.Instance.Track("family", "history", "open", 7);
            Assert.Equal("event ec=family ea=open el=history ev=7", EasyTracker.GetTracker().Hits.Last());
        }

        [Fact]
        public void TrackPageViewSendsTheScreen()
        {
            RenraVelEngine.Instance.TrackPageView("MapPage");
            Assert.Equal("screenview cd=MapPage", EasyTracker.GetTracker().Hits.Last());
        }
    }
}
