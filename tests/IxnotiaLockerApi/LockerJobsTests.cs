using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ixnotia.Locker.Api;
using Ixnotia.Locker.Api.Account;
using Ixnotia.Locker.Api.Data;
using Ixnotia.Locker.Api.Files;
using Ixnotia.Locker.Api.Sharing;
using Ixnotia.Locker.Api.Subscription;
using Ixnotia.Locker.Models.Subscription;
using LockerServer;
using Xunit;

namespace Tests.IxnotiaLockerApi
{
    [Collection("PhoneHost")]
    public class LockerJobsTests
    {
        [Fact]
        public async Task SignIn_ThenTheAccountsStorage()
        {
            using (var server = new LockerService(Locker.Data()))
            {
                await Locker.SignIn(server);

                var account = await Locker.Done(new GetAccountInfo());
                Assert.Equal(1048576, account.Result.Quota);
                Assert.Equal(5, account.Result.Usage);
                Assert.Equal(new[] { "POST /tguard/session 200", "GET /app/initiateSession 200", "GET /service/content/1/account 200" }, server.Requests);
            }
        }

        [Fact]
        public async Task SignIn_WithAnUnknownToken_IsRefused()
        {
            using (var server = new LockerService(Locker.Data()))
            {
                var session = Locker.Session(server);
                var refused = await Assert.ThrowsAsync<ApiSession.LoginFailed201Exception>(() => session.Authenticate("stolen", true, "Cookies.xml"));
                Assert.Equal("201", refused.ApiError.Code);
                Assert.False(session.CanReAuthenticate());
            }
        }

        [Fact]
        public async Task Folders_ANewFolderIsListed_AndAFoldersFiles()
        {
            using (var server = new LockerService(Locker.Data()))
            {
                await Locker.SignIn(server);
                Assert.Equal(new[] { "Documents" }, (await Locker.Done(new GetFolderList())).Result.Folders.Select(f => f.Name));

                var created = await Locker.Done(new PostFolder { Name = "Photos", Description = "Holiday" });
                var folders = (await Locker.Done(new GetFolderList())).Result;
                Assert.Equal(new[] { "Documents", "Photos" }, folders.Folders.Select(f => f.Name));
                Assert.Equal(2, folders.Total);
                Assert.Equal("Holiday", folders.Folders.Single(f => f.Id == created.Result.Id).Description);

                var files = (await Locker.Done(new GetFolderContents { FolderId = 1 })).Result;
                Assert.Equal("notes.txt", files.Files.Single().Name);
                Assert.Equal(5, files.Files.Single().ContentSize);
            }
        }

        [Fact]
        public async Task Upload_SimpleAndChunked_ThenDownloadBack()
        {
            using (var server = new LockerService(Locker.Data()))
            {
                await Locker.SignIn(server);
                var bytes = Enumerable.Range(0, 150000).Select(i => (byte)(i * 7)).ToArray();
                ChunkReader read = (start, length, stream, cancel) => stream.WriteAsync(bytes, (int)start, (int)length, cancel).ContinueWith(t => length);

                var token = (await Locker.Done(new GetUploadToken())).Result.Token;
                var simple = await Locker.Done(new SimpleUpload(token, read, "simple.bin", (uint)bytes.Length));

                var uploadId = (await Locker.Done(new GetUploadId(token, "chunked.bin", bytes.Length))).UploadId;
                var chunks = new List<ulong>();
                ChunkedUpload chunk;
                ulong sent = 0;
                do
                {
                    chunk = new ChunkedUpload(token, uploadId, read, (ulong)bytes.Length, sent, 64 * 1024);
                    await chunk.Execute(CancellationToken.None, (s, total) => chunks.Add(total));
                    sent = chunk.CompletedBytes;
                }
                while (chunk.Succeeded == true && sent < (ulong)bytes.Length);

                Assert.Equal(new ulong[] { 65536, 131072, 150000 }, chunks);
                var stored = server.Files("anna").Single(f => f.Id == chunk.ContentId);
                Assert.Equal("chunked.bin", stored.Name);
                Assert.Equal(bytes, Convert.FromBase64String(stored.Content));
                Assert.Equal(bytes, Convert.FromBase64String(server.Files("anna").Single(f => f.Id == simple.ContentId).Content));

                var file = (await Locker.Done(new GetFilesSearch { Query = "chunked" })).Result.Files.Single();
                var back = new MemoryStream();
                ChunkWriter write = (b, start, length) => { back.Write(b, 0, (int)length); return Task.FromResult(0); };
                var download = new ChunkedDownload(file.Id, file.Url, write, (ulong)file.ContentSize, 0, 100000);
                while (download.CompletedBytes < download.TotalBytes)
                    await download.Execute(CancellationToken.None, (ChunkedDownload.ProgressDelegate)null);
                Assert.Equal(bytes, back.ToArray());
                Assert.Equal(file.Id, download.ContentId);
            }
        }

        [Fact]
        public async Task Download_WithAWriterThatCompletesLater_IsWrittenWhenExecuteReturns()
        {
            using (var server = new LockerService(Locker.Data()))
            {
                await Locker.SignIn(server);
                var file = (await Locker.Done(new GetFolderContents { FolderId = 1 })).Result.Files.Single();
                var back = new MemoryStream();
                ChunkWriter write = async (b, start, length) => { await Task.Delay(100); back.Write(b, 0, (int)length); };

                await Locker.Done(new SimpleDownload(file.Id, file.Url, write));
                Assert.Equal("Hello", System.Text.Encoding.ASCII.GetString(back.ToArray()));

                var chunked = new ChunkedDownload(file.Id, file.Url, write, (ulong)file.ContentSize, 0, 3);
                await chunked.Execute(CancellationToken.None, (ChunkedDownload.ProgressDelegate)null);
                Assert.Equal(3UL, chunked.CompletedBytes);
            }
        }

