using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading.Tasks;
using Ixnotia.Locker;
using Ixnotia.Locker.Interfaces;
using Ixnotia.Locker.WP8.Common;
using Xunit;

namespace Tests.IxnotiaLockerWP8Common
{
    [Collection("PhoneHost")]
    public class TransfersDataContextTests
    {
        private static async Task SignIn(string user)
        {
            var settings = new Settings();
            ServiceLocator.Register<ILockerSettings>(settings);
            await ServiceLocator.Get<ILockerSettings>().SignIn("token", user);
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                if (store.FileExists(TransfersDataContext.GetUserDataFilePath())) store.DeleteFile(TransfersDataContext.GetUserDataFilePath());
        }

        [Fact]
        public async Task TheQueue_IsKeptInTheUsersFile_BetweenContexts()
        {
            await SignIn("Queue.One");
            var created = new DateTimeOffset(2024, 3, 4, 5, 6, 7, TimeSpan.FromHours(2));
            TransfersDataContext.Using(2000, context =>
            {
                Assert.Equal(new[] { "Periodic", "ResourceIntensive", "App" }, context.Agents.Select(a => a.Name));
                var item = new UploadItem { Path = "/phone/Pictures/WP_1.jpg", DateCreated = created, Total = 10, Transferred = 4, UcmToken = "token", UcmId = "upload", IsEasyUpload = true };
                TransferAgent.AddUploadItem(context, item, Guid.NewGuid(), null);
                Assert.True(context.SubmitChanges());
            });
            Assert.Equal("/Transfers.queueone.xml", TransfersDataContext.GetUserDataFilePath());

            TransfersDataContext.Using(2000, context =>
            {
                var item = context.UploadItems.Single();
                Assert.Equal(1, item.Id);
                Assert.Equal(created, item.DateCreated);
                Assert.Equal(new object[] { "WP_1.jpg", 4UL, 10UL, "token", "upload", true }, new object[] { item.GetName(), item.Transferred, item.Total, item.UcmToken, item.UcmId, item.IsEasyUpload });
                Assert.False(item.IsDeletable());
            });

            await SignIn("Queue.Two");
            TransfersDataContext.Using(2000, context => Assert.Empty(context.UploadItems));
        }

        [Fact]
        public async Task TheQueue_WithNoUserSignedIn_Throws_AndStaysFreeForTheNextUser()
        {
            ServiceLocator.Register<ILockerSettings>(new Settings());
            IsolatedStorageSettings.ApplicationSettings.Remove("UserName");
            Assert.Throws<ArgumentNullException>(() => TransfersDataContext.Using(2000, context => { }));

            await SignIn("Queue.Three");
            TransfersDataContext.Using(2000, context => Assert.NotNull(context));
        }
    }
}
