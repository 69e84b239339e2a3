using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Devices;
using Nokia.Beamer.Components.Device;

namespace Nokia.Beamer.Components.UserControls {
    using Microsoft.Phone.Controls;
    using System.Windows.Controls;

    /// <summary>
    /// Owns a rectangle whose fill is a VideoBrush over the camera source, rotated through a
    /// CompositeTransform and mirrored through a PlaneProjection.
    /// </summary>
    public class BaseViewFinder : UserControl {

        // Camera viewfinder display rectangle
        public Rectangle viewFinderRectangle { get; private set; }

        // Brush used to display camera viewfinder image (camera contains a source for it)
        private VideoBrush viewFinderVideoBrush;

        // Camera orientation correction
        private int viewFinderRotation;
        private CompositeTransform viewFinderTransform;

        // Rotates the image along the y axis to mirror horizontally
        private PlaneProjection viewFinderProjection;

        // Zoom level of the viewfinder
        private float zoom = 1.0f;

        // Scale of the cached bitmap
        private readonly double CacheRenderScale = 2.5d;

        // Whether the image should be mirrored horizontally
        private bool mirror;

        private BitmapCache cache;

        public BaseViewFinder () {
            // Create the viewfinder rectangle, its transform and its projection
            this.viewFinderRectangle = new Rectangle ();
            // Centres of 0.5 are relative because the transform is used as the brush's
            // RelativeTransform, so rotation and zoom pivot on the middle of the image.
            this.viewFinderTransform = new CompositeTransform { CenterX = 0.5, CenterY = 0.5, Rotation = 0 };
            this.viewFinderProjection = new PlaneProjection ();
            this.viewFinderRectangle.Projection = this.viewFinderProjection;
        }

        /// <summary>
        /// Helper method used to snap the viewfinder to the orientation.
        /// </summary>
        /// <param name="e">The current orientation changed event arguments.</param>
        public virtual void OnOrientationChanged (OrientationChangedEventArgs e) {
            // Rotate the viewfinder clockwise relative to the viewfinder in portrait up orientation and snap
            // to the new orientation.
            this.viewFinderRotation = e.Orientation == PageOrientation.LandscapeRight ? 180
                                    : e.Orientation == PageOrientation.PortraitUp ? this.mirror ? 270 : 90
                                    : 0;
            this.viewFinderTransform.Rotation = this.viewFinderRotation;

            // Skipped until a size has been set; a new Rectangle has NaN sizes, which fail these
            // comparisons.
            if (this.viewFinderRectangle.Width > 0 && this.viewFinderRectangle.Height > 0) {
                // Keeps the long and short sides and reassigns them so the rectangle stands
                // upright in portrait and lies flat otherwise. Example: 853x480 becomes 480x853 in
                // PortraitUp.
                int renderSize = (int)Math.Max (this.viewFinderRectangle.Width, this.viewFinderRectangle.Height);
                int screenSize = (int)Math.Min (this.viewFinderRectangle.Width, this.viewFinderRectangle.Height);

                // Check if it's portrait mode and adjust bitmap size 
                // accordingly, otherwise the image gets clipped
                if (e.Orientation == PageOrientation.PortraitUp) {
                    this.viewFinderRectangle.Width = screenSize;
                    this.viewFinderRectangle.Height = renderSize;
                }
                else {
                    this.viewFinderRectangle.Width = renderSize;
                    this.viewFinderRectangle.Height = screenSize;
                }
            }
        }

        public virtual void Dispose() {
            this.viewFinderRectangle.Fill = null;
            this.viewFinderVideoBrush = null;
        }

        /// <summary>
        /// Sets the native media object source.
        /// This is the PhotoCaptureDevice (Lumia) or MediaCapture (WinRT) object that will be used as
        /// the source for the VideoBrush that is displayed on the viewfinder rectangle.
        /// </summary>
        /// <param name="source">Native media object source.</param>
        /// <param name="mirror">Whether the image should be mirrored horizontally.</param>
        public void SetVideoBrushSource (object source, bool mirror = false) {
            // Only the first call takes effect; later calls keep the old source and mirror setting
            // until Dispose clears the fill.
            if (this.viewFinderRectangle.Fill != null) {
                return; // it's already assigned, no need for assignment again
            }
            // General viewfinder initialization
            this.viewFinderVideoBrush = new VideoBrush ();
            this.viewFinderVideoBrush.RelativeTransform = this.viewFinderTransform;
            this.viewFinderRectangle.Fill = this.viewFinderVideoBrush;

            this.viewFinderVideoBrush.SetSource (source);
            // Must be set before the next OnOrientationChanged, which picks 90 or 270 from it.
            this.mirror = mirror;
            this.viewFinderProjection.RotationY = mirror ? 180 : 0;
        }

        /// <summary>
        /// Sets the preview size, dimension of viewFinderRectangle will be adjusted 
        /// so aspect ratio of preview resolution will be respected
        /// </summary>
        /// <param name="previewResolution">previewResolution</param>
        public virtual void SetViewFinderAspectRatio (Windows.Foundation.Size previewResolution) {
            // Sizes are worked out in landscape terms, long side as width, and turned back for
            // portrait at the end.
            Size displayResolution = Screen.Size;
            if (Screen.IsPortrait) {
                displayResolution = new Size (displayResolution.Height, displayResolution.Width);
            }
            double previewAspectRatio = previewResolution.Width / previewResolution.Height;
            double displayAspectRatio = displayResolution.Width / displayResolution.Height;
            // A wider preview fills the screen width and is letterboxed; otherwise it fills the
            // height. Example: 1280x720 preview on 800x480 gives 800x450.
            if (previewAspectRatio > displayAspectRatio) {
                // WXGA case scale width
                if (displayResolution.Width == 853) {
                    this.viewFinderRectangle.Width = 852; // correcting bad resolution 853 => 852
                }
                else { 
                    this.viewFinderRectangle.Width = displayResolution.Width;
                }
                this.viewFinderRectangle.Height = Math.Round (displayResolution.Width / previewAspectRatio);
            }
            else {
                // preview ratio is shorter (1:1 = even shorter than 16:9), will be scale by height
                this.viewFinderRectangle.Width = Math.Round (displayResolution.Height * previewAspectRatio);
                this.viewFinderRectangle.Height = displayResolution.Height;
            }
            if (Screen.IsPortrait) {
                // Rotates the computed landscape size into portrait and applies the matching brush
                // rotation.
                this.OnOrientationChanged (new OrientationChangedEventArgs (Screen.Orientation));
            }
        }

        /// <summary>
        /// Zoom level in Real / Hi :)
        /// in other word first zoom start from 1
        /// </summary>
        public float Zoom {
            get {
                return this.zoom;
            }

            set {
                // Exact float comparison; a different value always rescales both axes about the
                // centre.
                if (this.zoom == value) {
                    return; // nothing to do
                }
                this.zoom = value;

                this.viewFinderTransform.ScaleX = value;
                this.viewFinderTransform.ScaleY = value;
                // The bitmap cache is created once, on the first change, and rendered at 2.5 scale
                // so the zoomed preview is cached at higher resolution.
                if (cache == null) {
                    cache = new BitmapCache ();
                    cache.RenderAtScale = CacheRenderScale;
                    this.viewFinderRectangle.CacheMode = cache;
                }
            }
        }
    }
}
