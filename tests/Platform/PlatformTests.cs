using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Phone.Info;
using Platform;
using Xunit;

namespace Tests.Platform
{
    public class PlatformTests : IDisposable
    {
        private readonly ResourceDictionary resources = new ResourceDictionary();
        private readonly IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

        public PlatformTests()
        {
            DispatcherLoop.Current.AttachToCurrentThread();
            settings.Remove("MSPOTID");
            settings.Remove("carrier_name");
            PropertiesManager.Instance = null;
            new PropertiesManager(resources, settings);
        }

        public void Dispose()
        {
            settings.Remove("MSPOTID");
            settings.Remove("carrier_name");
            PropertiesManager.Instance = null;
        }

        [Fact]
        public void Properties_ASavedSettingOverridesTheResourceDefault()
        {
            resources["carrier_name"] = "Default Carrier";
            Assert.Equal("Default Carrier", PropertiesManager.GetProperty("carrier_name"));

            PropertiesManager.SetProperty("carrier_name", "Saved Carrier");
            Assert.Equal("Saved Carrier", PropertiesManager.GetProperty("carrier_name"));

            // Removing drops the setting only; the resource default is read again.
            Assert.True(PropertiesManager.Instance.Remove("carrier_name"));
            Assert.Equal("Default Carrier", PropertiesManager.GetProperty("carrier_name"));
            Assert.Equal(string.Empty, PropertiesManager.GetProperty("no_such_key"));
        }

        [Fact]
        public void Properties_AResourceDefaultIsReadFromAnotherThreadToo()
        {
            resources["carrier_name"] = "Default Carrier";
            Task<object> read = Task.Run(() => PropertiesManager.GetProperty("carrier_name"));
            while (!read.IsCompleted)
            {
                DispatcherLoop.Current.Pump();
                Thread.Sleep(10);
            }
            Assert.Equal("Default Carrier", read.Result);
        }

        [Fact]
        public void SetURLs_ReadsTheServerUrlsFromTheProperties()
        {
            resources["radio_server_url"] = "http://radio.example";
            resources["content_server_url"] = "http://content.example";
            resources["PersonalRadioUrl"] = "http://personal.example";
            global::Platform.Platform.setURLs();

            Assert.Equal("http://radio.example", global::Platform.Platform.RadioServerUrl);
            Assert.Equal("http://content.example", global::Platform.Platform.ContentServerUrl);
            Assert.Equal("http://personal.example", global::Platform.Platform.PersonalServerUrl);
        }

        [Fact]
        public void MiroViaID_IsNullUntilSaved_AndNullNeverClearsIt()
        {
            Assert.Null(global::Platform.Platform.MiroViaID);
            global::Platform.Platform.MiroViaID = "user-42";
            global::Platform.Platform.MiroViaID = null;
            Assert.Equal("user-42", global::Platform.Platform.MiroViaID);
        }

        [Theory]
        [InlineData("HTTP://radio/x", global::Platform.Platform.UriType.HTTP, "radio/x")]
        [InlineData("file://song.mp3", global::Platform.Platform.UriType.FILE, "song.mp3")]
        [InlineData("settings://wifi", global::Platform.Platform.UriType.SETTINGS, "wifi")]
        [InlineData("fm://101.1", global::Platform.Platform.UriType.FMTUNER, "101.1")]
        [InlineData("ftp://x", global::Platform.Platform.UriType.NONE, null)]
        [InlineData("", global::Platform.Platform.UriType.NONE, null)]
        public void UriType_IsTakenFromThePrefix(string uri, global::Platform.Platform.UriType type, string value)
        {
            Assert.Equal(type, global::Platform.Platform.GetUriType(uri));
            if (value != null)
            {
                Assert.Equal(value, global::Platform.Platform.GetValueFromURI(uri, uri.Substring(0, uri.IndexOf("//") + 2)));
            }
        }

        [Fact]
        public async Task WebApi_GetsTheResponseWithThePhonesHeaders()
        {
            global::Platform.Platform.MiroViaID = "user-42";
            var requests = new BlockingCollection<HttpListenerRequest>();
            using (var server = new LocalServer(ctx => { requests.Add(ctx.Request); Reply(ctx, 200, "<ok/>"); }))
            {
                var api = new TestApi();
                api.AddHeader("X_MIROVIA_HLOG_NAV", "CL|1");
                api.Get(server.Url);

                Assert.Equal("<ok/>", await api.Response.Task.WaitAsync(TimeSpan.FromSeconds(10)));
                HttpListenerRequest request = requests.Take();
                Assert.Equal("/?q=1", request.RawUrl);
                Assert.Equal("user-42", request.Headers["X_MIROVIA_ID"]);
                Assert.Equal(DeviceStatus.DeviceName, request.Headers["X_MIROVIA_MODEL"]);
                Assert.Equal(Convert.ToHexString((byte[])DeviceExtendedProperties.GetValue("DeviceUniqueId")), request.Headers["X_MIROVIA_HARDWARE_ID"]);
                Assert.Equal("CL|1", request.Headers["X_MIROVIA_HLOG_NAV"]);
                Assert.Null(request.Headers["X_UP_SUBNO"]);
            }
        }

