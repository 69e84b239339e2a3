using System;
using System.Collections.Concurrent;
using System.IO.IsolatedStorage;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Platform;
using Reporting.Report;
using Xunit;

namespace Tests.ReportingReport
{
    [Collection("PhoneHost")]
    public class ReporterTests : IDisposable
    {
        private readonly IsolatedStorageSettings prefs = IsolatedStorageSettings.ApplicationSettings;

        public ReporterTests()
        {
            DispatcherLoop.Current.AttachToCurrentThread();
            PropertiesManager.Instance = null;
            new PropertiesManager(new ResourceDictionary { { "ReportingPath", "hlog" } }, prefs);
            // No batch left from an earlier run is waiting to be sent.
            prefs.Remove("ReportingSubmissionQueue");
            BaseReporter.deleteReports(BaseReporter.getReportNames());
        }

        public void Dispose()
        {
            BaseReporter.deleteReports(BaseReporter.getReportNames());
            PropertiesManager.Instance = null;
        }

        [Fact]
        public void Reports_AreKeptPerList_AndFlushedToTheSettings()
        {
            BaseReporter.reportNavigate(null, "Stations");
            BaseReporter.reportWebLink("http://a|b\r\nc");
            RadioReporter.reportFavorite(true, "Jazz", "from list");
            RadioReporter.reportTrack("http://jazz", "Jazz", "Song", "Band", "200000", "50000", 1000, 180000);
            BaseReporter.flushReports();

            Assert.Matches(@"^CL\|\d+000\|\|Stations$", (string)prefs[BaseReporter.NAME_NAV]);
            Assert.Equal("EX|http://a b  c|FA|add|Jazz|from list", prefs[BaseReporter.NAME_OTHER]);
            // The time heard is capped by what is left of the track: 200000 - 50000 ms.
            Assert.Equal("SO|1000|Song|Band|http://jazz|Jazz|150", prefs[RadioReporter.NAME_LISTEN]);
        }

        [Fact]
        public void ATrackWithNoLength_ReportsTheTimeHeard()
        {
            RadioReporter.reportTrack("http://jazz", "Jazz", "Song", "Band", "", "0", 1000, 65400);
            BaseReporter.flushReports();

            Assert.Equal("SO|1000|Song|Band|http://jazz|Jazz|65", prefs[RadioReporter.NAME_LISTEN]);
        }

        [Fact]
        public void RestoredReports_AreContinued()
        {
            prefs[RadioReporter.NAME_LISTEN] = "LI|5|Jazz|65";
            BaseReporter.restoreReports(new[] { RadioReporter.NAME_LISTEN });
            RadioReporter.reportStation("Rock", 9, 65400);
            BaseReporter.flushReports();

            Assert.Equal("LI|5|Jazz|65|LI|9|Rock|65", prefs[RadioReporter.NAME_LISTEN]);
        }

        [Fact]
        public async Task AFullBatch_IsSentAsRequestHeaders()
        {
            var sent = new BlockingCollection<HttpListenerRequest>();
            using (var server = new LocalServer(ctx => { sent.Add(ctx.Request); ctx.Response.Close(); }))
            {
                global::Platform.Platform.RadioServerUrl = server.Url;
                string first = new string('a', 2500);
                BaseReporter.reportWebLink(first);
                RadioReporter.reportStation("Rock", 9, 65400);
                // Over the size limit: the lists so far go out as one batch, this entry starts the next.
                BaseReporter.reportWebLink(first + "b");

                HttpListenerRequest request;
                Assert.True(sent.TryTake(out request, 10000));
                Assert.Equal("/hlog", request.RawUrl);
                Assert.Equal("EX|" + first, request.Headers[BaseReporter.NAME_OTHER]);
                Assert.Equal("LI|9|Rock|65", request.Headers[RadioReporter.NAME_LISTEN]);
                Assert.Null(request.Headers[BaseReporter.NAME_NAV]);

                // Once sent, the saved queue is removed.
                for (int i = 0; i < 50 && prefs.Contains("ReportingSubmissionQueue"); i++) await Task.Delay(100);
                Assert.False(prefs.Contains("ReportingSubmissionQueue"));
            }
        }

        [Fact]
        public void ReportStrings_LeaveOutMissingFields()
        {
            Assert.Equal("ER|x||7", BaseReporter.formatReportString("ER", 0, "x", null, 5, 7L, null, null));
            Assert.Equal("WR|12|a b", BaseReporter.formatReportString("WR", 12, "a|b", null, null, null, null, null));
        }

    }
}
