/*
 * Displays an image through a native Direct3D renderer held in m_d3dInterop and turns touch input
 * into calls on it. Mouse-button events forward single-pointer presses, moves and releases in
 * DrawingSurface coordinates. Manipulation events forward pinch scale and a rotation delta
 * computed from the previous and current finger pair. Most setters store the value in a backing
 * field for their getter and hand the native call to the interop's BeginInvoke; SetImageNow,
 * ZoomAt and ResetZoom call it directly. Grid must be assigned before InitRendering installs the
 * renderer's content provider. MapToImageCoordinates reads zoom, offset and rotation back from the
 * renderer and needs ImageSize to be set.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Nokia.ImageViewer.Native;
using Windows.Foundation;
using Point = System.Windows.Point;
using Size = Windows.Foundation.Size;
using UserControl=System.Windows.Controls.UserControl;

namespace ImageViewerD3D
{
    public partial class ImageViewerControl : UserControl
    {
        /// <summary>
        /// The one renderer instance every member talks to; AsImageViewer hands out this same
        /// object.
        /// </summary>
        private readonly Nokia.ImageViewer.Native.ImageViewerD3D m_d3dInterop = new Nokia.ImageViewer.Native.ImageViewerD3D();
        /// <summary>
        /// Primary contact from the last pinch delta; an X of -1 means there is no earlier sample,
        /// so CalculateRotationAngle returns 0 for the next delta.
        /// </summary>
        private Point previousTouchFingerOnePoint = new Point (-1,-1);
        /// <summary>
        /// Secondary contact from the last pinch delta, paired with previousTouchFingerOnePoint to
        /// form the previous finger line.
        /// </summary>
        private Point previousTouchFingerTwoPoint = new Point (-1,-1);

        /// <summary>
        /// When true, OnLayoutUpdated pushes the control's actual size as the screen dimensions; it
        /// starts false and SetScreenDimension clears it.
        /// </summary>
        private bool autosetDimension = false;

        

        /// <summary>
        /// Native resolution is the logical content size times ScaleFactor (a percentage), rounded
        /// to the nearest pixel by Floor(x + 0.5); e.g. 480 x 800 at ScaleFactor 150 gives 720 x
        /// 1200. Render resolution is set equal to it, and the 4.0 default goes through the
        /// MaxZoomLevel setter so it reaches the renderer as well.
        /// </summary>
        public ImageViewerControl()
        {
            InitializeComponent();
            m_d3dInterop.NativeResolution =
                new Windows.Foundation.Size(
                    (float) Math.Floor(Application.Current.Host.Content.ActualWidth*Application.Current.Host.Content.ScaleFactor/100.0 +
                                       0.5),
                    (float) Math.Floor(Application.Current.Host.Content.ActualHeight*Application.Current.Host.Content.ScaleFactor/
                                       100.0 + 0.5));
            m_d3dInterop.RenderResolution = m_d3dInterop.NativeResolution;

            MaxZoomLevel = 4.0;
        }


        public void InitRendering()
        {
            // Grid must already be assigned; its background becomes the renderer's fullscreen
            // content provider, which is what makes frames appear.
            Grid.SetBackgroundContentProvider(m_d3dInterop.CreateFullscreenContentProvider());
        }
        public void DeInitRendering()
        {
            // Passing null detaches the renderer from the grid's background.
            Grid.SetBackgroundContentProvider(null);
        }

        
        /// <summary>
        /// Sets an image for viewing.
        /// WIll perform copy operation from given writeable bitmap
        /// </summary>
        /// <param name="writeableBitmap">Source bitmap</param>
        public void SetImage(WriteableBitmap writeableBitmap)
        {
            // The lambda reads the bitmap's size and Pixels when BeginInvoke runs it, not when
            // SetImage is called, so it copies whatever the pixels hold at that moment.
            m_d3dInterop.BeginInvoke(() =>
            {
                m_d3dInterop.SetImage(writeableBitmap.PixelWidth, writeableBitmap.PixelHeight, writeableBitmap.Pixels);
            });
        }

        /// <summary>
        /// Calls the renderer directly on the calling thread instead of going through BeginInvoke.
        /// </summary>
        public void SetImageNow(WriteableBitmap writeableBitmap)
        {
            m_d3dInterop.SetImageNow(writeableBitmap.PixelWidth, writeableBitmap.PixelHeight, writeableBitmap.Pixels);
        }

        /// <summary>
        /// A raw buffer carries no dimensions, so the caller supplies width and height for it.
        /// </summary>
        public void SetImageNow(int width, int height, Windows.Storage.Streams.IBuffer buffer)
        {
            m_d3dInterop.SetImageNow(width, height, buffer);
        }


        /// <summary>
        /// Clearing autosetDimension keeps layout updates from overwriting dimensions set
        /// explicitly here.
        /// </summary>
        public void SetScreenDimension(int width, int height)
        {
            autosetDimension = false;
            m_d3dInterop.SetScreenDimensions(width, height);
        }

        /// <summary>
        /// The getter returns the stored field, so it reflects the last assignment even before the
        /// renderer has received it.
        /// </summary>
        public double MaxZoomLevel
        {
            get
            {
                return _maxZoomLevel;
            }
            set
            {
                _maxZoomLevel = value;
                // This lambda reads _maxZoomLevel when it runs rather than capturing value, so
                // after two quick assignments both actions apply the later value.
                m_d3dInterop.BeginInvoke(() =>
                    {
                        m_d3dInterop.SetMaxZoomLevel(_maxZoomLevel);
                    });
            }
        }

        /// <summary>
        /// Backing delegate for ImagePropertiesChanged; ImageOrientationChanged invokes it.
        /// </summary>
        private ImagePropertiesChangedCallback _imagePropertiesChanged;

        /// <summary>
        /// add and remove retry with CompareExchange until the field still holds the delegate that
        /// was read, so a concurrent change forces a retry rather than losing a handler. Combine
        /// with a null field yields just the new handler, and removing the last handler leaves
        /// null.
        /// </summary>
        public event ImagePropertiesChangedCallback ImagePropertiesChanged
        {
            add
            {
                ImagePropertiesChangedCallback oldHandler;
                ImagePropertiesChangedCallback newHandler;
                do
                {
                    oldHandler = _imagePropertiesChanged;
                    newHandler = (ImagePropertiesChangedCallback) Delegate.Combine(oldHandler, value);
                } while (System.Threading.Interlocked.CompareExchange(ref _imagePropertiesChanged, newHandler, oldHandler) != oldHandler);
            }
            remove
            {
                ImagePropertiesChangedCallback oldHandler;
                ImagePropertiesChangedCallback newHandler;
                do
                {
                    oldHandler = _imagePropertiesChanged;
                    newHandler = (ImagePropertiesChangedCallback) Delegate.Remove(oldHandler, value);
                } while (System.Threading.Interlocked.CompareExchange(ref _imagePropertiesChanged, newHandler, oldHandler) != oldHandler);
            }
        }

        /// <summary>
        /// Converts the point to the Windows.Foundation type and calls the renderer directly,
        /// without BeginInvoke.
        /// </summary>
        public void ZoomAt(Point point, double zoomLevel)
        {
            m_d3dInterop.ZoomAt(new Windows.Foundation.Point(point.X, point.Y), zoomLevel);
        }

        public void ResetZoom()
        {
            m_d3dInterop.ResetZoomLevel();
        }

        private double _maxZoomLevel;

        /// <summary>
        /// The casts truncate fractional sizes, e.g. an ActualWidth of 479.6 becomes 479.
        /// </summary>
        private void OnLayoutUpdated(object sender, EventArgs eventArgs)
        {
            if (autosetDimension)
            {
                SetScreenDimension((int)ActualWidth, (int)ActualHeight);
            }
        }

        /// <summary>
        /// Callback that EnableImageOrientationChangeEvents registers with the renderer; it passes
        /// position, rotation and scale on unchanged, and does nothing when there are no
        /// subscribers.
        /// </summary>
        private void ImageOrientationChanged(float posx, float posy, float rot, float scale)
        {
            if (_imagePropertiesChanged != null)
            {
                _imagePropertiesChanged(posx,posy,rot,scale);
            }
        }

        /// <summary>
        /// Pointer positions are taken relative to DrawingSurface, not to this control.
        /// </summary>
        private void LayoutRoot_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Point p = e.GetPosition(DrawingSurface);

            m_d3dInterop.OnPointerPressed(new Windows.Foundation.Point(p.X, p.Y));
        }

        private void LayoutRoot_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Point p = e.GetPosition(DrawingSurface);

            m_d3dInterop.OnPointerReleased(new Windows.Foundation.Point(p.X, p.Y));

        }

        private void LayoutRoot_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Point p = e.GetPosition(DrawingSurface);

            m_d3dInterop.OnPointerMoved(new Windows.Foundation.Point (p.X, p.Y));
        }

        /// <summary>
        /// The manipulation origin is forwarded unchanged to start the renderer's gesture.
        /// </summary>
        private void Mani_Started(object sender, System.Windows.Input.ManipulationStartedEventArgs e)
        {
            Point p = e.ManipulationOrigin;
            
            m_d3dInterop.OnManipulationStarted(new Windows.Foundation.Point (p.X, p.Y));
        }


        private void Mani_Completed(object sender, System.Windows.Input.ManipulationCompletedEventArgs e)
        {
            // With the sentinel X restored, the first delta of the next pinch carries zero
            // rotation instead of an angle measured against the previous gesture's fingers.
            previousTouchFingerOnePoint.X = -1;
            previousTouchFingerTwoPoint.Y = -1;
            Point p = e.ManipulationOrigin;
            m_d3dInterop.OnManipulationFinished(new Windows.Foundation.Point(p.X, p.Y));
        }

        /// <summary>
        /// Double tap toggles zoom: at 1x or below it zooms to 2x at the tap point, and above 1x
        /// (for example 1.5x) it resets the zoom.
        /// </summary>
        private void DrawingSurface_DoubleTap_1(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (EnableDoubleTapToZoom)
            {
                if(m_d3dInterop.GetZoomLevel()<=1)
                {
                    Point p = e.GetPosition(DrawingSurface);
                    m_d3dInterop.ZoomAt(new Windows.Foundation.Point(p.X, p.Y), 2);
                }
                else
                {
                    m_d3dInterop.ResetZoomLevel();
                }

            }
        }

    
        /// <summary>
        /// Only deltas that carry a PinchManipulation, that is two-finger gestures, reach the
        /// renderer from here.
        /// </summary>
        private void Mani_Delta(object sender, System.Windows.Input.ManipulationDeltaEventArgs e)
        {
            PinchManipulation pinchManipulation = e.PinchManipulation;

            if (pinchManipulation != null)
            {
                Point origin = e.ManipulationOrigin;
                // Angle difference between the previous and current finger angle
                double deltaRotationAngle = this.CalculateRotationAngle(pinchManipulation);

                // CalculateRotationAngle has already stored the current contacts, so this test
                // sees the new primary contact rather than the value from before the call.
                if (previousTouchFingerOnePoint.X != -1)
                {
                    // The origin is mapped from DrawingSurface space into this control's space
                    // before being sent with the pinch's DeltaScale and the rotation delta in
                    // radians.
                    var translatedPoint = DrawingSurface.TransformToVisual(this).Transform(new Point(origin.X, origin.Y));
                    m_d3dInterop.OnManipulationDelta(new Windows.Foundation.Point (translatedPoint.X, translatedPoint.Y), pinchManipulation.DeltaScale, deltaRotationAngle);
                }
            }
        }


        /// <summary>
        /// Finds the angle between 2 lines. The angle starts 
        /// from first line in clockwise direction.
        /// </summary>
        /// <param name="firstLineStart">The starting point of the first line</param>
        /// <param name="firstLineEnd">The end point of the first line</param>
        /// <param name="secondLineStart">The starting point of the second line</param>
        /// <param name="secondLineEnd">The end point of the second line</param>
        /// <returns>The angle</returns>
        private static double AngleBetweenTwoLines(Point firstLineStart, Point firstLineEnd, Point secondLineStart, Point secondLineEnd)
        {
            double deltaXFirstLine = firstLineEnd.X - firstLineStart.X;
            double deltaYFirstLine = firstLineEnd.Y - firstLineStart.Y;

            double deltaXSecondLine = secondLineEnd.X - secondLineStart.X;
            double deltaYSecondLine = secondLineEnd.Y - secondLineStart.Y;

            // Atan2 gives each line's direction in radians within -pi..pi and copes with vertical
            // lines (zero delta X) without dividing; e.g. (0,0)-(10,0) then (0,0)-(0,10) gives 0
            // and pi/2, a difference of pi/2.
            double firstLineSlope = Math.Atan2(deltaYFirstLine, deltaXFirstLine);
            double secondLineSlope = Math.Atan2(deltaYSecondLine, deltaXSecondLine);

            // The difference is normalised to lie within -pi..pi. Lines at +170 degrees and then
            // -170 degrees give +20 degrees.
            double angle = secondLineSlope - firstLineSlope;
            if (angle > Math.PI)
            {
                angle -= 2 * Math.PI;
            }
            else if (angle < -Math.PI)
            {
                angle += 2 * Math.PI;
            }
            return angle;
        }

        /// <summary>
        /// Calculates the delta of the the rotation angle from manipulation
        /// </summary>
        /// <param name="pinchManipulation">Pinch manipulation object</param>
        /// <returns>Delta of rotation angle</returns>
        private double CalculateRotationAngle(PinchManipulation pinchManipulation)
        {
            // The current pinch's two contacts form the line compared against the previous pair.
            Point currentFingerOnePoint = pinchManipulation.Current.PrimaryContact;
            Point currentFingerTwoPoint = pinchManipulation.Current.SecondaryContact;
            // Stays 0 when there is no earlier finger pair to compare against.
            double deltaRotationAngle = 0;

            // We can get the angle difference only if the previous
            // finger point was set.
            if (previousTouchFingerOnePoint.X != -1)
            {
                // Calculate the angle difference between the previous and current finger angle
                deltaRotationAngle = AngleBetweenTwoLines(previousTouchFingerOnePoint, previousTouchFingerTwoPoint, currentFingerOnePoint, currentFingerTwoPoint);
            }

            // Finger points for next iteration
            previousTouchFingerOnePoint = currentFingerOnePoint;
            previousTouchFingerTwoPoint = currentFingerTwoPoint;

            return deltaRotationAngle;
        }

        /// <summary>
        /// Returns the interop object itself, so changes made through it bypass this control's
        /// backing fields and its getters won't reflect them.
        /// </summary>
        public IImageViewer AsImageViewer ()
        {
            return m_d3dInterop;
        }

        /// <summary>
        /// Mirrors the renderer's BoundsBehaviour values one-to-one; the setter below translates
        /// each member.
        /// </summary>
        public enum BoundsBehaviourFlags
        {
            DragAndOvershootBounds,
            DragOverBounds,
            StopAtBounds
        }

        private BoundsBehaviourFlags _boundsBehaviourFlag;

        public BoundsBehaviourFlags BoundsBehaviourFlag
        {
            get { return _boundsBehaviourFlag;}
            set 
            {
                _boundsBehaviourFlag = value;

                // Each named member is passed to the renderer as its matching native value; any
                // other numeric enum value is stored but nothing is sent.
                switch (value)
                {
                    case BoundsBehaviourFlags.DragAndOvershootBounds:
                        m_d3dInterop.BeginInvoke(() =>
                        {
                            m_d3dInterop.SetBoundsBehaivior(BoundsBehaviour.DRAG_AND_OVERSHOOT_BOUNDS);
                        });
                        break;
                    case BoundsBehaviourFlags.DragOverBounds:
                        m_d3dInterop.BeginInvoke(() =>
                        {
                            m_d3dInterop.SetBoundsBehaivior(BoundsBehaviour.DRAG_OVER_BOUNDS);
                        });
                        break;
                    case BoundsBehaviourFlags.StopAtBounds:
                        m_d3dInterop.BeginInvoke(() =>
                        {
                            m_d3dInterop.SetBoundsBehaivior(BoundsBehaviour.STOP_AT_BOUNDS);
                        });
                        break;
                }
 
            }
        }



        private bool _panWhenInRotation;
        
        public bool PanWhenInRotation
        {
            get { return _panWhenInRotation; }

            // This setter and the toggle and zoom-delta setters below capture value in their
            // lambdas, so each action BeginInvoke runs applies the value from its own assignment.
            set
            {
                _panWhenInRotation = value;

                m_d3dInterop.BeginInvoke(() =>
                    {
                        m_d3dInterop.SetPanWhenInRotation(value);
                    });
            }
        }

        private bool _rotationEnabled;

        public bool RotationEnabled
        {
            get
            {
                return _rotationEnabled;
            }
            set
            {
                _rotationEnabled = value;

                m_d3dInterop.BeginInvoke(() =>
                    {
                        m_d3dInterop.SetRotationEnabled(value);
                    });
            }
        }

        private bool _zoomingEnabled;

        public bool ZoomingEnabled
        {
            get
            {
                return _zoomingEnabled;
            }
            set
            {
                _zoomingEnabled = value;

                m_d3dInterop.BeginInvoke(() =>
                    {
                        m_d3dInterop.SetZoomingEnabled(value);
                    });
            }
        }

        private bool _movingEnabled;

        public bool MovingEnabled
        {
            get
            {
                return _movingEnabled;
            }
            set
            {
                _movingEnabled = value;

                m_d3dInterop.BeginInvoke(() =>
                    {
                        m_d3dInterop.SetMovingEnabled(value);
                    });
            }
        }

        /// <summary>
        /// Unlike the other properties it has no backing field; each read asks the renderer for its
        /// current zoom.
        /// </summary>
        public double ZoomLevel
        {
            get
            {
                return m_d3dInterop.GetZoomLevel();
            }
        }

        private double _temporaryMaxZoomLevelDelta;

        public double TemporaryMaxZoomLevelDelta
        {
            get
            {
                return _temporaryMaxZoomLevelDelta;
            }
            set
            {
                _temporaryMaxZoomLevelDelta = value;

                m_d3dInterop.BeginInvoke(() =>
                    {
                        m_d3dInterop.SetTemporaryMaxZoomLevelDelta(value);
                    });
            }
        }

        private double _temporaryMinZoomLevelDelta;

        public double TemporaryMinZoomLevelDelta
        {
            get
            {
                return _temporaryMinZoomLevelDelta;
            }
            set
            {
                _temporaryMinZoomLevelDelta = value;

                m_d3dInterop.BeginInvoke(() =>
                    {
                        m_d3dInterop.SetTemporaryMinZoomLevelDelta(value);
                    });
            }
        }


        /// <summary>
        /// Turns a display tap into image coordinates normalized so 0..1 spans the image on each
        /// axis. The tap is divided by the content size, then each axis is undone either as a
        /// centered fit or as a zoomed overflow shifted by the renderer's pan offset.
        /// </summary>
        public Point MapToImageCoordinates(Point displayTapCoordinates)
        {
            double innerleft = 0;
            double innertop = 0;
            double scaleX = 1;
            double scaleY = 1;
            double scale = 0;
            double innerScale = 0;

            var point = new Point(); 

            // Offset and zoom are read from the renderer now, so settings whose BeginInvoke
            // actions haven't run yet are not included.
            var offset = m_d3dInterop.GetOffsetPosition();
            double zoomLevel = m_d3dInterop.GetZoomLevel();

            // get which orientation we have
            var orientation = m_d3dInterop.GetRotation();
            // Portrait: the tap's X is divided by content width and its Y by content height.
            if (orientation == Rotation.PORTRAIT)
            {
                displayTapCoordinates.X /= Application.Current.Host.Content.ActualWidth;
                displayTapCoordinates.Y /= Application.Current.Host.Content.ActualHeight;
                // Floating-point division: a zero or unset ImageSize yields NaN or infinity rather
                // than an exception.
                var imageRatio = ImageSize.Height/ImageSize.Width;


                var dispRatio = m_d3dInterop.RenderResolution.Height/
                                m_d3dInterop.RenderResolution.Width;

                // A relatively wider image (height/width below the display's) fills the width, so
                // X scales by the zoom and Y by the zoom times the ratio of the two ratios;
                // otherwise the roles swap.
                if(imageRatio < dispRatio)
                {
                    innerScale = imageRatio/dispRatio*zoomLevel;
                    scale = zoomLevel;
                    
                }
                else
                {
                    scale = dispRatio/imageRatio*zoomLevel;
                    innerScale = zoomLevel;


                }

                // Above 1 the image overflows horizontally. widthOverflow is half the extra pixels
                // adjusted by the pan offset, and innerleft is that as a fraction of the scaled
                // width. E.g. width 720, scale 2, offset 0: overflow 360, innerleft 0.25, so a tap
                // at 0.5 gives 0.5 * 0.5 + 0.25 = 0.5.
                if (scale > 1.0)
                {
                    var widthOverflow = (m_d3dInterop.RenderResolution.Width * (scale - 1) ) / 2.0 - offset.X;
                    innerleft = (widthOverflow  ) / (m_d3dInterop.RenderResolution.Width * scale);

                    scaleX = 1.0 / scale;
                    point.X = displayTapCoordinates.X * scaleX + innerleft;
                }
                else
                {
                    // At or below 1 the image is centered with margins of (1 - scale) / 2 on each
                    // side; with scale 0.5 the margins are 0.25, so taps at 0.25, 0.5 and 0.75 map
                    // to 0, 0.5 and 1.
                    point.X = (displayTapCoordinates.X - (1.0- scale) / 2.0) / scale;
                }
                if (innerScale > 1.0)
                {
                   
                    // The vertical overflow follows the same pattern as the horizontal one, but
                    // this branch adds offset.Y where X subtracts offset.X.
                    var heightOverflow = (m_d3dInterop.RenderResolution.Height* (innerScale - 1)) / 2.0 + offset.Y;
                    innertop = (heightOverflow ) / (m_d3dInterop.RenderResolution.Height * innerScale);
                    scaleY = 1.0 / innerScale;
                    point.Y = displayTapCoordinates.Y * scaleY + innertop;
                }
                else
                {
                    point.Y = (displayTapCoordinates.Y - (1.0-innerScale) / 2.0) / innerScale;
                }
            }
            else if (orientation == Rotation.LANDSCAPE)
            {
                // Landscape divides X by content height and Y by content width, and inverts the
                // image ratio to width/height while the display ratio stays render height/width.
                displayTapCoordinates.X /= Application.Current.Host.Content.ActualHeight;
                displayTapCoordinates.Y /= Application.Current.Host.Content.ActualWidth;
                var imageRatio = ImageSize.Width/ImageSize.Height;


                var dispRatio = m_d3dInterop.RenderResolution.Height/
                                m_d3dInterop.RenderResolution.Width;

                if (imageRatio < dispRatio)
                {
                    scale = imageRatio / dispRatio * zoomLevel;
                    innerScale = zoomLevel;

                }
                else
                {
                    innerScale = dispRatio / imageRatio * zoomLevel;
                    scale = zoomLevel;

                }
                if (scale > 1.0)
                {

                    // In landscape the horizontal axis uses the render height and offset.Y, and
                    // the vertical axis uses the render width and offset.X, with both offsets
                    // added.
                    var widthOverflow = (m_d3dInterop.RenderResolution.Height * (scale - 1)) / 2.0 + offset.Y;
                    innerleft = ( widthOverflow ) /
                                (m_d3dInterop.RenderResolution.Height * scale);

                    scaleX = 1.0 / scale;
                    point.X = displayTapCoordinates.X * scaleX + innerleft;
                }
                else
                {
                    point.X = (displayTapCoordinates.X - (1.0 - scale)/2.0)/scale;
                }
                if (innerScale > 1.0)
                {

                    var heightOverflow = (m_d3dInterop.RenderResolution.Width * (innerScale - 1)) / 2.0 + offset.X;
                    innertop = (heightOverflow) /
                               (m_d3dInterop.RenderResolution.Width * innerScale);
                    scaleY = 1.0 / innerScale;
                    point.Y = displayTapCoordinates.Y * scaleY + innertop;
                }
                else
                {
                    point.Y = (displayTapCoordinates.Y - (1.0 - innerScale) / 2.0) / innerScale;

                }
            }
            else if (orientation == Rotation.LANDSCAPE_FLIPPED)
            {
                // The flipped case first shifts X by the gap between content height and this
                // control's width, then normalizes as in landscape.
                var xOffsetDelta = Application.Current.Host.Content.ActualHeight - ActualWidth;
                displayTapCoordinates.X = (displayTapCoordinates.X+xOffsetDelta)/
                                          Application.Current.Host.Content.ActualHeight;
                displayTapCoordinates.Y /= Application.Current.Host.Content.ActualWidth;
                var imageRatio = ImageSize.Width/ImageSize.Height;


                var dispRatio = m_d3dInterop.RenderResolution.Height/
                                m_d3dInterop.RenderResolution.Width;

                if (imageRatio < dispRatio)
                {
                    scale = imageRatio / dispRatio * zoomLevel;
                    innerScale = zoomLevel;

                }
                else
                {
                    innerScale = dispRatio / imageRatio * zoomLevel;
                    scale = zoomLevel;

                }
                if (scale > 1.0)
                {

                    // Same as the landscape branch except that both pan offsets are subtracted
                    // instead of added.
                    var widthOverflow = (m_d3dInterop.RenderResolution.Height * (scale - 1)) / 2.0 - offset.Y;
                    innerleft = ( widthOverflow ) /
                                (m_d3dInterop.RenderResolution.Height * scale);
                    scaleX = 1.0 / scale;
                    point.X = displayTapCoordinates.X * scaleX + innerleft;
                }
                else
                {
                    point.X = (displayTapCoordinates.X - (1.0 - scale) / 2.0) / scale;

                }
                if (innerScale > 1.0)
                {

                    var heightOverflow = (m_d3dInterop.RenderResolution.Width * (innerScale -1)) / 2.0 - offset.X;
                    innertop = ( heightOverflow ) /
                               (m_d3dInterop.RenderResolution.Width * innerScale);
                    scaleY = 1.0 / innerScale;
                    point.Y = displayTapCoordinates.Y * scaleY + innertop;
                }
                else
                {
                    point.Y = (displayTapCoordinates.Y - (1.0 - innerScale) / 2.0) / innerScale;
                }
            }
            else
            {
                // Any rotation other than the three handled ones throws NotSupportedException.
                throw new NotSupportedException("Not supported orientation");
            }
            
            return point;
        }


        /// <summary>
        /// Defaults to false, so double taps do nothing until enabled.
        /// </summary>
        public bool EnableDoubleTapToZoom { get; set; }

        public bool EnableImageOrientationChangeEvents
        {
            get
            {
                return _enableImageOrientationChangeEvents;
            }
            set
            {
                _enableImageOrientationChangeEvents = value;

                // Enabling registers ImageOrientationChanged with the renderer, and disabling
                // registers null; subscribers to ImagePropertiesChanged stay attached either way
                // but receive no calls while it is disabled.
                if(_enableImageOrientationChangeEvents)
                {
                    m_d3dInterop.BeginInvoke(() =>
                        {
                            m_d3dInterop.SetImageOrientationChangedDelegate(ImageOrientationChanged);
                        });
                }
                else
                {
                    m_d3dInterop.BeginInvoke(() =>
                        {
                            m_d3dInterop.SetImageOrientationChangedDelegate(null);
                        });
                }
            }
        }

        private bool _enableImageOrientationChangeEvents;


        /// <summary>
        /// The getter is private; callers must assign this before InitRendering or DeInitRendering,
        /// since both call a method on it.
        /// </summary>
        public DrawingSurfaceBackgroundGrid Grid { private get; set; }

        /// <summary>
        /// Read by MapToImageCoordinates for the image's aspect ratio; setting it sends nothing to
        /// the renderer.
        /// </summary>
        public Size ImageSize { get; set; }
        
        /// <summary>
        /// SetOrientation and SetOrientationNow both go through BeginInvoke and differ only in
        /// which native rotation call DoSetRotation receives.
        /// </summary>
        public void SetOrientation(PageOrientation orientation)
        {
            m_d3dInterop.BeginInvoke(() =>
                {
                    DoSetRotation(SetRotationWithAnimation, orientation);
                });
        }

        public void SetOrientationNow(PageOrientation orientation)
        {
            m_d3dInterop.BeginInvoke(() =>
                {
                    DoSetRotation(SetRotationNow, orientation);
                });
        }

        

        /// <summary>
        /// Landscape and LandscapeLeft map to LANDSCAPE, LandscapeRight to LANDSCAPE_FLIPPED,
        /// Portrait and PortraitUp to PORTRAIT, and any other value throws inside the BeginInvoke
        /// action rather than in the caller of SetOrientation.
        /// </summary>
        private void DoSetRotation(SetRotationDelegate orientationSetter, PageOrientation orientation)
        {
            switch (orientation)
            {
                case PageOrientation.LandscapeLeft:
                case PageOrientation.Landscape:
                    orientationSetter(Rotation.LANDSCAPE);
                    break;
                
                case PageOrientation.LandscapeRight:
                    orientationSetter(Rotation.LANDSCAPE_FLIPPED);
                    break;
                
                case PageOrientation.PortraitUp:
                case PageOrientation.Portrait:
                    orientationSetter(Rotation.PORTRAIT);
                    break;
                
                default:
                    throw new Exception("Don't know how to handle orientation " + orientation);
            }
        }

        private void SetRotationWithAnimation(Rotation rotation)
        {
            m_d3dInterop.SetRotation(rotation);
        }

        private void SetRotationNow(Rotation rotation)
        {
            m_d3dInterop.SetRotationNow(rotation);
        }

        /// <summary>
        /// Lets DoSetRotation share its orientation mapping between the SetRotation and
        /// SetRotationNow native calls.
        /// </summary>
        private delegate void SetRotationDelegate(Rotation orientation);

        /// <summary>
        /// Matches the renderer's callback arguments: x and y position, rotation and scale as
        /// floats.
        /// </summary>
        public delegate void ImagePropertiesChangedCallback(float posx, float posy, float rot, float scale);
    }
}