        [Fact]
        public async Task Upload_AFileNamedWithAHash_KeepsItsWholeName()
        {
            using (var server = new LockerService(Locker.Data()))
            {
                await Locker.SignIn(server);
                var bytes = new byte[] { 1, 2, 3 };
                ChunkReader read = (start, length, stream, cancel) => stream.WriteAsync(bytes, (int)start, (int)length, cancel).ContinueWith(t => length);
                var token = (await Locker.Done(new GetUploadToken())).Result.Token;
                var upload = await Locker.Done(new SimpleUpload(token, read, "Trip #2.jpg", (uint)bytes.Length));
                Assert.Equal("Trip #2.jpg", server.Files("anna").Single(f => f.Id == upload.ContentId).Name);
            }
        }

        [Fact]
        public async Task Search_FindsFilesByName()
        {
            using (var server = new LockerService(Locker.Data()))
            {
                await Locker.SignIn(server);
                Assert.Equal("notes.txt", (await Locker.Done(new GetFilesSearch { Query = "NOTES" })).Result.Files.Single().Name);
                Assert.Equal(0, (await Locker.Done(new GetFilesSearch { Query = "photo" })).Result.Total);
            }
        }

        [Fact]
        public async Task Share_ByEmail_IsInTheShareHistory()
        {
            using (var server = new LockerService(Locker.Data()))
            {
                await Locker.SignIn(server);
                var notes = new ContentItem { ShareableItemType = ContentItemType.Files, ContentId = 2 };
                await Locker.Done(new ShareViaEmail("anna@locker.example", new[] { "bob@example.com", " carl@example.com" }, "For you", true, new[] { notes }));

                var share = (await GetShareHistory.GetAllShareHistory()).SelectMany(p => p.ShareHistoryItems).Single();
                Assert.Equal(Ixnotia.Locker.Models.Sharing.RecipientType.Email, share.RecipientType);
                Assert.Equal(new[] { "bob@example.com", "carl@example.com" }, share.RecipientEmails.RecipientEmails);
                Assert.Equal("For you", share.ShareMessage);
                Assert.Equal("notes.txt", share.SharedContent.Files.Single().Name);
                Assert.True(share.ShareTime > DateTime.Now.AddMinutes(-5));
            }
        }

        [Fact]
        public async Task Subscription_GivesTheOfferAndItsState()
        {
            using (var server = new LockerService(Locker.Data()))
            {
                await Locker.SignIn(server);
                var subscription = (await Locker.Done(new GetSubscription())).Result;
                Assert.Equal("Free 1 MB", subscription.OfferDetails.OfferName);
                Assert.True(subscription.OfferDetails.IsFree);
                Assert.Equal(SubscriptionStatusTypes.Active, subscription.SubscriptionStatus);
                Assert.Equal(SubscriptionDetails.ChangePlanTypes.Upgradable, subscription.ChangePlanType);
            }
        }

        [Fact]
        public async Task ChunkedUpload_FromAStaleOffset_GoesOnWhereTheServiceIs()
        {
            using (var server = new LockerService(Locker.Data()))
            {
                await Locker.SignIn(server);
                var bytes = Enumerable.Range(0, 3000).Select(i => (byte)i).ToArray();
                ChunkReader read = (start, length, stream, cancel) => stream.WriteAsync(bytes, (int)start, (int)length, cancel).ContinueWith(t => length);
                var token = (await Locker.Done(new GetUploadToken())).Result.Token;
                var uploadId = (await Locker.Done(new GetUploadId(token, "resumed.bin", bytes.Length))).UploadId;
                await Locker.Done(new ChunkedUpload(token, uploadId, read, 3000, 0, 1000));

                // This client lost its count: it sends from 0 again, the service holds 1000 bytes.
                var stale = new ChunkedUpload(token, uploadId, read, 3000, 0, 1000);
                await stale.Execute(CancellationToken.None, (ChunkedUpload.ProgressDelegate)null);

                Assert.True(stale.Succeeded);
                Assert.Null(stale.Error);
                Assert.Equal(2000UL, stale.CompletedBytes);
                Assert.Contains("GET /data/1_0_0/upload_partial/" + uploadId + " 200", server.Requests);
                Assert.Equal(2, server.Requests.Count(r => r == "PUT /data/1_0_0/upload_partial/" + uploadId + " 204"));
            }
        }

        [Fact]
        public async Task Operation_WithAnExpiredSession_SignsInAgainWithTheToken()
        {
            using (var server = new LockerService(Locker.Data()))
            {
                var session = Locker.Session(server);
                session.RestoreSavedState(Locker.Token, true, "Cookies.Expired.xml");
                session.SaveCookies();
                session.DeleteSavedState();
                session.RestoreSavedState(Locker.Token, true, "Cookies.Expired.xml");

                var account = new GetAccountInfo();
                await account.Execute(false);

                Assert.True(account.Succeeded);
                Assert.NotSame(session, account.Session);
                Assert.Equal(new[] { "GET /service/content/1/account 401", "POST /tguard/session 200", "GET /app/initiateSession 200", "GET /service/content/1/account 200" }, server.Requests);
            }
        }
    }
}