        [Theory]
        [InlineData("<error code='7'/>", "error")]
        [InlineData("not xml", null)]
        public async Task WebApi_AServerErrorBodyIsHandedOnAsXml_ElseItIsAnError(string body, string xmlRoot)
        {
            using (var server = new LocalServer(ctx => Reply(ctx, 500, body)))
            {
                var api = new TestApi();
                api.Get(server.Url);

                if (xmlRoot != null)
                {
                    Assert.Equal(xmlRoot, (await api.Xml.Task.WaitAsync(TimeSpan.FromSeconds(10))).Root.Name.LocalName);
                }
                else
                {
                    Assert.Equal(WEBAPI_RESULT.ERROR, await api.Result.Task.WaitAsync(TimeSpan.FromSeconds(10)));
                }
            }
        }

        [Theory]
        [InlineData(3, 2, true, 1)]
        [InlineData(1, 2, false, 0)]
        public async Task WebClient_RetriesFailedDownloads_WhileRetriesRemain(int retries, int failures, bool succeeds, int remaining)
        {
            int hits = 0;
            using (var server = new LocalServer(ctx => Reply(ctx, ++hits <= failures ? 500 : 200, "done")))
            using (var client = new MiroviaWebClient(10, retries, 5000))
            {
                var done = new TaskCompletionSource<DownloadStringCompletedEventArgs>(TaskCreationOptions.RunContinuationsAsynchronously);
                client.DownloadStringCompleted += (s, e) => done.TrySetResult(e);
                client.DownloadStringAsync(new Uri(server.Url));

                DownloadStringCompletedEventArgs args = await done.Task.WaitAsync(TimeSpan.FromSeconds(10));
                Assert.Equal(succeeds, args.Error == null);
                Assert.Equal(remaining, client.RetriesRemaining);
                Assert.Equal(Math.Min(failures + 1, retries + 1), hits);
            }
        }

        [Fact]
        public async Task WebClient_RetriesADownloadThatTimesOut_WhileRetriesRemain()
        {
            int hits = 0;
            using (var server = new LocalServer(ctx => { if (Interlocked.Increment(ref hits) == 1) Thread.Sleep(3000); Reply(ctx, 200, "done"); }))
            using (var client = new MiroviaWebClient(10, 1, 500))
            {
                var done = new TaskCompletionSource<DownloadStringCompletedEventArgs>(TaskCreationOptions.RunContinuationsAsynchronously);
                client.DownloadStringCompleted += (s, e) => done.TrySetResult(e);
                client.DownloadStringAsync(new Uri(server.Url));

                DownloadStringCompletedEventArgs args = await done.Task.WaitAsync(TimeSpan.FromSeconds(10));
                Assert.False(args.Cancelled);
                Assert.Equal("done", args.Result);
                Assert.Equal(0, client.RetriesRemaining);
            }
        }

        private static void Reply(HttpListenerContext ctx, int status, string body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            ctx.Response.StatusCode = status;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        private sealed class TestApi : WebAPIWrapper
        {
            public readonly TaskCompletionSource<string> Response = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            public readonly TaskCompletionSource<XDocument> Xml = new TaskCompletionSource<XDocument>(TaskCreationOptions.RunContinuationsAsynchronously);
            public readonly TaskCompletionSource<WEBAPI_RESULT> Result = new TaskCompletionSource<WEBAPI_RESULT>(TaskCreationOptions.RunContinuationsAsynchronously);

            public TestApi() { WebAPIResultEvent = r => Result.TrySetResult(r); }

            public void Get(string url) { SubmitGet("?q=1", url); }
            public new void AddHeader(string key, string value) { base.AddHeader(key, value); }

            protected override void HandleResponseString(string ResponseString) { Response.TrySetResult(ResponseString); }
            protected override void HandleXMLResults(XDocument Results) { Xml.TrySetResult(Results); }
            protected override void OnCancel() { }
            protected override void OnError() { }
            protected override void OnFail() { }
            protected override void OnSuccess(XDocument Result) { }
        }

    }
}
