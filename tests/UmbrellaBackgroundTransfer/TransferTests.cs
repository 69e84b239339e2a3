using System;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Text;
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
            using (var server = new LocalServer(context =>
            {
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

                var last = item.Enqueue(Scheduler.Default).Wait().LastAsync().Wait();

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
        public void AFailedTransfer_EndsTheItemsStatesWithTheError_AndCountsIt()
        {
            UmbrellaApp.Start();
            var service = new BackgroundTransferService("isostore:/Transfers" + Guid.NewGuid().ToString("N") + ".sdf", TimeSpan.FromDays(1), 10,
                new IsolatedStorageService(), Scheduler.Default, Scheduler.Default);
            var item = service.Create("Uploads", "http://127.0.0.1:1/upload");
            item.UploadContent = new MemoryStreamProvider(new MemoryStream(new byte[] { 1 }));

            Assert.ThrowsAny<Exception>(() => item.Enqueue(Scheduler.Default).Wait().LastAsync().Wait());
            Assert.Equal(1, service.GetStats("Uploads", Scheduler.Immediate).ErrorCount);
        }
    }
}
