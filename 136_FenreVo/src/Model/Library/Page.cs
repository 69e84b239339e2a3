using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

using FenreVo.Common;
using FenreVo.Util;

namespace FenreVo.Model.Library {
    /// <summary>
    /// Download state and the three images raise change notifications so bound views refresh; the
    /// other properties do not.
    /// </summary>
    public class Page : BindableBase {
        private bool _isDownloaded;
        private BitmapImage _renderedThumbnail;
        private WriteableBitmap _pageSource;
        private WriteableBitmap _zoomSource;

        private List<PageObject> _pageObjects;

        public Page() {
            // -1 marks a size not yet known; IsPageDimensionInitialized relies on this marker.
            Width = -1;
            Height = -1;
        }

        public string Bookmark { get; internal set; }
        public string Folio { get; internal set; }
        public bool Media { get; internal set; }
        public int Number { get; internal set; }
        public string Type { get; internal set; }

        public ObservableCollection<Area> Areas { get; internal set; }
        public List<ImageObject> ImageObjects { get; internal set; }
        public List<ImageHotspot> ImageHotspots { get; internal set; }
        public List<ControlObject> ControlObjects { get; internal set; }

        public string IssueDirectory { get; set; }

        public bool IsExcerptPage { get; set; }

        public bool IsDownloaded {
            get { return _isDownloaded; }
            set { SetProperty(ref _isDownloaded, value);}
        }

        public BitmapImage RenderedThumbnail {
            get { return _renderedThumbnail; }
            set { SetProperty(ref _renderedThumbnail, value); }
        }

        public WriteableBitmap PageSource {
            get { return _pageSource; }
            set { SetProperty(ref _pageSource, value); }
        }

        public WriteableBitmap ZoomSource {
            get { return _zoomSource; }
            set { SetProperty(ref _zoomSource, value); }
        }

        /// <summary>
        /// page width in pixel
        /// </summary>
        public int Width { get; set; }
        /// <summary>
        /// page height in pixel
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// All the PageObjects in the page obtained by combining
        /// ImageObjects, ImageHotspots and ControlObjects
        /// </summary>
        public List<PageObject> PageObjects {
            get {
                if (_pageObjects == null) {
                    // Built once on first read and cached, so it is a snapshot: objects added to
                    // ImageObjects, ImageHotspots or ControlObjects later never appear here. All
                    // three lists must be set before the first read, or it throws.
                    _pageObjects = new List<PageObject>(ImageObjects.Count + ImageHotspots.Count + ControlObjects.Count);
					// Order is images, then hotspots, then controls; anything that draws or
					// hit-tests in list order depends on it.
					_pageObjects.AddRange(ImageObjects);
					_pageObjects.AddRange(ImageHotspots);
					_pageObjects.AddRange(ControlObjects);
                }

                return _pageObjects;
            }
        }

        /// <summary>
        /// Sets whether the Page Width and Height have been initialized with the correct
        /// values or just default values. 
        /// </summary>
        public bool IsPageDimensionInitialized {
            // Only Width is checked, so Height must be set together with it or this reports a
            // half-initialized page as ready.
            get { return Width != -1; }
        }
    }

    public abstract class PageObject {
        public string Key { get; internal set; }
        public Rect Coords { get; internal set; }
        public float Alpha { get; internal set; }
        public float Angle { get; internal set; }
        public List<Action> Actions { get; internal set; }
        public string IssueDirectory { get; internal set; }

        public abstract PageObjectType Type { get; }

        /// <summary>
        /// Origin gives x and y, size gives width and height, so "10,20" and "300,400" give a rect
        /// at (10,20) that is 300 wide and 400 high. Each string must give at least two numbers.
        /// </summary>
        public static Rect ConvertToCoords(string origin, string size) {
            var o = Utils.StringToDoubleArray(origin);
            var s = Utils.StringToDoubleArray(size);
            return new Rect(o[0], o[1], s[0], s[1]);
        }


        /// <summary>
        /// Processes the href to account for local or remote uri.
        /// Uri provided by this method can be passed to webbrowser or Webclient
        /// for downloading from. Also, this can be assigned to the Source attribute
        /// of the BitmapImage for rendering remote or local images.
        /// </summary>
        public Uri GetUriFromHref(string href) {
            if (!href.StartsWith("http://"))
                return new Uri(Path.Combine(IssueDirectory, href));

            return new Uri(href);
        }
    }

    public class ImageObject : PageObject {
        public string ImageHref { get; internal set; }

        public override PageObjectType Type {
            get { return PageObjectType.ImageObject; }
        }
    }

    /// <summary>
    /// A hotspot is an image object that also carries the Area it belongs to.
    /// </summary>
    public class ImageHotspot : ImageObject {
        public Area Area { get; internal set; }

        public override PageObjectType Type {
            get { return PageObjectType.ImageHotspot; }
        }
    }

    public class ControlObject : PageObject {
        public string MediaUrl { get; internal set; }
        public Control Control { get; internal set; }

        public override PageObjectType Type {
            get { return PageObjectType.Control; }
        }
    }
}
