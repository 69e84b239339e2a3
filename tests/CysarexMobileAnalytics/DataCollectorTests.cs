using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Threading;
using System.Xml.Linq;
using Cysarex.Mobile.Analytics;
using Microsoft.Phone.Shell;
using Xunit;

namespace Tests.CysarexMobileAnalytics
{
    public class DataCollectorTests
    {
        /// <summary>The collection server on 127.0.0.1 that the app's cysarex.xml points at; it keeps each POST's path and body.</summary>
        private static readonly BlockingCollection<string> Received = new BlockingCollection<string>();
        private static readonly WTDataCollector Collector = Start();

        private static WTDataCollector Start()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            HttpListener server = new HttpListener();
            server.Prefixes.Add("http://127.0.0.1:" + port + "/");
            server.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context = server.GetContext();
                    using (StreamReader reader = new StreamReader(context.Request.InputStream))
                        Received.Add(context.Request.Url.AbsolutePath + " " + reader.ReadToEnd());
                    context.Response.StatusCode = 200;
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();

            XDocument config = new XDocument(new XElement("resources",
                Setting("wt_dc_url", "http://127.0.0.1:" + port + "/"), Setting("wt_dc_dcsid", "dcs42"),
                Setting("wt_dc_app_name", "TestApp"), Setting("wt_dc_app_version", "1.0"),
                Setting("wt_dc_queue_sleep_time_between_sends", "10")));
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (Stream stream = store.CreateFile(WTDCConfig.ConfigFileName))
                config.Save(stream);
            // The phone sends from the collector's own thread, never from the UI thread: the test's thread stands for that one.
            DispatcherLoop.Current.AttachToCurrentThread();
            if (PhoneApplicationService.Current == null)
                new PhoneApplicationService();
            // Another app's test (059's) may have made the process's collector first, from that app's settings.
            WTDataCollector.Instance.set_wt_dc_url("http://127.0.0.1:" + port + "/", false);
            WTDataCollector.Instance.set_wt_dc_dcsid("dcs42", false);
            return WTDataCollector.Instance;
        }

        private static XElement Setting(string name, string value)
        {
            return new XElement("string", new XAttribute("name", name), value);
        }

        private static string AwaitHit(string marker)
        {
            string hit;
            DateTime until = DateTime.UtcNow.AddSeconds(60);
            while (Received.TryTake(out hit, until - DateTime.UtcNow > TimeSpan.Zero ? until - DateTime.UtcNow : TimeSpan.Zero))
                if (hit.Contains(marker))
                    return hit;
            throw new TimeoutException("No hit with " + marker + " reached the collection server.");
        }

        [Fact]
        public void ScreenView_IsPostedToTheCollectionServer_WithItsData()
        {
            string marker = Guid.NewGuid().ToString("N");
            Collector.ScreenView("/screens/" + marker, "Main screen", "click", new Dictionary<string, string> { { "shop", "north side" } }, "News");

            string hit = AwaitHit(marker);
            Assert.StartsWith("/dcs42 ", hit);
            Assert.Contains("dcsuri=%2Fscreens%2F" + marker, hit);
            Assert.Contains("WT.cg_n=News", hit);
            Assert.Contains("WT.dl=0", hit);
            Assert.Contains("shop=north%20side", hit);
        }

        [Fact]
        public void SessionFromALink_IsHandedOnToLinksTheAppOpens()
        {
            Collector.setSessionInfo(new Uri("app://open?wt_vtid=visitor7&wt_vt_f_tlh=1700000000&wt_vtvs=1699990000"));
            Uri link = Collector.appendSessionParamsToURL(new Uri("http://shop.example/p?x=1"));
            Assert.Equal("?x=1&wt_vtid=visitor7&wt_vt_f_tlh=1700000000000&wt_vtvs=1699990000", link.Query);

            Collector.setSessionInfo(new Uri("app://open?wt_vtid=other"));
            Assert.Contains("wt_vtid=visitor7&", Collector.appendSessionParamsToURL(new Uri("http://shop.example/")).Query);
        }

        [Fact]
        public void PersistedSetting_IsWrittenToTheAppsConfig()
        {
            Collector.set_wt_dc_app_category("Games", true);
            Assert.Equal("Games", Collector.get_wt_dc_app_category());
            string saved = null;
            for (int i = 0; i < 100 && saved != "Games"; i++)
            {
                Thread.Sleep(50);
                try
                {
                    using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                    using (Stream stream = store.OpenFile(WTDCConfig.ConfigFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        saved = XDocument.Load(stream).Root.Elements().Where(e => (string)e.Attribute("name") == "wt_dc_app_category").Select(e => e.Value).FirstOrDefault();
                }
                catch (Exception e) when (e is IOException || e is System.Xml.XmlException) { }
            }
            Assert.Equal("Games", saved);
        }
    }
}
