/*
 * Exposes a BitmapImage's ImageFailed and ImageOpened events as observables. Both go through
 * FrameworkElementExtensions.FromEventPattern, so the options decide which handler add or remove
 * steps run directly and which are queued on the image's dispatcher. Each result is projected away
 * from EventPattern: a failure yields its exception, and an opening yields Unit.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Views.Extensions
{
    public static class BitmapImageExtensions
    {
        /// <summary>
        /// Yields the ErrorException of each ImageFailed event. With the default options the
        /// image's Dispatcher is read inside FromEventPattern at call time, so a null bitmapImage
        /// fails on the call rather than on subscribe.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "We want to trigger an exception immediately when the argument is null (i.e. when extensions is called on a null reference).")]
        public static IObservable<Exception> ObserveImageFailed(this BitmapImage bitmapImage, FrameworkElementExtensions.UiEventSubscriptionsOptions options = FrameworkElementExtensions.UiEventSubscriptionsOptions.Default)
        {
            return FrameworkElementExtensions.FromEventPattern<EventHandler<ExceptionRoutedEventArgs>, ExceptionRoutedEventArgs>(
                h => bitmapImage.ImageFailed += h,
                h => bitmapImage.ImageFailed -= h,
                bitmapImage,
                options).Select(args => args.EventArgs.ErrorException);
        }

        /// <summary>
        /// Yields one Unit per ImageOpened event, dropping the sender and the RoutedEventArgs.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "We want to trigger an exception immediately when the argument is null (i.e. when extensions is called on a null reference).")]
        public static IObservable<Unit> ObserveImageOpened(this BitmapImage bitmapImage, FrameworkElementExtensions.UiEventSubscriptionsOptions options = FrameworkElementExtensions.UiEventSubscriptionsOptions.Default)
        {
            return FrameworkElementExtensions.FromEventPattern<EventHandler<RoutedEventArgs>, RoutedEventArgs>(
                h => bitmapImage.ImageOpened += h,
                h => bitmapImage.ImageOpened -= h,
                bitmapImage,
                options).SelectUnit();
        }
    }
}
