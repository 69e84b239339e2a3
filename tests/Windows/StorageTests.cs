using System;
using System.IO;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Xunit;

namespace Tests.Windows
{
    public class StorageTests
    {
        [Fact]
        public async Task FileWrittenThroughLocalFolderIsReadBackAndCollisionsFollowTheOption()
        {
            string root = Path.Combine(Path.GetTempPath(), "h5-storage-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("PHONE_APPDATA", root);
            try
            {
                StorageFolder folder = await ApplicationData.Current.LocalFolder.CreateFolderAsync("data", CreationCollisionOption.OpenIfExists);
                StorageFile file = await folder.CreateFileAsync("a.txt", CreationCollisionOption.ReplaceExisting);
                await FileIO.WriteBytesAsync(file, new byte[] { 1, 2, 3 });

                StorageFile again = await ApplicationData.Current.LocalFolder.GetFileAsync(@"data\a.txt");
                using (Stream read = await again.OpenStreamForReadAsync())
                {
                    byte[] bytes = new byte[8];
                    Assert.Equal(3, read.Read(bytes, 0, bytes.Length));
                    Assert.Equal(new byte[] { 1, 2, 3 }, bytes[..3]);
                }
                Assert.StartsWith(root, again.Path);

                StorageFile unique = await folder.CreateFileAsync("a.txt", CreationCollisionOption.GenerateUniqueName);
                Assert.Equal("a (2).txt", unique.Name);
                await Assert.ThrowsAsync<IOException>(async () => await folder.CreateFileAsync("a.txt", CreationCollisionOption.FailIfExists));

                await again.DeleteAsync();
                await Assert.ThrowsAsync<FileNotFoundException>(async () => await folder.GetFileAsync("a.txt"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHONE_APPDATA", null);
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public async Task AsyncOperationReportsCompletionOnceAndAwaitRethrowsItsError()
        {
            StorageFolder missing = null;
            IAsyncOperation<StorageFolder> failing = StorageFolder.GetFolderFromPathAsync(Path.Combine(Path.GetTempPath(), "h5-missing-" + Guid.NewGuid().ToString("N")));
            await Assert.ThrowsAsync<FileNotFoundException>(async () => missing = await failing);
            Assert.Equal(AsyncStatus.Error, failing.Status);
            Assert.Null(missing);

            IAsyncOperation<StorageFolder> found = StorageFolder.GetFolderFromPathAsync(Path.GetTempPath());
            StorageFolder folder = await found;
            int calls = 0;
            AsyncStatus seen = AsyncStatus.Started;
            found.Completed = (op, status) => { calls++; seen = status; };
            Assert.Equal(1, calls);
            Assert.Equal(AsyncStatus.Completed, seen);
            Assert.Equal(folder.Path, found.GetResults().Path);
        }
    }
}
