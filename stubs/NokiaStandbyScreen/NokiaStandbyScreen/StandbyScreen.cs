// Stands in for the phone's standby screen SDK (NokiaStandbyScreen.StandbyScreen), the glance screen that shows an
// app's graphic while the phone sleeps. The screen's mode is the registry's [Software\OEM\Nokia\lpmSDK]
// "StandbyMode" dword (0 disabled), read from the file that the NrsRuntime stand-in reads; the lock screen's detailed
// texts are the setting PHONE_LOCKSCREEN ("title|line|line"). The panel is a fixed 720 x 1280 one of 62 x 110 mm;
// a graphic sent to the screen is recorded, with the text drawn into it, for the host to print.
using System;
using System.Linq;
using System.Windows.Media.Imaging;
using NrsRuntime;
using PhoneHostRuntime;

namespace NokiaStandbyScreen
{
    public sealed class StandbyScreen
    {
        public const uint MaxGraphicWidth = 720;
        public const uint MaxGraphicHeight = 320;

        public StandbyScreen(Guid appGuid, string key)
        {
        }

        public bool IsFeatureSupported(APIFeature feature)
        {
            return true;
        }

        public StandbyScreenReturnCode GetStandbyScreenSettings(out StandbyScreenSettings settings)
        {
            CNrsRuntime registry = new CNrsRuntime();
            const string key = @"Software\OEM\Nokia\lpmSDK";
            settings.Mode = registry.FindRegDwordValue(key, "StandbyMode") ? (StandbyScreenMode)registry.GetRegDwordValue(key, "StandbyMode") : StandbyScreenMode.Disabled;
            return StandbyScreenReturnCode.OK;
        }

        public StandbyScreenReturnCode GetLockScreenSnapshot(out LockScreenSnapshot snapshot)
        {
            string[] texts = (Environment.GetEnvironmentVariable("PHONE_LOCKSCREEN") ?? "").Split('|');
            snapshot.DetailedTexts = Enumerable.Range(0, 3).Select(i => i < texts.Length ? texts[i] : "").ToArray();
            return StandbyScreenReturnCode.OK;
        }

        public StandbyScreenReturnCode GetPanelProperties(out PanelProperties properties)
        {
            properties = new PanelProperties { PanelWidthPixels = 720, PanelHeightPixels = 1280, PanelWidthMm = 62, PanelHeightMm = 110 };
            return StandbyScreenReturnCode.OK;
        }

        public StandbyScreenReturnCode GetMaxSystemGraphicSize(out uint width, out uint height)
        {
            width = MaxGraphicWidth;
            height = MaxGraphicHeight;
            return StandbyScreenReturnCode.OK;
        }

        public StandbyScreenReturnCode GetMaxAppGraphicSize(out uint width, out uint height)
        {
            return GetMaxSystemGraphicSize(out width, out height);
        }

        public StandbyScreenReturnCode SetSystemGraphic(WriteableBitmap graphic, BitDepth depth, uint duration, GraphicPersistency persistency,
            GraphicTransparency transparency, SystemGraphicRefreshOption refresh)
        {
            return Show("system graphic", graphic);
        }

        public StandbyScreenReturnCode SetAppGraphic(WriteableBitmap graphic, BitDepth depth, uint duration, GraphicPersistency persistency,
            GraphicTransparency transparency, VerticalAlignment alignment, AppGraphicRefreshOption refresh)
        {
            return Show("app graphic", graphic);
        }

        public StandbyScreenReturnCode ClearSystemGraphic()
        {
            HostRecords.Add("standby", "system graphic cleared");
            return StandbyScreenReturnCode.OK;
        }

        public StandbyScreenReturnCode ClearAppGraphic()
        {
            HostRecords.Add("standby", "app graphic cleared");
            return StandbyScreenReturnCode.OK;
        }

        private static StandbyScreenReturnCode Show(string what, WriteableBitmap graphic)
        {
            if (graphic == null || graphic.PixelWidth > MaxGraphicWidth || graphic.PixelHeight > MaxGraphicHeight) return StandbyScreenReturnCode.Failed;
            HostRecords.Add("standby", what + " " + graphic.PixelWidth + "x" + graphic.PixelHeight + " shows \"" + graphic.RenderedText + "\"");
            return StandbyScreenReturnCode.OK;
        }
    }
}
