// The cloud locker library (006-008) doing what the app would, one job a command, against the service
// that LOCKER_SERVER names (stubs/LockerServer):
//   signin USER TOKEN | account | folders | mkdir NAME | files [FOLDER-ID] | search TEXT
//   upload FILE [chunked] | download FILE-ID TO-FILE | share FILE-ID EMAIL | subscription | agent
// The sign-in (settings and cookies) is kept in the program's isolated store for the next commands;
// agent runs 009's upload agent through PhoneHost's `agent` in this process, so it finds the sign-in,
// and prints its log.
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Ixnotia.Locker;
using Ixnotia.Locker.Api;
using Ixnotia.Locker.Api.Account;
using Ixnotia.Locker.Api.Caching;
using Ixnotia.Locker.Api.Data;
using Ixnotia.Locker.Api.Files;
using Ixnotia.Locker.Api.Sharing;
using Ixnotia.Locker.Api.Subscription;
using Ixnotia.Locker.Converters;
using Ixnotia.Locker.Interfaces;
using Ixnotia.Locker.InvalidatableItems;
using Ixnotia.Locker.WP8.Common;

namespace IxnotiaLocker
{
    public static class Program
    {
        private const uint ChunkBytes = 64 * 1024;

        public static async Task<int> Main(string[] args)
        {
            var settings = new Settings();
            ServiceLocator.Register<ILockerSettings>(settings);
            ServiceLocator.Register<IWp8LockerSettings>(settings);
            WP8ApiSession.InitDefault();
            var session = Operation.DefaultSession;
            if (args.Length > 0 && args[0] != "signin")
                session.RestoreSavedState(settings.AtsToken, true, settings.AppCookieFileName);
            try
            {
                return await Run(args, settings, session);
            }
            catch (ApiSession.ApiErrorException e)
            {
                Console.WriteLine("refused: " + (e.ApiError != null ? e.ApiError.ToString() : e.Message));
                return 1;
            }
        }

        private static async Task<int> Run(string[] args, Settings settings, ISession session)
        {
            switch (args.Length > 0 ? args[0] : "")
            {
                case "signin":
                    await session.Authenticate(args[2], true, settings.AppCookieFileName);
                    await settings.SignIn(args[2], args[1]);
                    Console.WriteLine("signed in as " + settings.UserName);
                    return 0;
                case "account":
                    var account = await Done(new GetAccountInfo());
                    Console.WriteLine("used {0} of {1}", ByteConverters.FormatBytes(account.Result.Usage), ByteConverters.FormatBytes(account.Result.Quota));
                    return 0;
                case "folders":
                    foreach (var folder in (await Done(new GetFolderList())).Result.Folders)
                        Console.WriteLine("{0} {1}", folder.Id, folder.Name);
                    return 0;
                case "mkdir":
                    var created = await Done(new PostFolder { Name = args[1] });
                    Console.WriteLine("created folder {0} {1}", created.Result.Id, created.Result.Name);
                    return 0;
                case "files":
                    return Print((await Done(args.Length > 1 ? new GetFolderContents { FolderId = long.Parse(args[1]) } : new GetFileList())).Result);
                case "search":
                    return Print((await Done(new GetFilesSearch { Query = args[1] })).Result);
                case "upload":
                    var id = args.Length > 2 && args[2] == "chunked" ? await UploadChunked(args[1]) : await Upload(args[1]);
                    // The file lists read before now are stale.
                    await CacheManager.ClearList(StorageProviders.Instance, ItemType.MemberFiles);
                    Console.WriteLine("uploaded {0} as file {1}", Path.GetFileName(args[1]), id);
                    return 0;
                case "download":
                    var file = (await Done(new GetFileList())).Result.Files.First(f => f.Id == long.Parse(args[1]));
                    using (var target = File.Create(args[2]))
                    {
                        ChunkWriter write = (bytes, start, length) => { target.Write(bytes, 0, (int)length); return Task.FromResult(0); };
                        var download = new ChunkedDownload(file.Id, file.Url, write, (ulong)file.ContentSize, 0, ChunkBytes);
                        while (download.CompletedBytes < download.TotalBytes)
                            await Done(download, d => d.Execute(CancellationToken.None, (ChunkedDownload.ProgressDelegate)null));
                    }
                    Console.WriteLine("downloaded {0} ({1} bytes) to {2}", file.Name, file.ContentSize, args[2]);
                    return 0;
                case "share":
                    var item = new ContentItem { ShareableItemType = ContentItemType.Files, ContentId = long.Parse(args[1]) };
                    await Done(new ShareViaEmail(settings.UserName + "@locker.example", new[] { args[2] }, "Shared from my locker", true, new[] { item }));
                    var shared = (await GetShareHistory.GetAllShareHistory()).SelectMany(p => p.ShareHistoryItems).Last();
                    Console.WriteLine("shared {0} with {1}: code {2}", shared.SharedContent.Files.First().Name, string.Join(",", shared.RecipientEmails.RecipientEmails), shared.ShareCode);
                    return 0;
                case "subscription":
                    var subscription = (await Done(new GetSubscription())).Result;
                    Console.WriteLine("{0} ({1}), {2}, {3} GB used", subscription.OfferDetails.OfferName, ByteConverters.FormatBytes(subscription.OfferDetails.Quota), subscription.SubscriptionStatus, subscription.CurrentStorage);
                    return 0;
                case "agent":
                    RunAgent();
                    return 0;
                default:
                    Console.WriteLine("commands: signin USER TOKEN | account | folders | mkdir NAME | files [FOLDER-ID] | search TEXT | upload FILE [chunked] | download FILE-ID TO-FILE | share FILE-ID EMAIL | subscription | agent");
                    return 2;
            }
        }

