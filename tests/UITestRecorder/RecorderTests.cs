using System.Collections.Generic;
using System.Linq;
using System.Text;
using Nokia.MobileDevices.Ymtf;
using Nokia.RecordAndPlay.UITestRecorder;
using nokia.test.applicationtestlib.Enums;
using nokia.test.applicationtestlib.Playback;
using PhoneHost;
using Xunit;

namespace Tests.UITestRecorder
{
    [Collection("PhoneHost")]
    public class RecorderTests
    {
        private static List<BaseItem> ReadTestCases()
        {
            return BaseItem.GetBaseItemsFromString(FileUtils.ReadTextFromFile(RecordersCommon.TEST_CASES_FILE_PATH_ON_DEVICE));
        }

        [Fact]
        public void TapAndPageChanges_AreSavedAsATestCase()
        {
            RecordersCommon.DeleteFilesRelatedToRecording();
            try
            {
                Host host = new Host();
                host.Start("UITestRecorder.Example");
                host.Execute("tap NextButton");
                host.Execute("back");
                Assert.Contains("\"Save test case\"", host.Execute("back") + host.Execute("show"));
                Assert.Contains("[app] Terminate", host.Execute("select ListBox 1"));

                List<BaseItem> items = ReadTestCases();
                Assert.Equal(new[] { typeof(UserActionTestStart), typeof(UserActionTap), typeof(UserActionHardwareButtonBase), typeof(RecordedXmlScreenshot), typeof(UserActionTestFinish) },
                    items.Select(item => item.GetType()));
                UserActionTap tap = (UserActionTap)items[1];
                Assert.Equal("LayoutRoot,NextButton", tap.ElementName);
                Assert.Equal(TargetBy.NameAndCoord, tap.TargetCoordinatesBy);
                Assert.Equal("UITestRecorder.Example.MainPage", tap.PageName);
                Assert.Equal("UITestRecorder.Example.SecondPage", ((UserActionHardwareButtonBase)items[2]).PageName);
                Assert.Contains("<a:string>HyperlinkButton NextButton</a:string>", ((RecordedXmlScreenshot)items[3]).XmlScreenshot);
            }
            finally
            {
                RecordersCommon.DeleteFilesRelatedToRecording();
            }
        }

        [Fact]
        public void ItemsAreReadBackAsWritten_SeparatorsNullsAndNestedItemsIncluded()
        {
            string name = "Grid;1,Row=2\\x\nend";
            var tap = new UserActionTap(12.5, 40, name, 1, 2, 3, 99.25, DeviceOrientationEnum.LandscapeRight, TargetBy.Coordinates, "Page");
            var gesture = new UserActionGesture(new List<UserActionGesture.UserActionGesturePoint>
            {
                new UserActionGesture.UserActionGesturePoint(1, 2, 0, 10, UserActionGesture.UserActionGesturePoint.UserActionGesturePointState.Down, name, 0, 0),
                new UserActionGesture.UserActionGesturePoint(5, 6, 0, 30, UserActionGesture.UserActionGesturePoint.UserActionGesturePointState.Up, null, 0, 0),
            }, null, DeviceOrientationEnum.Portrait, TargetBy.NameAndCoord, "Page");
            var page = new ResponseFromPhoneApplicationPageGeneral { Command = "page" };
            page.ApplicationMenuButtons = new List<ResponseFromPhoneApplicationBarButton> { new ResponseFromPhoneApplicationBarButton { Text = "save; all", ZeroBasedIndex = 1 } };
            var sb = new StringBuilder();
            foreach (BaseItem item in new BaseItem[] { tap, gesture, page }) item.WriteAsText(sb);

            List<BaseItem> items = BaseItem.GetBaseItemsFromString(sb.ToString());

            var readTap = (UserActionTap)items[0];
            Assert.Equal(name, readTap.ElementName);
            Assert.Equal(3, readTap.PopupIndex);
            Assert.Equal(99.25, readTap.TimeOffset);
            Assert.Equal(DeviceOrientationEnum.LandscapeRight, readTap.PageOrientation);
            Assert.Equal(TargetBy.Coordinates, readTap.TargetCoordinatesBy);
            var readGesture = (UserActionGesture)items[1];
            Assert.Null(readGesture.PopupIndex);
            Assert.Equal(new[] { name, null }, readGesture.Gestures.Select(point => point.ElementName));
            Assert.Equal(10, readGesture.TimeOffset);
            var button = ((ResponseFromPhoneApplicationPageGeneral)items[2]).ApplicationMenuButtons.Single();
            Assert.Equal("save; all", button.Text);
            Assert.Equal(1, button.ZeroBasedIndex);
        }

        [Fact]
        public void APageResponsesApplicationBarMode_IsReadBackAsWritten()
        {
            var page = new ResponseFromPhoneApplicationPageGeneral { Command = "page", ApplicationBarMode = "Minimized" };
            var sb = new StringBuilder();
            page.WriteAsText(sb);

            var read = (ResponseFromPhoneApplicationPageGeneral)BaseItem.GetBaseItemsFromString(sb.ToString()).Single();

            Assert.Equal("Minimized", read.ApplicationBarMode);
            Assert.True(page.Equals(read));
        }

        [Fact]
        public void ClearingNotFinishedTestCases_KeepsTheClosedOnesAndTheirSeparation()
        {
            RecordersCommon.DeleteFilesRelatedToRecording();
            try
            {
                RecordersCommon.WriteRecordedItemsToFile(new List<BaseItem>
                {
                    new UserActionTestStart(DeviceOrientationEnum.Portrait), new UserActionTap(1, 1), new UserActionTestFinish(5),
                    new UserActionTestStart(DeviceOrientationEnum.Portrait), new UserActionTap(2, 2),
                    new UserActionTestStart(DeviceOrientationEnum.Portrait), new UserActionTap(3, 3), new UserActionTestFinish(9),
                    new UserActionTestStart(DeviceOrientationEnum.Portrait), new UserActionTap(4, 4),
                });

                RecordersCommon.ClearNotFinishedTestCases();

                Assert.Equal(new double[] { 1, 3 }, ReadTestCases().OfType<UserActionTap>().Select(tap => tap.CoordinateX));
                Assert.Equal(6, ReadTestCases().Count);
                string text = FileUtils.ReadTextFromFile(RecordersCommon.TEST_CASES_FILE_PATH_ON_DEVICE);
                Assert.Equal(2, text.Replace("\r", "").Split("\n\n").Length - 1);
            }
            finally
            {
                RecordersCommon.DeleteFilesRelatedToRecording();
            }
        }
    }
}
