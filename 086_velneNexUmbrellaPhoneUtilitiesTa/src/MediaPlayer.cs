/*
 * Plays media through the phone's built-in player and creates MediaItem instances for callers that
 * hold only the interface.
 */
using System;
using System.Linq;
using Microsoft.Phone.Tasks;
using Microsoft.Devices;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Phone.Utilities.Tasks.Tile.Service;
using System.Windows;

namespace velneNex.Umbrella.Phone.Utilities.Tasks.MediaPlayer
{
    public class MediaPlayer :
        IMediaPlayer
    {
        public void Play(Uri uri)
        {
            var mediaPlayerLauncher = new MediaPlayerLauncher
            {
                Controls = MediaPlaybackControls.All,
                Media = uri,
                Orientation = MediaPlayerOrientation.Landscape,
            };
            mediaPlayerLauncher.Show();
        }

        /// <summary>
        /// Only the item's Uri is used; its title, image and context play no part in playback.
        /// </summary>
        public void Play(IMediaItem item)
        {
            Play(item.Uri);
        }


        public IMediaItem CreateItem(Uri uri)
        {
            return new MediaItem(uri);
        }
    }
}
