// Stands in for the phone's native single-photo viewer component (SinglePhotoViewerComp.Direct3DBackground). Nothing
// is drawn: it keeps the content, the region of interest (ROI) and the viewer's settings. A quarter turn and a crop
// aspect change the ROI and report it; a save renders the ROI of the content into a JPEG of the asked size (through
// the imaging SDK's replacement).
using System;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Nokia.Graphics.Imaging;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace SinglePhotoViewerComp
{
    public sealed class Direct3DBackground
    {
        private MediaContentList _content;
        private int _index;
        private Size _imageSize;
        private RegionOfInterestPRT _roi = new RegionOfInterestPRT { Center = new Point(0.5, 0.5), Size = new Size(1, 1) };

        public event ROIChangedHandler ROIChanged;

        public event TileStatusChangedHandler TileStatusChanged;

        public event BadBackBufferHandler BadBackBuffer;

        public bool CommandEnqueued { get; private set; }

        public bool AnimationRunning { get; private set; }

        public bool VerificationMode { get; set; }

        public bool TouchEnabled { get; set; }

        public bool ContinuousRendering { get; set; }

        public bool UserRotationEnabled { get; private set; }

        public Orientation Orientation { get; private set; }

        public Size WindowBounds { get; set; }

        public Size NativeResolution { get; set; }

        public Size RenderResolution { get; set; }

        /// <summary>The stand-in reads no Exif.</summary>
        public Exif Exif { get { return null; } }

        public RegionOfInterestPRT ROI
        {
            get { return _roi; }
            set { _roi = value; }
        }

        /// <summary>The provider a background grid draws the viewer through (here the viewer itself).</summary>
        public object CreateContentProvider() { return this; }

        public void SetOrientation(Orientation orientation) { Orientation = orientation; }

        public void SetVerificationMode(bool enable, RegionOfInterestPRT roi)
        {
            VerificationMode = enable;
            _roi = roi;
        }

        public void SetUserRotationEnabled(bool enabled) { UserRotationEnabled = enabled; }

        public Size GetImageSize(MediaContentList list, int index)
        {
            using (var source = new BufferImageSource(Read(list.GetAt(index)).AsBuffer()))
            {
                return source.GetInfoAsync().AsTask().Result.ImageSize;
            }
        }

        /// <summary>Shows the item; the view starts at the viewed ROI, the target ROI is where it settles.</summary>
        public void SetContent(MediaContentList list, int index, RegionOfInterestPRT startRoi, RegionOfInterestPRT viewedRoi, bool animate,
            bool verificationMode, float fadeInTime, RegionOfInterestPRT targetRoi, int sharpening)
        {
            _content = list;
            _index = index;
            _imageSize = GetImageSize(list, index);
            VerificationMode = verificationMode;
            _roi = targetRoi;
            if (TileStatusChanged != null) TileStatusChanged(this, TileStatus.Idle);
        }

        public void StartRenderer() { }

        public void OnPointerPressedManaged(ulong timestamp, float x, float y, int id) { }

        public void OnPointerMovedManaged(ulong timestamp, float x, float y, int id) { }

        public void OnPointerReleasedManaged(ulong timestamp, float x, float y, int id) { }

        public void Rotate90() { RotateNext90(); }

        /// <summary>Turns the ROI a quarter counter-clockwise: its sides swap within the image.</summary>
        public void RotateNext90()
        {
            double width = _roi.Size.Height * _imageSize.Height / _imageSize.Width;
            double height = _roi.Size.Width * _imageSize.Width / _imageSize.Height;
            float angle = (float)((_roi.Angle + Math.PI / 2) % (2 * Math.PI));
            Report(new RegionOfInterestPRT { Center = _roi.Center, Size = new Size(width, height), Angle = angle });
        }

        /// <summary>The ROI becomes the largest centred region of that width-to-height aspect in the turned image.</summary>
        public void SetRestrictionMarginsAspectRatio(float aspect)
        {
            bool turned = Math.Abs(Math.Sin(_roi.Angle)) > 0.5;
            double availableWidth = turned ? _imageSize.Height : _imageSize.Width;
            double availableHeight = turned ? _imageSize.Width : _imageSize.Height;
            double width = Math.Min(availableWidth, availableHeight * aspect);
            double height = width / aspect;
            Report(new RegionOfInterestPRT { Center = new Point(0.5, 0.5), Size = new Size(width / _imageSize.Width, height / _imageSize.Height), Angle = _roi.Angle });
        }

        /// <summary>Renders the ROI (turned by its angle) into a JPEG of the output size; sharpening is not applied.</summary>
        public IAsyncOperation<IBuffer> SaveAsync(Point center, Size size, float angle, Size outputSize, float sharpness)
        {
            return Render(center, size, angle, outputSize).AsAsyncOperation();
        }

        private async Task<IBuffer> Render(Point center, Size size, float angle, Size outputSize)
        {
            var pivot = new Point(center.X * _imageSize.Width, center.Y * _imageSize.Height);
            double width = size.Width * _imageSize.Width, height = size.Height * _imageSize.Height;
            var area = new Rect(pivot.X - width / 2, pivot.Y - height / 2, width, height);
            var output = new Bitmap(new Size(Math.Round(outputSize.Width), Math.Round(outputSize.Height)), ColorMode.Bgra8888);
            using (var source = new BufferImageSource(Read(_content.GetAt(_index)).AsBuffer()))
            {
                var region = new FilterEffect(source) { Filters = new[] { new ReframingFilter(area, angle * 180 / Math.PI, pivot) } };
                await region.GetBitmapAsync(output, OutputOption.Stretch).AsTask();
            }
            return await new JpegRenderer(new BitmapImageSource(output)).RenderAsync().AsTask();
        }

        private static byte[] Read(MediaContentItem item)
        {
            return item.Buffer != null ? item.Buffer.ToArray() : File.ReadAllBytes(item.Uri);
        }

        private void Report(RegionOfInterestPRT roi)
        {
            _roi = roi;
            if (ROIChanged != null) ROIChanged(this, roi);
        }
    }
}
