/*
 * Extension methods that give a media item artwork and then play it. The SetImageSource overloads
 * try the requested image first and retry with a default image URI if that attempt fails. The
 * AddToMediaHistoryAndPlay overloads create an item from a media URI, set its title, and either
 * merge a context dictionary or set a page URI to restore. They then set the artwork and, once
 * that sequence ends, add the item to media history and play it on the given scheduler. The
 * paramName and paramValue overloads wrap one pair in a dictionary and delegate.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows;

using System.Diagnostics.CodeAnalysis;

using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Phone.Utilities.Tasks.MediaPlayer
{
    public static class MediaItemExtensions
    {
        public static IAsyncValue<Unit> SetImageSource(this IMediaItem item, Uri imageUri, Uri defaulImageUri)
        {
            // Materialize turns the result into notifications. OnError switches to the default
            // image, OnCompleted maps to an empty sequence, and OnNext values pass through. If the
            // fallback also fails, its error is the one reported.
            return item
                .SetImageSource(imageUri)
                .Materialize()
                .SelectMany(notification =>
                    (notification.Kind == NotificationKind.OnError) ? item.SetImageSource(defaulImageUri) :
                    (notification.Kind != NotificationKind.OnNext) ? Observable.Empty<Unit>() :
                     Observable.Return(notification.Value)).AsAsyncValue();
        }

        /// <summary>
        /// Same fallback as above, but the first attempt takes the artwork from a UI element rather
        /// than a URI.
        /// </summary>
        public static IAsyncValue<Unit> SetImageSource(this IMediaItem item, FrameworkElement imageElement, Uri defaulImageUri)
        {
            return item
                .SetImageSource(imageElement)
                .Materialize()
                .SelectMany(notification =>
                    (notification.Kind == NotificationKind.OnError) ? item.SetImageSource(defaulImageUri) :
                    (notification.Kind != NotificationKind.OnNext) ? Observable.Empty<Unit>() :
                     Observable.Return(notification.Value)).AsAsyncValue();
        }
    }

    public static class MediaPlayerExtensions
    {
        /// <summary>
        /// Adds the item to media history before playback starts.
        /// </summary>
        public static void AddToMediaHistoryAndPlay(this IMediaPlayer player, IMediaItem item)
        {
            item.AddToMediaHistory();
            player.Play(item);
        }

        public static IAsyncValue<Unit> AddToMediaHistoryAndPlay(this IMediaPlayer player
            , IScheduler scheduler
            , Uri mediaUri
            , string title
            , Uri albumArtUri
            , Uri defaultAlbumArtUri
            , IDictionary<string, string> context)
        {
            IMediaItem item = player.CreateItem(mediaUri);
            item.Title = title;
            item.Context.Merge(context);


            // Finally runs when the artwork sequence completes, fails or is disposed, so playback
            // starts whether or not artwork was set; ObserveOn puts that callback on the given
            // scheduler.
            return item
                .SetImageSource(albumArtUri, defaultAlbumArtUri)
                .ObserveOn(scheduler)
                .Finally(() => player.AddToMediaHistoryAndPlay(item))
                .AsAsyncValue();
        }

        public static IAsyncValue<Unit> AddToMediaHistoryAndPlay(this IMediaPlayer player
            , IScheduler scheduler
            , Uri mediaUri
            , string title
            , Uri albumArtUri
            , Uri defaultAlbumArtUri
            , Uri restoreApplicationPageUri)
        {
            IMediaItem item = player.CreateItem(mediaUri);
            item.Title = title;
            // This overload sets a page URI to restore instead of merging a context dictionary.
            item.ApplicationPageUri = restoreApplicationPageUri;

            return item
                .SetImageSource(albumArtUri, defaultAlbumArtUri)
                .ObserveOn(scheduler)
                .Finally(() => player.AddToMediaHistoryAndPlay(item))
                .AsAsyncValue();
        }

        public static IAsyncValue<Unit> AddToMediaHistoryAndPlay(this IMediaPlayer player
            , IScheduler scheduler
            , Uri mediaUri
            , string title
            , FrameworkElement albumArtElement
            , Uri defaultAlbumArtUri
            , IDictionary<string, string> context)
        {
            IMediaItem item = player.CreateItem(mediaUri);
            item.Title = title;
            item.Context.Merge(context);

            return item
                .SetImageSource(albumArtElement, defaultAlbumArtUri)
                .ObserveOn(scheduler)
                .Finally(() => player.AddToMediaHistoryAndPlay(item))
                .AsAsyncValue();
        }

        public static IAsyncValue<Unit> AddToMediaHistoryAndPlay(this IMediaPlayer player
            , IScheduler scheduler
            , Uri mediaUri
            , string title
            , Uri albumArtUri
            , Uri defaultAlbumArtUri
            , string paramName
            , string paramValue)
        {
            // Builds a one-entry dictionary; a null paramName makes the collection initializer
            // throw ArgumentNullException.
            var context = new Dictionary<string, string>
            {
                {paramName, paramValue}
            };

            return player.AddToMediaHistoryAndPlay(scheduler, mediaUri, title, albumArtUri, defaultAlbumArtUri, context);
        }

        public static IAsyncValue<Unit> AddToMediaHistoryAndPlay(this IMediaPlayer player
            , IScheduler scheduler
            , Uri mediaUri
            , string title
            , FrameworkElement albumArtElement
            , Uri defaultAlbumArtUri
            , string paramName
            , string paramValue)
        {
            var context = new Dictionary<string, string>
            {
                {paramName, paramValue}
            };

            // Delegates to the element-based overload that takes a context dictionary.
            return player.AddToMediaHistoryAndPlay(scheduler, mediaUri, title, albumArtElement, defaultAlbumArtUri, context);
        }
    }
}
