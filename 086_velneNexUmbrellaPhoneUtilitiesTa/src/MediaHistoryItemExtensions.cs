using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Devices;
using System.IO;

namespace velneNex.Umbrella.Phone.Utilities.Tasks.MediaPlayer
{
    public static class MediaHistoryItemExtensions
    {
        /// <summary>
        /// Sets the item as now playing, then writes it to the recent history. A non-seekable image
        /// stream is replaced on the item by a seekable in-memory copy so its position can be
        /// restored between the two steps.
        /// </summary>
        public static void AddToMediaHistory(this MediaHistoryItem mediaHistory)
        {
            // NOTE: A bug in MediaHistory component will prevent the task from logging into the media hub log. 
            long imageStreamPosition = 0;
            if (mediaHistory.ImageStream != null)
            {
                imageStreamPosition = mediaHistory.ImageStream.CanSeek ? mediaHistory.ImageStream.Position : 0;
                // A non-seekable stream is read to its end here, so the copy starts from position
                // 0 instead of the original position.
                if (!mediaHistory.ImageStream.CanSeek)
                {
                    // user only buffering by none seek stream
                    var source = mediaHistory.ImageStream;
                    var fullBufferStream = new MemoryStream();
                    source.CopyTo(fullBufferStream);
                    imageStreamPosition = 0;
                    mediaHistory.ImageStream = fullBufferStream;
                    mediaHistory.ImageStream.Position = imageStreamPosition;
                }
            }
            // Assinging to now playing, causes the media hub to copy the ImageStream, forwarding its position to the end
            MediaHistory.Instance.NowPlaying = mediaHistory;
            // resetting position
            if (mediaHistory.ImageStream != null)
            {
                // Without this rewind, WriteRecentPlay would read the image from the end of the
                // stream and get no bytes.
                mediaHistory.ImageStream.Position = imageStreamPosition;
            }
            MediaHistory.Instance.WriteRecentPlay(mediaHistory);
        }
    }
}
