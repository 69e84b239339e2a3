// Stand-in for the phone's native album renderer (AlbumStoreComp.AlbumAPI, Direct3D on its own thread). Nothing is
// drawn: it keeps the content list and which item is shown. Asked for another item (CurrentIndex, a flick key, a
// horizontal swipe of a quarter of the width, a removal), it asks the control for a frame; at the next Render it
// shows that item (clamped to the list) and raises OnIndexChanged and OnIndexSelected. Left goes to the previous
// item, right to the next (mirrored right to left). A video item plays and pauses plainly (no decoding: no duration).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AlbumUserControlInterface;
using Windows.Storage.Streams;
using Buffer = Windows.Storage.Streams.Buffer;

namespace AlbumStoreComp
{
    public sealed class AlbumAPI
    {
        private IMediaContentList list;
        private int count;
        private int currentIndex;
        private int shownIndex = -1;
        private IMediaContentItem shown;
        private bool running;
        private bool flickInteraction = true;
        private float pressX;

        public AlbumAPI(bool useSemanticZoom, bool optimizeForLowMem, bool reserved1, bool reserved2)
        {
        }

        public event RequestAdditionalFrameHandler RequestAdditionalFrame;
        public event IndexChangedHandler OnIndexChanged;
        public event IndexSelectedHandler OnIndexSelected;
        public event FlickStartedHandler OnFlickStarted;
        public event ContentRemovedHandler OnContentRemoved;
        public event MediaEventHandler OnVideoMediaEvent;

        public bool IsRightToLeft { get; set; }
        public float MaxPointerXPosition { get; set; }
        public float MaxPointerYPosition { get; set; }
        public bool VideoAutoPlay { get; set; }
        public bool VideoIsPaused { get; private set; }
        public bool VideoIsEnded { get; private set; }
        public double VideoVolume { get; set; }
        public double VideoCurrentTime { get; set; }

        public double VideoDuration
        {
            get { return double.NaN; }
        }

        public bool VideoIsPlaying
        {
            get { return playing; }
            set { if (value) PlayVideo(); else PauseVideo(); }
        }

        private bool playing;

        public int CurrentIndex
        {
            get { return currentIndex; }
            set { currentIndex = value; RequestFrame(); }
        }

        public bool CurrentIsPlayableMedia
        {
            get { return shown != null && shown.GetMediaContentPlayableSource() != null; }
        }

        public bool CurrentHasVideoPlayer
        {
            get { return CurrentIsPlayableMedia && running; }
        }

        public bool VideoCanPlay
        {
            get { return CurrentIsPlayableMedia; }
        }

        public static void ClearAndFlushD3D()
        {
        }

        public static IBuffer CreateIBuffer(int size)
        {
            Buffer buffer = new Buffer((uint)size);
            buffer.Length = (uint)size;
            return buffer;
        }

        public void SetContent(IMediaContentList contentList, int startIndex, bool rightToLeft, IDictionary<string, string> savedState)
        {
            list = contentList;
            currentIndex = startIndex;
            shownIndex = -1;
            RequestFrame();
        }

        public void StartRenderer(float rawDpiX, float rawDpiY)
        {
            running = true;
            RequestFrame();
        }

        public void StopRenderer()
        {
            running = false;
        }

        public void Render()
        {
            if (running && list != null && shownIndex != currentIndex) ShowAsync(currentIndex);
        }

        private async Task ShowAsync(int index)
        {
            shownIndex = index;
            count = await list.CountAsync();
            if (count == 0)
            {
                shown = null;
                return;
            }
            index = index < 0 ? 0 : (index >= count ? count - 1 : index);
            currentIndex = shownIndex = index;
            PauseVideo();
            shown = await list.GetAtAsync(index);
            IndexChangedHandler changed = OnIndexChanged;
            if (changed != null) changed(this, index, GetCurrentUri());
            IndexSelectedHandler selected = OnIndexSelected;
            if (selected != null) selected(this, index);
            if (VideoAutoPlay) PlayVideo();
        }

        public string GetCurrentUri()
        {
            IMediaContentSource source = shown == null ? null : shown.GetSource();
            return source == null ? null : source.Uri;
        }

        public bool HasCurrentViewFailed()
        {
            return shownIndex >= 0 && count > 0 && (shown == null || shown.GetSource() == null);
        }

        public IRegionOfInterest GetCurrentViewport()
        {
            return null;
        }

        public void OnControlEvent(ControlEventType controlEvent)
        {
            int forward = IsRightToLeft ? -1 : 1;
            switch (controlEvent)
            {
                case ControlEventType.ScrollNext: Flick(1); break;
                case ControlEventType.ScrollPrevious: Flick(-1); break;
                case ControlEventType.FlickRight: Flick(forward); break;
                case ControlEventType.FlickLeft: Flick(-forward); break;
            }
        }

        private void Flick(int step)
        {
            int next = currentIndex + step;
            if (!running || next < 0 || next >= count) return;
            FlickStartedHandler started = OnFlickStarted;
            if (started != null) started(this);
            CurrentIndex = next;
        }

        public async void RemoveContentItemAt(int index)
        {
            IMediaContentItem item = await list.GetAtAsync(index);
            IMediaContentSource source = item == null ? null : item.GetSource();
            list.RemoveAt(index);
            shownIndex = -1;
            RequestFrame();
            ContentRemovedHandler removed = OnContentRemoved;
            if (removed != null) removed(this, source == null ? null : source.Uri);
        }

        public void OnPointerPressedManaged(ulong timestamp, float x, float y, int pointerId)
        {
            pressX = x;
        }

        public void OnPointerMovedManaged(ulong timestamp, float x, float y, int pointerId)
        {
        }

        public void OnPointerReleasedManaged(ulong timestamp, float x, float y, int pointerId)
        {
            // A swipe to the left brings the item on the right.
            if (flickInteraction && MaxPointerXPosition > 0 && Math.Abs(x - pressX) >= MaxPointerXPosition / 4)
                OnControlEvent(x < pressX ? ControlEventType.FlickRight : ControlEventType.FlickLeft);
        }

        public void setFlickInteraction(bool enabled)
        {
            flickInteraction = enabled;
        }

        public void PlayVideo()
        {
            if (!VideoCanPlay || playing) return;
            playing = true;
            VideoIsPaused = false;
            RaiseMediaEvent(MediaEventType.MediaBufferEventTypePlay);
        }

        public void PauseVideo()
        {
            if (!playing) return;
            playing = false;
            VideoIsPaused = true;
            RaiseMediaEvent(MediaEventType.MediaBufferEventTypePause);
        }

        private void RaiseMediaEvent(MediaEventType eventCode)
        {
            MediaEventHandler handler = OnVideoMediaEvent;
            if (handler != null) handler(this, eventCode);
        }

        private void RequestFrame()
        {
            RequestAdditionalFrameHandler handler = RequestAdditionalFrame;
            if (handler != null) handler();
        }

        public void SetOrientation(Orientation orientation)
        {
        }

        public void SetSemanticZoomInitialRadius(float radius)
        {
        }

        public void SetSemanticZoomSpeedMultiplyer(float speedMultiplier)
        {
        }

        public void SetSemanticZoomCenter(float xCenter, float yCenter)
        {
        }

        public void SetSemanticZoomFinalRadius(float radius)
        {
        }

        public void CancelSemanticZoom()
        {
        }

        public void SetErrorMessageImageData(IBuffer pixels, int width, int height)
        {
        }

        public void SetProcessingMessageImageData(IBuffer pixels, int width, int height)
        {
        }

        public void DebugFillTextureCache()
        {
        }

        public void Trim()
        {
        }
    }
}
