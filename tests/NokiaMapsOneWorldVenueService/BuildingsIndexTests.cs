using System;
using System.Collections.Generic;
using System.Device.Location;
using System.IO;
using System.IO.Compression;
using System.IO.IsolatedStorage;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Nokia.Maps.OneWorld.Venue.Dto;
using Nokia.Maps.OneWorld.Venue.Service;
using Xunit;

namespace Tests.NokiaMapsOneWorldVenueService
{
    public class BuildingsIndexTests
    {
        // Two boxes in one latitude band (one east, one west), one far north.
        private const string Index = "[{\"BoundingPoints\":[[60.2,24.9],[60.1,25.0]]},{\"BoundingPoints\":[[60.25,24.0],[60.15,24.1]]},{\"BoundingPoints\":[[61.0,24.9],[60.9,25.0]]}]";

        [Fact]
        public void ANewerServerIndex_IsDownloadedCached_AndSearched()
        {
            ResetCache("\"2020-01-01T00:00:00\"");
            using (IndexServer server = new IndexServer("Wed, 01 Jan 2025 00:00:00 GMT"))
            {
                BuildingsIndexManager manager = new BuildingsIndexManager(server.Prefix + "{0}");
                bool? newFile = WaitForIndex(manager);
                Assert.True(newFile);
                Assert.Equal(1, server.Downloads);
                AssertSearches(manager);
                Assert.Equal(Index, ReadStore(BuildingsIndexManager.FileFullName));
            }
        }

        [Fact]
        public void AServerIndexNoNewer_LeavesTheCacheInUse()
        {
            ResetCache("\"2025-06-01T00:00:00\"");
            WriteStore(BuildingsIndexManager.FileFullName, Index);
            using (IndexServer server = new IndexServer("Wed, 01 Jan 2025 00:00:00 GMT"))
            {
                BuildingsIndexManager manager = new BuildingsIndexManager(server.Prefix + "{0}");
                Assert.Null(manager.BuildingsBinarySearch(new GeoCoordinate(60.2, 25.0), new GeoCoordinate(60.1, 24.9)));
                Assert.False(WaitForIndex(manager));
                Assert.Equal(0, server.Downloads);
                AssertSearches(manager);
            }
        }

        [Fact]
        public void ABrokenNewerServerIndex_LeavesTheCacheInUse()
        {
            ResetCache("\"2020-01-01T00:00:00\"");
            WriteStore(BuildingsIndexManager.FileFullName, Index);
            using (IndexServer server = new IndexServer("Wed, 01 Jan 2025 00:00:00 GMT", "<html>Service unavailable</html>"))
            {
                BuildingsIndexManager manager = new BuildingsIndexManager(server.Prefix + "{0}");
                Assert.False(WaitForIndex(manager));
                Assert.Equal(1, server.Downloads);
                AssertSearches(manager);
                Assert.Equal(Index, ReadStore(BuildingsIndexManager.FileFullName));
            }
        }

        private static void AssertSearches(BuildingsIndexManager manager)
        {
            List<BuildingBox> found = manager.BuildingsBinarySearch(new GeoCoordinate(60.3, 25.1), new GeoCoordinate(60.0, 24.95));
            Assert.Single(found);
            Assert.Equal(24.9, found[0].BoundingPoints[0][1]);
            Assert.Equal(2, manager.BuildingsBinarySearch(new GeoCoordinate(60.3, 25.1), new GeoCoordinate(60.0, 23.0)).Count);
            Assert.Equal(61.0, manager.BuildingsBinarySearch(new GeoCoordinate(61.5, 25.1), new GeoCoordinate(60.95, 24.0))[0].BoundingPoints[0][0]);
            Assert.Null(manager.BuildingsBinarySearch(new GeoCoordinate(60.5, 25.1), new GeoCoordinate(60.4, 24.0)));
            Assert.Null(manager.BuildingsBinarySearch(new GeoCoordinate(60.3, 26.1), new GeoCoordinate(60.0, 26.0)));
        }

        private static bool? WaitForIndex(BuildingsIndexManager manager)
        {
            bool? result = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                manager.GetIndexCompleted += (sender, isNew) => { result = isNew; done.Set(); };
                manager.BeginGetIndex();
                Assert.True(done.Wait(TimeSpan.FromSeconds(20)));
            }
            return result;
        }

        private static void ResetCache(string storedDate)
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (store.FileExists(BuildingsIndexManager.FileFullName))
                    store.DeleteFile(BuildingsIndexManager.FileFullName);
                store.CreateDirectory("VenueBld");
            }
            WriteStore("VenueBld/index_lmd.json", storedDate);
        }

        private static void WriteStore(string name, string text)
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (StreamWriter writer = new StreamWriter(store.OpenFile(name, FileMode.Create)))
                writer.Write(text);
        }

        private static string ReadStore(string name)
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (StreamReader reader = new StreamReader(store.OpenFile(name, FileMode.Open)))
                return reader.ReadToEnd();
        }

        /// <summary>Serves index_bb on 127.0.0.1: its Last-Modified date to HEAD, the gzipped index to GET.</summary>
        private sealed class IndexServer : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();
            private readonly string lastModified;
            private readonly string body;
            public int Downloads;
            public string Prefix { get; private set; }

            public IndexServer(string lastModified, string body = Index)
            {
                this.lastModified = lastModified;
                this.body = body;
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                Prefix = "http://127.0.0.1:" + port + "/";
                listener.Prefixes.Add(Prefix);
                listener.Start();
                new Thread(Serve) { IsBackground = true }.Start();
            }

            private void Serve()
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; }
                    context.Response.Headers.Add("Last-Modified", lastModified);
                    if (context.Request.Url.AbsolutePath != "/index_bb")
                        context.Response.StatusCode = 404;
                    else if (context.Request.HttpMethod == "GET")
                    {
                        Interlocked.Increment(ref Downloads);
                        MemoryStream zipped = new MemoryStream();
                        using (GZipStream gzip = new GZipStream(zipped, CompressionMode.Compress, true))
                            gzip.Write(Encoding.UTF8.GetBytes(body));
                        context.Response.Headers.Add("Content-Encoding", "gzip");
                        context.Response.OutputStream.Write(zipped.ToArray());
                    }
                    context.Response.Close();
                }
            }

            public void Dispose()
            {
                listener.Stop();
            }
        }
    }
}
