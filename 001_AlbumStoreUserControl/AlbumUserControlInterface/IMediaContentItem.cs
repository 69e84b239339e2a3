using System;

namespace AlbumUserControlInterface
{
    /// <summary>
    /// One photo or video of the list: its sources and its caption.
    /// </summary>
    public interface IMediaContentItem
    {
        bool CaptionEditingAllowed { get; }
        string CaptionText { get; }
        DateTimeOffset CaptureTime { get; }
        DominantColorData DominantColor { get; set; }
        bool LoopVideoPlayback { get; }
        bool ShowPlayButton { get; }
        bool IsProcessing { get; }

        void DisposeSources();
        IMediaContentSource GetSource();
        IMediaContentSource GetRichContentSource();
        IMediaContentSource GetPreviewSource();
        IMediaContentPlayableSource GetMediaContentPlayableSource();
        IRelatedVideoItem GetRelatedVideoItem();
    }
}
