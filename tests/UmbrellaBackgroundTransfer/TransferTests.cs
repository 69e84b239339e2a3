using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using velneNex.Umbrella.Phone.Utilities;
using velneNex.Umbrella.Services.BackgroundTransfer;
using velneNex.Umbrella.Services.Contract.BackgroundTransfer;
using Xunit;

namespace Tests.UmbrellaBackgroundTransfer
{
    [Collection("PhoneHost")]
    public class TransferTests
    {
        [Fact]
        public void Queue_UploadsTheFile_AndCountsItCompleted()
        {
            UmbrellaApp.Start();
            string body = null, type = null;
            // The item's states are taken before the transfer may end (the service drops an ended item's feed).
            var subscribed = new ManualResetEventSlim();
            using (var server = new LocalServer(context =>
            {
                subscribed.Wait(TimeSpan.FromSeconds(20));
                type = context.Request.ContentType;
                body = new StreamReader(context.Request.InputStream).ReadToEnd();
                context.Response.StatusCode = 201;
                context.Response.Close();
            }))
            {
                var service = new BackgroundTransferService("isostore:/Transfers" + Guid.NewGuid().ToString("N") + ".sdf", TimeSpan.FromDays(1), 10,
                    new IsolatedStorageService(), Scheduler.Default, Scheduler.Default);
                var item = service.Create("Uploads", server.Url + "upload");
                item.UploadContent = new MemoryStreamProvider(new MemoryStream(Encoding.UTF8.GetBytes("captured video")), "video/mp4");

                Task<BackgroundTransferState> states = item.Enqueue(Scheduler.Default).Wait().LastAsync().ToTask();
                subscribed.Set();
                var last = states.Result;

                Assert.Equal(TransferState.Complete, last.State);
                Assert.Equal(201, last.StatusCode);
                Assert.Equal("captured video", body);
                Assert.Equal("video/mp4", type);
                Assert.Equal(1, service.GetStats("Uploads", Scheduler.Immediate).CompletedCount);
                Assert.Equal(0, service.GetStats("Uploads", Scheduler.Immediate).InQueueCount);
                Assert.Single(((IBackgroundTransferService)service).GetQueue("Uploads", 0, 10, Scheduler.Default).Wait());
            }
        }

        [Fact]
        public void RemovingATransferUnderWay_LeavesItCountedNowhere()
        {
            UmbrellaApp.Start();
            var received = new ManualResetEventSlim();
            var release = new ManualResetEventSlim();
            using (var server = new LocalServer(context =>
            {
                received.Set();
                release.Wait(TimeSpan.FromSeconds(20));
                context.Response.StatusCode = 201;
                context.Response.Close();
            }))
            {
                var service = new BackgroundTransferService("isostore:/Transfers" + Guid.NewGuid().ToString("N") + ".sdf", TimeSpan.FromDays(1), 10,
                    new IsolatedStorageService(), Scheduler.Default, Scheduler.Default);
                var item = service.Create("Uploads", server.Url + "upload");
                item.UploadContent = new MemoryStreamProvider(new MemoryStream(Encoding.UTF8.GetBytes("captured video")), "video/mp4");
                item.Enqueue(Scheduler.Default).Wait();
                Assert.True(received.Wait(TimeSpan.FromSeconds(20)));

                item.Remove(Scheduler.Default).Wait();
                release.Set();

                Assert.Equal(0, service.GetStats("Uploads", Scheduler.Immediate).InQueueCount);
                Assert.Equal(0, service.GetStats("Uploads", Scheduler.Immediate).CanceledCount);
            }
        }

        [Fact]
        public void AFailedTransfer_EndsTheItemsStatesWithTheError_AndCountsIt()
        {
            UmbrellaApp.Start();
            // The server takes the upload and closes the connection with no answer, once the item's states are taken.
            var subscribed = new ManualResetEventSlim();
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            Task.Run(() => { using (server.AcceptSocket()) subscribed.Wait(TimeSpan.FromSeconds(20)); });
            var service = new BackgroundTransferService("isostore:/Transfers" + Guid.NewGuid().ToString("N") + ".sdf", TimeSpan.FromDays(1), 10,
                new IsolatedStorageService(), Scheduler.Default, Scheduler.Default);
            var item = service.Create("Uploads", "http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port + "/upload");
            item.UploadContent = new MemoryStreamProvider(new MemoryStream(new byte[] { 1 }));

            Task<BackgroundTransferState> states = item.Enqueue(Scheduler.Default).Wait().LastAsync().ToTask();
            subscribed.Set();
            Assert.ThrowsAny<Exception>(() => states.Result);
            Assert.Equal(1, service.GetStats("Uploads", Scheduler.Immediate).ErrorCount);
            server.Stop();
        }
    }
}
