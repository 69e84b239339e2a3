using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Views.Controls;

namespace velneNex.Umbrella.Views.Extensions
{
    public static class ImageExtensions
    {
        /// <summary>
        /// Notify the client when the image has been successfully loaded.
        /// </summary>
        /// <param name="image">The Image.</param>
        /// <param name="imageUri">URI of the image.</param>
        /// <param name="createOptions">The bitmap create options.</param>
        /// <returns>The awaitable value to handle both success and error during the loading.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "We want to trigger an exception immediately when the argument is null (i.e. when extensions is called on a null reference).")]
        public static IAsyncValue<Unit> ObserveImageLoaded(this Image image, Uri imageUri, BitmapCreateOptions createOptions = BitmapCreateOptions.None)
        {
            // Deferred so that each subscription builds its own BitmapImage and any constructor
            // failure reaches the async value instead of the caller.
            return AsyncValue.Defer(() => image.ObserveImageLoaded(new BitmapImage(imageUri).Configure(createOptions)));
        }

        /// <summary>
        /// Notify the client when the image has been successfully loaded.
        /// </summary>
        /// <param name="image">The Image.</param>
        /// <param name="stream">Stream containing the encoded image that must be decoded.</param>
        /// <param name="createOptions">The bitmap create options.</param>
        /// <returns>The awaitable value to handle both success and error during the loading.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "We want to trigger an exception immediately when the argument is null (i.e. when extensions is called on a null reference).")]
        public static IAsyncValue<Unit> ObserveImageLoaded(this Image image, Stream stream, BitmapCreateOptions createOptions)
        {
            // Each subscription decodes the same stream again.
            return AsyncValue.Defer(() =>
            {
                var bitmapImage = new BitmapImage();
                bitmapImage.SetSource(stream);
                // Create options are applied after SetSource here, whereas the Uri overload
                // applies them before the source loads.
                bitmapImage.Configure(createOptions);
                return image.ObserveImageLoaded(bitmapImage);
            });
        }

        /// <summary>
        /// Notify the client when the image has been successfully loaded.
        /// </summary>
        /// <param name="image">The Image.</param>
        /// <param name="bitmapImage">The bitmap image.</param>
        /// <returns>The awaitable value to handle both success and error during the loading.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "We want to trigger an exception immediately when the argument is null (i.e. when extensions is called on a null reference).")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "We want to trigger an exception immediately when the argument is null (i.e. when extensions is called on a null reference).")]
        public static IAsyncValue<Unit> ObserveImageLoaded(this Image image, BitmapImage bitmapImage)
        {
            // Note: BitmapImage preserves multi-threading handling for the opening/failed events
            // which we don't need here (our pattern is a GUI context), so we create "safe" 
            // observables by removing the scheduler.
            var imageFailed = bitmapImage.ObserveImageFailed();
            // Source is assigned only on subscribe, after the opened and failed handlers are
            // attached, so an image that opens immediately is not missed. A failure is turned into
            // an error by merging in imageFailed.
            return bitmapImage.ObserveImageOpened()
                .MergeException(imageFailed)
                .DoOnSubscribe(() => image.Source = bitmapImage)
                .AsAsyncValue();
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "The extension is designed to be called on arguments assumed to be valid; which is the same pattern as any normal other instance member method.")]
        static BitmapImage Configure(this BitmapImage bitmapImage, BitmapCreateOptions createOptions)
        {
            bitmapImage.CreateOptions = createOptions;
            return bitmapImage;
        }

        /// <summary>
        /// Notify the client when the image has been successfully loaded.
        /// </summary>
        /// <param name="image">The Image Ex.</param>
        /// <param name="imageUri">URI of the image.</param>
        /// <param name="createOptions">The bitmap create options.</param>
        /// <returns>The awaitable value to handle both success and error during the loading.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "The extension is designed to be called on arguments assumed to be valid; which is the same pattern as any normal other instance member method.")]
        public static IAsyncValue<Unit> ObserveImageLoaded(this ImageEx image, Uri imageUri, BitmapCreateOptions createOptions)
        {
            // Everything runs per subscription, so each subscriber sets the options and the Source
            // again.
            var observable = Observable.Create<Unit>(observer =>
            {
                // Create options must be set before Source below, which starts the load.
                image.ImageCreateOptions = createOptions;

                IObservable<EventPattern<ExceptionRoutedEventArgs>> imageFailed = Observable.FromEventPattern<ExceptionRoutedEventArgs>(
                    h => image.ImageFailed += h,
                    h => image.ImageFailed -= h)
                .Take(1)
                .Do(args =>
                {
                    // ErrorException can be null; a generic exception is substituted so that the
                    // stream still fails instead of completing.
                    Exception exception = args.EventArgs.ErrorException ?? new Exception("ImageFailed");
                    throw exception;
                });

                // The first of opened or failed ends the stream. An open gives one Unit and then
                // completes; a failure throws from the Do above and becomes OnError.
                var subscription = Observable.FromEventPattern<RoutedEventArgs>(
                    h => image.ImageOpened += h,
                    h => image.ImageOpened -= h)
                    .MergeAsObject(imageFailed)
                    .SelectUnit()
                    .Take(1)
                    .Subscribe(observer);

                // Assigned only after both handlers are attached, so a load that completes
                // synchronously still reports its outcome.
                image.Source = imageUri;
                // Disposing detaches both handlers but does not reset Source.
                return subscription;
            });

            return observable.AsAsyncValue();
        }

        /// <summary>
        /// Notify the client when the image has been successfully loaded.
        /// </summary>
        /// <param name="image">The Image Ex.</param>
        /// <param name="imageUri">URI of the image.</param>
        /// <param name="createOptions">The bitmap create options.</param>
        /// <returns>The awaitable value to handle both success and error during the loading.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "The extension is designed to be called on arguments assumed to be valid; which is the same pattern as any normal other instance member method.")]
        public static IAsyncValue<Unit> ObserveDefaultImageLoaded(this ImageEx image, Uri imageUri, BitmapCreateOptions createOptions)
        {
            // Same pattern as ObserveImageLoaded for ImageEx, but applied to the default-image
            // properties and events.
            var observable = Observable.Create<Unit>(observer =>
            {
                // Must be set before DefaultSource below, which starts the load.
                image.DefaultImageCreateOptions = createOptions;

                IObservable<EventPattern<ExceptionRoutedEventArgs>> imageFailed = Observable.FromEventPattern<ExceptionRoutedEventArgs>(
                    h => image.DefaultImageFailed += h,
                    h => image.DefaultImageFailed -= h)
                .Take(1)
                .Do(args =>
                {
                    // A null ErrorException is replaced so that the failure still surfaces as an
                    // error.
                    Exception exception = args.EventArgs.ErrorException ?? new Exception("ImageFailed");
                    throw exception;
                });


                var subscription = Observable.FromEventPattern<RoutedEventArgs>(
                    h => image.DefaultImageOpened += h,
                    h => image.DefaultImageOpened -= h)
                    .MergeAsObject(imageFailed)
                    .SelectUnit()
                    .Take(1)
                    .Subscribe(observer);

                // Set only after the handlers are attached, so that a synchronous outcome is not
                // lost.
                image.DefaultSource = imageUri;
                return subscription;
            });

            return observable.AsAsyncValue();
        }
    }
}
