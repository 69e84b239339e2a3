using System;
using System.IO;
using System.IO.IsolatedStorage;
using Nokia.Noa.Storage;
using Xunit;

namespace Tests.NokiaNoaStorage
{
    public class StorageTests
    {
        private static readonly string SharedRoot = Path.Combine(Path.GetTempPath(), "pc-noa-shared-" + Guid.NewGuid().ToString("N"));

        private static IStorage SharedStore()
        {
            Environment.SetEnvironmentVariable("PHONE_SHAREDFOLDER", SharedRoot);
            return StorageFactory.SharedStore();
        }

        [Fact]
        public void LocalStore_KeepsTextInTheAppsStore_UnderItsFolders()
        {
            IStorage store = StorageFactory.LocalStore();
            string name = ".\\noa-" + Guid.NewGuid().ToString("N") + "\\account.txt";
            Assert.Null(store.Read(name));

            store.Write(name, "{\"user\":\"ann\"}");
            Assert.True(store.StoreExists(name));
            Assert.Equal("{\"user\":\"ann\"}", store.Read(name));
            using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
                Assert.True(iso.FileExists(Path.Combine(name.Substring(2).Split('\\'))));

            store.Delete(name);
            Assert.False(store.StoreExists(name));
        }

        [Fact]
        public void SharedStore_KeepsTextEncryptedForThisDevice_InTheSharedFolder()
        {
            IStorage store = SharedStore();
            string name = "token-" + Guid.NewGuid().ToString("N");
            Assert.False(store.StoreExists(name));

            store.Write(name, "secret token 42");
            string onDisk = File.ReadAllText(Path.Combine(SharedRoot, "NoA", name));
            Assert.NotEqual("secret token 42", onDisk);
            Assert.Equal(onDisk, store.Read(name, false));
            Assert.Equal("secret token 42", store.Read(name));

            store.Write(name, "plain", false);
            Assert.Equal("plain", store.Read(name, false));

            store.Delete(name);
            Assert.False(store.StoreExists(name));
            Assert.Equal(string.Empty, store.Read(name));
        }

        [Fact]
        public void SharedStore_ReadsTextItCannotDecrypt_AsEmpty()
        {
            IStorage store = SharedStore();
            string name = "other-" + Guid.NewGuid().ToString("N");
            store.Write(name, "not encrypted here", false);
            Assert.Equal(string.Empty, store.Read(name));
        }
    }
}
