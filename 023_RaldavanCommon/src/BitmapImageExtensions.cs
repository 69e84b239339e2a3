/*
 * Assigns a bitmap to an image control and returns a task that finishes true when the bitmap
 * raises ImageOpened and false when it raises ImageFailed. Whichever event comes first detaches
 * both handlers, so the task's result is set only once. If neither event is ever raised, the task
 * never completes.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Raldavan.Common
{
    public static class BitmapImageExtensions
    {
        public static Task<bool> WaitForOpenedOrFailed(this BitmapImage bitmapImage, Image image)
        {
            var tcs = new TaskCompletionSource<bool>();

            
            // Both handlers start as null so each lambda can name itself and the other one when it
            // unsubscribes.
            EventHandler<RoutedEventArgs> opened = null;
            EventHandler<ExceptionRoutedEventArgs> failed = null;

            opened = (s, e) =>
            {
                bitmapImage.ImageOpened -= opened;
                bitmapImage.ImageFailed -= failed;

                tcs.SetResult(true);
            };

            failed = (s, e) =>
            {
                bitmapImage.ImageOpened -= opened;
                bitmapImage.ImageFailed -= failed;

                tcs.SetResult(false);
            };

            // Both handlers are attached before Source is set, so neither event can be raised
            // before something is listening.
            bitmapImage.ImageOpened += opened;
            bitmapImage.ImageFailed += failed;

            image.Source = bitmapImage;

            return tcs.Task;
        }
    }
}
