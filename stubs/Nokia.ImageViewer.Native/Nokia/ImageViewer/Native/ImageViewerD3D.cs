// Stands in for the phone's native Direct3D image viewer (Nokia.ImageViewer.Native.ImageViewerD3D). Nothing is
// drawn: it keeps the image, the screen size, zoom, pan offset (Y up) and rotation, and applies touches and
// manipulations to them. It has no render thread of its own: work handed to BeginInvoke runs at once, in order.
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Nokia.ImageViewer.Native
{
    public sealed class ImageViewerD3D : IImageViewer
    {
        private readonly object _renderLock = new object();
        private int _imageWidth, _imageHeight;
        private byte[] _image;
        private double _screenWidth, _screenHeight;
        private double _zoom = 1, _maxZoom = 1, _tempMaxDelta, _tempMinDelta;
        private double _offsetX, _offsetY, _angle;
        private Rotation _rotation = Rotation.PORTRAIT;
        private BoundsBehaviour _bounds = BoundsBehaviour.DRAG_AND_OVERSHOOT_BOUNDS;
        private bool _panWhenInRotation, _rotationEnabled = true, _zoomingEnabled = true, _movingEnabled = true;
        private ImageOrientationChangedDelegate _orientationChanged;
        private Point? _pointer;

        public Size NativeResolution { get; set; }

        public Size RenderResolution { get; set; }

        /// <summary>The provider a background grid draws this renderer through (here the renderer itself).</summary>
        public object CreateFullscreenContentProvider() { return this; }

        public void BeginInvoke(Action action)
        {
            lock (_renderLock) action();
        }

        public void SetImage(int width, int height, int[] pixels)
        {
            byte[] copy = new byte[pixels.Length * 4];
            System.Buffer.BlockCopy(pixels, 0, copy, 0, copy.Length);
            SetPixels(width, height, copy);
        }

        public void SetImageNow(int width, int height, int[] pixels) { SetImage(width, height, pixels); }

        public void SetImageNow(int width, int height, IBuffer buffer) { SetPixels(width, height, buffer.ToArray()); }

        private void SetPixels(int width, int height, byte[] pixels)
        {
            if (pixels.Length < width * height * 4) throw new ArgumentException("The buffer is smaller than the image.");
            _imageWidth = width;
            _imageHeight = height;
            _image = pixels;
            ResetZoomLevel();
        }

        public void SetScreenDimensions(int width, int height)
        {
            _screenWidth = width;
            _screenHeight = height;
        }

        public void SetMaxZoomLevel(double level)
        {
            _maxZoom = Math.Max(1, level);
            SetZoom(Math.Min(_zoom, _maxZoom));
        }

        public void SetTemporaryMaxZoomLevelDelta(double delta) { _tempMaxDelta = delta; }

        public void SetTemporaryMinZoomLevelDelta(double delta) { _tempMinDelta = delta; }

        public void SetBoundsBehaivior(BoundsBehaviour behaviour) { _bounds = behaviour; }

        public void SetPanWhenInRotation(bool value) { _panWhenInRotation = value; }

        public void SetRotationEnabled(bool value) { _rotationEnabled = value; }

        public void SetZoomingEnabled(bool value) { _zoomingEnabled = value; }

        public void SetMovingEnabled(bool value) { _movingEnabled = value; }

        public void SetImageOrientationChangedDelegate(ImageOrientationChangedDelegate callback) { _orientationChanged = callback; }

        public double GetZoomLevel() { return _zoom; }

        public Point GetOffsetPosition() { return new Point(_offsetX, _offsetY); }

        public Rotation GetRotation() { return _rotation; }

        public void SetRotation(Rotation rotation) { SetRotationNow(rotation); }

        public void SetRotationNow(Rotation rotation)
        {
            _rotation = rotation;
            ResetZoomLevel();
        }

        /// <summary>Zooms to the level (within 1 and the maximum) keeping the screen point over the same spot of the image.</summary>
        public void ZoomAt(Point point, double level)
        {
            double zoom = Math.Max(1, Math.Min(level, _maxZoom));
            _offsetX = (ScreenWidth / 2 - point.X) * (zoom - 1);
            _offsetY = (point.Y - ScreenHeight / 2) * (zoom - 1);
            SetZoom(zoom);
        }

        public void ResetZoomLevel()
        {
            _offsetX = _offsetY = _angle = 0;
            SetZoom(1);
        }

        public void OnPointerPressed(Point point) { _pointer = point; }

        public void OnPointerMoved(Point point)
        {
            if (_pointer == null) return;
            if (_movingEnabled && (_angle == 0 || _panWhenInRotation))
            {
                _offsetX += point.X - _pointer.Value.X;
                _offsetY -= point.Y - _pointer.Value.Y;
                if (_bounds == BoundsBehaviour.STOP_AT_BOUNDS) ClampOffset();
                Notify();
            }
            _pointer = point;
        }

        public void OnPointerReleased(Point point)
        {
            _pointer = null;
            if (_bounds == BoundsBehaviour.DRAG_AND_OVERSHOOT_BOUNDS) { ClampOffset(); Notify(); }
        }

        public void OnManipulationStarted(Point point) { }

        /// <summary>Scales within the maximum plus the temporary delta (and 1 minus its delta), turns by the angle in radians.</summary>
        public void OnManipulationDelta(Point point, double deltaScale, double deltaRotation)
        {
            if (_zoomingEnabled)
                _zoom = Math.Max(1 - _tempMinDelta, Math.Min(_zoom * deltaScale, _maxZoom + _tempMaxDelta));
            if (_rotationEnabled)
                _angle += deltaRotation;
            Notify();
        }

        /// <summary>A zoom left past its limits returns within them when the fingers lift.</summary>
        public void OnManipulationFinished(Point point)
        {
            SetZoom(Math.Max(1, Math.Min(_zoom, _maxZoom)));
        }

        private double ScreenWidth { get { return _screenWidth > 0 ? _screenWidth : RenderResolution.Width; } }

        private double ScreenHeight { get { return _screenHeight > 0 ? _screenHeight : RenderResolution.Height; } }

        private void SetZoom(double zoom)
        {
            _zoom = zoom;
            if (_bounds != BoundsBehaviour.DRAG_OVER_BOUNDS) ClampOffset();
            Notify();
        }

        private void ClampOffset()
        {
            double maxX = ScreenWidth * (_zoom - 1) / 2, maxY = ScreenHeight * (_zoom - 1) / 2;
            _offsetX = Math.Max(-maxX, Math.Min(_offsetX, maxX));
            _offsetY = Math.Max(-maxY, Math.Min(_offsetY, maxY));
        }

        private void Notify()
        {
            ImageOrientationChangedDelegate callback = _orientationChanged;
            if (callback != null) callback((float)_offsetX, (float)_offsetY, (float)_angle, (float)_zoom);
        }
    }
}
