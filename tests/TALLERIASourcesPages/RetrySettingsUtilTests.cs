using System;
using System.IO.IsolatedStorage;
using System.Linq;
using com.quavizo.MelvoBex;
using com.quavizo.MelvoBex.model;
using com.quavizo.MelvoBex.ViewModel;
using MelreVel;
using TALLERIA.Sources.Logic;
using Xunit;

namespace Tests.TALLERIASourcesPages
{
    [Collection("PhoneHost")]
    public class RetrySettingsUtilTests
    {
        private static void NewSettings()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                if (store.FileExists("IXNOTIASharedData.sdf")) store.DeleteFile("IXNOTIASharedData.sdf");
            new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf").SDContext.CreateDatabase();
            RetrySettingsManager.add(new RetrySettings { CurrentCheck = -1 });
        }

        [Fact]
        public void AFailure_SchedulesThreeRetries_AndEachFailedRetryMovesToTheNext()
        {
            NewSettings();
            RetrySettingsUtil retries = new RetrySettingsUtil();
            long before = DateTime.Now.Ticks;
            retries.SetRetryTimes(false);
            Assert.Equal(1, RetrySettingsManager.getCurrentCheck());
            Assert.InRange(RetrySettingsManager.getRetryTime1() - before, TimeSpan.FromHours(1).Ticks, TimeSpan.FromHours(1.1).Ticks);
            Assert.True(RetrySettingsManager.getRetryTime2() > RetrySettingsManager.getRetryTime1());
            Assert.True(RetrySettingsManager.getRetryTime3() > RetrySettingsManager.getRetryTime2());
            Assert.False(new RetrySchedule().isRetryTimeReached());

            retries.SetRetryTimes(true);
            retries.SetRetryTimes(true);
            Assert.Equal(3, RetrySettingsManager.getCurrentCheck());
            retries.SetRetryTimes(true);
            Assert.Equal(-1, RetrySettingsManager.getCurrentCheck());
        }

        [Fact]
        public void TheCurrentRetry_IsDueOnlyOnceItsTimeHasPassed_UntilTheTimesAreReset()
        {
            NewSettings();
            RetrySettingsUtil retries = new RetrySettingsUtil();
            retries.SetRetryTimes(false);
            RetrySettingsManager.updateRetryTime1(DateTime.Now.AddMinutes(-1).Ticks);
            Assert.True(new RetrySchedule().isRetryTimeReached());

            retries.ResetRetryTimes(true);
            Assert.Equal(-1, RetrySettingsManager.getCurrentCheck());
            Assert.Equal(0, RetrySettingsManager.getRetryTime1());
            Assert.False(new RetrySchedule().isRetryTimeReached());
        }

        [Fact]
        public void NewSharedDataRows_GetTheirGeneratedKeys_SoFurtherPimsAreStoredToo()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                foreach (string file in new[] { "IXNOTIASharedData.sdf", "IxtaDorSharedData.sdf" })
                    if (store.FileExists(file)) store.DeleteFile(file);
            new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf").SDContext.CreateDatabase();
            new SharedDataViewModelIxtaDor("Data Source=isostore:/IxtaDorSharedData.sdf").SDContext.CreateDatabase();

            AdditionalPimsManager.add(new AdditionalPims { ID = "a" });
            AdditionalPimsManager.add(new AdditionalPims { ID = "b" });
            Assert.Equal(new[] { "1a", "2b" }, AdditionalPimsManager.loadAll().Select(p => p.ColumnId + p.ID).OrderBy(k => k));

            IxtaDorerancesManager.add(new IxtaDorerances { ApplicationLastLaunchDate = DateTime.Now, LastSyncDate = DateTime.Now });
            Assert.Equal("1", Convert.ToString(IxtaDorerancesManager.load().ColumnId));
        }
    }
}