        /// <summary>
        /// The phone starts the agent; its log (TransferAgent.log, on while the file exists) tells
        /// what it did.
        /// </summary>
        private static void RunAgent()
        {
            // The user's setting that lets the agent upload the camera roll.
            UserSettings.EasyUploadEnabled = true;
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                store.CreateFile(TransferAgent.LogFileName).Dispose();
            var host = new PhoneHost.Host();
            host.Start("Ixnotia.Locker.WP8.UploadAgent");
            string answer = host.Execute("agent ScheduledAgent");
            Console.Write(answer);
            // An agent that is off does not run and writes no log: the host's error is all there is.
            if (answer.StartsWith("error: ")) return;
            // The run is over when its loop has ended and the log stays as it is.
            string log = "", seen = null;
            for (var end = DateTime.Now.AddMinutes(2); DateTime.Now < end && !(log == seen && Regex.IsMatch(log, "ExecuteCore - DONE|ExecuteCore: ABORT")); Thread.Sleep(500))
            {
                seen = log;
                Console.Write(host.Execute("show").Replace("page: (none)" + Environment.NewLine, ""));
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                using (var reader = new StreamReader(store.OpenFile(TransferAgent.LogFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    log = reader.ReadToEnd();
            }
            Console.Write(log);
        }

        private static async Task<long?> Upload(string path)
        {
            var bytes = File.ReadAllBytes(path);
            var token = await Done(new GetUploadToken());
            ChunkReader read = (start, length, stream, cancel) => stream.WriteAsync(bytes, (int)start, (int)length, cancel).ContinueWith(t => length);
            var upload = await Done(new SimpleUpload(token.Result.Token, read, Path.GetFileName(path), (uint)bytes.Length));
            return upload.ContentId;
        }

        /// <summary>One chunk an Execute: the upload goes on from the bytes the service holds.</summary>
        private static async Task<long?> UploadChunked(string path)
        {
            var bytes = File.ReadAllBytes(path);
            var token = (await Done(new GetUploadToken())).Result.Token;
            var uploadId = (await Done(new GetUploadId(token, Path.GetFileName(path), bytes.Length))).UploadId;
            ChunkReader read = (start, length, stream, cancel) => stream.WriteAsync(bytes, (int)start, (int)length, cancel).ContinueWith(t => length);
            ulong sent = 0;
            ChunkedUpload chunk;
            do
            {
                chunk = await Done(new ChunkedUpload(token, uploadId, read, (ulong)bytes.Length, sent, ChunkBytes), c => c.Execute(CancellationToken.None, (ChunkedUpload.ProgressDelegate)null));
                sent = chunk.CompletedBytes;
            }
            while (sent < (ulong)bytes.Length);
            return chunk.ContentId;
        }

        private static int Print(Ixnotia.Locker.Models.Content.FileList list)
        {
            foreach (var file in list.Files ?? new System.Collections.Generic.List<Ixnotia.Locker.Models.Content.File>())
                Console.WriteLine("{0} {1} {2}", file.Id, file.Name, ByteConverters.FormatBytes(file.ContentSize));
            return 0;
        }

        private static async Task<T> Done<T>(T operation, Func<T, Task> execute = null) where T : Operation
        {
            await (execute ?? (o => o.Execute(false)))(operation);
            if (operation.Succeeded != true)
                throw ApiSession.ApiErrorException.From(operation);
            return operation;
        }
    }
}
