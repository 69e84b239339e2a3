using System;
using System.Threading.Tasks;
using System.Windows;
using DraneNo.WindowsPhone8.BackgroundTask.Updaters;
using DraneNo.WindowsPhone8.Model.Models;
using Windows.Phone.System.UserProfile;

namespace DraneNo.WindowsPhone8.Updaters
{
    /// <summary>
    /// Keeps the lock-screen image of the featured item (Shared/ShellContent/lockscreen_{entity}.png)
    /// and shows it when the app provides the lock screen.
    /// </summary>
    public static class LockScreenUpdater
    {
        /// <summary>
        /// The screen's size class, from its scale factor (100 WVGA, 150 720p, 160 WXGA).
        /// </summary>
        public static Task<ScreenSize> GetScreenSize()
        {
            int scale = Application.Current.Host.Content.ScaleFactor;
            return Task.FromResult(scale == 160 ? ScreenSize.WXGA : scale == 150 ? ScreenSize.HD720p : ScreenSize.WVGA);
        }

        public static async Task Update(FeaturedTileData featured)
        {
            if (featured == null)
                return;
            Show(await LiveTileUpdater.SaveImage(featured.LockScreenUri, "lockscreen_" + featured.EntityId));
        }

        /// <summary>
        /// A notification keeps the lock-screen image: the phone shows the main tile's count there.
        /// </summary>
        public static Task Update(NotificationTileData notification)
        {
            return Task.FromResult(0);
        }

        private static void Show(Uri image)
        {
            if (LockScreenManager.IsProvidedByCurrentApplication)
                LockScreen.SetImageUri(new Uri("ms-appdata:///local/" + image.AbsolutePath.TrimStart('/'), UriKind.Absolute));
        }
    }
}
