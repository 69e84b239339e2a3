using System;
using System.IO;
using System.IO.IsolatedStorage;
using Logging;
using Microsoft.Phone.Info;
using NativeLoggingProxy;
using Xunit;

namespace Tests.Logging
{
    public class LoggingHelperTests : IDisposable
    {
        private readonly IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();

        public LoggingHelperTests()
        {
            DeleteLogs();
            LoggingHelper.LogToFile = true;
        }

        public void Dispose()
        {
            LoggingHelper.LogToFile = false;
            LoggingHelper.SetZone(ZONE_TYPE.ZONE_NONE);
            DeleteLogs();
        }

        private void DeleteLogs()
        {
            foreach (string name in new[] { LoggingHelper.LOG_FILENAME_1, LoggingHelper.LOG_FILENAME_2 })
                if (store.FileExists(name)) store.DeleteFile(name);
        }

        private string Read(string name)
        {
            using (var reader = new StreamReader(store.OpenFile(name, FileMode.Open, FileAccess.Read)))
                return reader.ReadToEnd();
        }

        [Fact]
        public void LogMessage_InAnEnabledZone_IsWrittenToTheLogFile()
        {
            LoggingHelper.SetZone(ZONE_TYPE.ZONE_ERROR | ZONE_TYPE.ZONE_INFO);
            LoggingHelper.LogMessage(ZONE_TYPE.ZONE_INFO, "MainPage", "sync started");

            string log = Read(LoggingHelper.LOG_FILENAME_1);
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d [AP]M \(PID=0x[0-9A-F]{8} TID=0x[0-9A-F]{8}\) \(INFO\) 'MainPage' sync started\r?\n$", log);
        }

        [Fact]
        public void LogMessage_OutsideTheEnabledZones_IsDropped_AndCombinedZonesPrintTheMostSevereLabel()
        {
            LoggingHelper.SetZone(ZONE_TYPE.ZONE_ERROR | ZONE_TYPE.ZONE_TRACE);
            LoggingHelper.LogMessage(ZONE_TYPE.ZONE_INFO, "A", "dropped");
            LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR | ZONE_TYPE.ZONE_WARNING, "B", "dropped too");
            LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE | ZONE_TYPE.ZONE_ERROR, "", "kept");

            string log = Read(LoggingHelper.LOG_FILENAME_1);
            Assert.DoesNotContain("dropped", log);
            Assert.EndsWith("(ERROR) kept" + Environment.NewLine, log);
        }

        [Fact]
        public void LogMessageWithContext_NamesTheCallingMethod()
        {
            LoggingHelper.SetZone(ZONE_TYPE.ZONE_WARNING);
            LoggingHelper.LogMessageWithContext("low space", ZONE_TYPE.ZONE_WARNING);

            Assert.Contains("(WARNING) 'LoggingHelperTests.LogMessageWithContext_NamesTheCallingMethod()' low space", Read(LoggingHelper.LOG_FILENAME_1));
        }

        [Fact]
        public void LogFile_OverItsLimit_IsMovedToTheSecondaryFile()
        {
            LoggingHelper.SetZone(ZONE_TYPE.ZONE_TEST);
            LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TEST, "", new string('x', 200001));
            LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TEST, "", "after rollover");

            Assert.Contains(new string('x', 200001), Read(LoggingHelper.LOG_FILENAME_2));
            Assert.EndsWith("(TEST) after rollover" + Environment.NewLine, Read(LoggingHelper.LOG_FILENAME_1));
        }

        [Fact]
        public void DeviceHelper_AnswersTheNativeLoggersDeviceRequests()
        {
            DeviceHelper.SetProductType("radio");

            Assert.Equal("radio", CNativeDeviceProxy.RequestInfo(DEVICE_INFO.DEVINFO_PRODTYPE));
            Assert.Equal(DeviceStatus.DeviceManufacturer, CNativeDeviceProxy.RequestInfo(DEVICE_INFO.DEVINFO_MANUFACTURER));
            Assert.Equal(Environment.OSVersion.Version.Major.ToString(), CNativeDeviceProxy.RequestInfo(DEVICE_INFO.DEVINFO_OS_MAJOR));
            // A device (not the emulator) sends its unique id as Base64.
            Assert.Equal(Convert.ToBase64String((byte[])DeviceExtendedProperties.GetValue("DeviceUniqueId")),
                CNativeDeviceProxy.RequestInfo(DEVICE_INFO.DEVINFO_DEVICE_ID));
        }
    }
}
