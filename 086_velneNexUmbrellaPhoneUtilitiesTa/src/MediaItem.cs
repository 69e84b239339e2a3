/*
 * Describes one playable item and builds the media hub entry for it. Its context always starts
 * with the hub flag and may hold the page to restore, which MediaHubIntegrationUriMapper later
 * reads from the relaunch URI. Album art is set asynchronously and is size-checked before it is
 * stored. AddToMediaHistory converts the item and publishes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Devices;
using System.IO;
using velneNex.Umbrella.Extensions;
using System.Windows;
using System.Reactive.Linq;
using velneNex.Umbrella.Phone.Utilities.Tasks.Tile.Service;
using velneNex.Umbrella;
using System.Windows.Controls;
using System.Reactive;

namespace velneNex.Umbrella.Phone.Utilities.Tasks.MediaPlayer
{
    public class MediaItem
    : IMediaItem
    {

        /// <summary>
        /// An image over MediaHistoryItem.MaxImageSize is dropped rather than passed on, so the
        /// entry is published without art. Context entries are merged into the player context.
        /// </summary>
        public static implicit operator MediaHistoryItem(MediaItem item)
        {
            Stream image = null;
            if (item.Image == null || item.Image.Length <= MediaHistoryItem.MaxImageSize)
            {
                image = item.Image;
            }
            var mediaHistory = new MediaHistoryItem
            {
                Title = item.Title,
                ImageStream = image,
            };
            mediaHistory.PlayerContext.Merge(item.Context);
            return mediaHistory;
        }

        public MediaItem(Uri uri)
        {
            Uri = uri;

            // since every access through deep linking uri commes from the media hub, 
            // there is no need to check the current Callee
            Context = new Dictionary<string, string> {
                { MediaHubIntegrationUriMapper.FromMediaHubFlagParameterName, "true" },
            };
        }

        public Uri Uri { get; private set; }

        public string Title { get; set; }

        public Stream Image { get; set; }

        public IDictionary<string, string> Context { get; set; }

        /// <summary>
        /// Stored as a string in Context under the restore key, so it travels in the relaunch URI.
        /// Setting null removes the key.
        /// </summary>
        public Uri ApplicationPageUri
        {
            get
            {
                var value = Context.GetValueOrDefault(MediaHubIntegrationUriMapper.RestoreApplicationPageUriParameterName);
                if (!value.HasValue()) return null;
                return new Uri(value, UriKind.RelativeOrAbsolute);
            }
            set
            {
                if (null == value)
                {
                    Context.Remove(MediaHubIntegrationUriMapper.RestoreApplicationPageUriParameterName);
                }
                else
                {
                    Context[MediaHubIntegrationUriMapper.RestoreApplicationPageUriParameterName] = value.OriginalString;
                }
            }
        }


        public IAsyncValue<Unit> SetImageSource(FrameworkElement element)
        {
            // Rendering runs inside the subscribe function, which emits one stream and then
            // completes.
            return Observable.Create<Stream>(
                observer =>
                {
                    var stream = new MemoryStream();
                    OffscreenRenderer.GenerateAlbumArt(element, stream);

                    observer.OnNext(stream);
                    observer.OnCompleted();
                    return Actions.Null.ToDisposable();
                }
            ).Do(
                stream =>
                {
                    // An oversized image throws here, which the observable reports as an error,
                    // and Image keeps its previous value.
                    if (stream.Length > MediaHistoryItem.MaxImageSize)
                    {
                        throw new ArgumentOutOfRangeException("stream", "Image is too big. Cannot be used as album art");
                    }
                    Image = stream;
                }
            ).Select(_ => new Unit()).AsAsyncValue();
        }

        /// <summary>
        /// Same size check as above, applied to the stream read from the URI.
        /// </summary>
        public IAsyncValue<Unit> SetImageSource(Uri uri)
        {
            return uri.GetStream().Do(
                stream =>
                {
                    if (stream.Length > MediaHistoryItem.MaxImageSize)
                    {
                        throw new ArgumentOutOfRangeException("stream", "Image is too big. Cannot be used as album art");
                    }
                    Image = stream;
                }
            ).Select(_ => new Unit()).AsAsyncValue();
        }

        /// <summary>
        /// Goes through the implicit conversion, so the size filtering and context merge apply.
        /// </summary>
        public void AddToMediaHistory()
        {
            ((MediaHistoryItem)this).AddToMediaHistory();
        }
    }
}
