using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using ImageViewerD3D;
using Microsoft.Phone.Controls;
using Xunit;
using Size = Windows.Foundation.Size;

namespace Tests.ImageViewer
{
    public class ImageViewerControlTests
    {
        private static ImageViewerControl NewViewer()
        {
            if (Application.Current == null) new Application();
            ImageViewerControl viewer = new ImageViewerControl();
            viewer.SetImage(new WriteableBitmap(100, 100));
            return viewer;
        }

        [Fact]
        public void DoubleTapZoomsInThenResets_WhenEnabled()
        {
            ImageViewerControl viewer = NewViewer();
            UIElement surface = (UIElement)viewer.FindName("DrawingSurface");
            surface.RaiseDoubleTap();
            Assert.Equal(1, viewer.ZoomLevel);

            viewer.EnableDoubleTapToZoom = true;
            surface.RaiseDoubleTap();
            Assert.Equal(2, viewer.ZoomLevel);
            surface.RaiseDoubleTap();
            Assert.Equal(1, viewer.ZoomLevel);
        }

        [Fact]
        public void ZoomStopsAtTheMaximumAndIsReportedToSubscribers()
        {
            ImageViewerControl viewer = NewViewer();
            float reportedScale = 0;
            viewer.ImagePropertiesChanged += (x, y, rot, scale) => reportedScale = scale;
            viewer.EnableImageOrientationChangeEvents = true;
            viewer.MaxZoomLevel = 3;
            viewer.ZoomAt(new Point(240, 400), 10);
            Assert.Equal(3, viewer.ZoomLevel);
            Assert.Equal(3f, reportedScale);
            viewer.ResetZoom();
            Assert.Equal(1f, reportedScale);
        }

        [Fact]
        public void TapsMapToImageFractions_InPortraitAndLandscape()
        {
            ImageViewerControl viewer = NewViewer();
            viewer.ImageSize = new Size(100, 100);
            // A square image on the 480x800 screen fills the width and 0.6 of the height, centred.
            Assert.Equal(new Point(0.5, 0), viewer.MapToImageCoordinates(new Point(240, 160)));
            // Zoomed 2x on the centre, the visible part is the middle half across.
            viewer.ZoomAt(new Point(240, 400), 2);
            Assert.Equal(0.25, viewer.MapToImageCoordinates(new Point(0, 400)).X, 6);

            viewer.ResetZoom();
            viewer.SetOrientationNow(PageOrientation.LandscapeLeft);
            // In landscape a square image fills the screen's short side and is centred on the long one.
            Assert.Equal(new Point(0, 0.5), viewer.MapToImageCoordinates(new Point(160, 240)));
        }

        [Fact]
        public void TurningTwoFingersPastTheLeftwardLine_TurnsTheImageALittle()
        {
            ImageViewerControl viewer = NewViewer();
            float reportedRotation = 0;
            viewer.ImagePropertiesChanged += (x, y, rot, scale) => reportedRotation = rot;
            viewer.EnableImageOrientationChangeEvents = true;
            UIElement surface = (UIElement)viewer.FindName("DrawingSurface");
            // The second finger sits left of the first, 10 degrees below the line, then 10 degrees above it.
            foreach (double degrees in new[] { 170.0, -170.0 })
            {
                double radians = degrees * Math.PI / 180;
                var fingers = new PinchContactPoints(new Point(240, 400), new Point(240 + 100 * Math.Cos(radians), 400 + 100 * Math.Sin(radians)));
                surface.RaiseManipulation(null, new ManipulationDeltaEventArgs { PinchManipulation = new PinchManipulation(fingers, fingers) }, null);
            }
            Assert.Equal(20 * Math.PI / 180, reportedRotation, 4);
        }

        [Fact]
        public void UnknownOrientationsAreRefused()
        {
            ImageViewerControl viewer = NewViewer();
            Assert.Throws<Exception>(() => viewer.SetOrientation(PageOrientation.PortraitDown));
        }
    }
}
