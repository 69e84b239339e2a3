/*
 * Renders a framework element to a JPEG in isolated storage and returns its isostore Uri as an
 * async value. Build creates and lays out the element on the dispatcher scheduler and keeps the
 * later steps there. GenerateTile then repeats layout until the element reaches the requested
 * size. It renders the element into a WriteableBitmap and saves it under /Shared/ShellContent.
 */
using System;
using System.Globalization;
using System.IO.IsolatedStorage;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using velneNex.Umbrella.Extensions;
using System.Text.RegularExpressions;
using System.Reactive.Concurrency;
using System.Reactive;
using System.Reactive.Linq;

namespace velneNex.Umbrella.Utilities.Tiles.Layouts
{
    /// <summary>
    /// TFrameworkElement is the view to render; the element factory builds a fresh one for each
    /// Build call.
    /// </summary>
    public class CompositionBuilder<TData, TTileData, TFrameworkElement>
        where TFrameworkElement : FrameworkElement, ICompositionSource<TTileData>
    {
        private readonly IScheduler _dispatcher;
        private readonly IScheduler _background;
        private readonly Func<TData, TTileData> _dataSelector;
        private readonly Func<TFrameworkElement> _elementBuilder;

        public CompositionBuilder(Func<TFrameworkElement> elementBuilder, IScheduler dispatcher, IScheduler background, Func<TData, TTileData> dataSelector)
        {
            _elementBuilder = elementBuilder;
            _dispatcher = dispatcher;
            _background = background;
            _dataSelector = dataSelector;
        }

        /// <summary>
        /// The element is created and laid out inside the callback given to DeferredStart with the
        /// dispatcher scheduler. ObserveOn keeps the later steps, including GenerateTile, on that
        /// scheduler, because layout and rendering of UI elements need the UI thread.
        /// </summary>
        public IAsyncValue<Uri> Build(TData data, string tileName, int width, int height)
        {
            return AsyncValue.DeferredStart(() =>
                                 {
                                     TFrameworkElement control = _elementBuilder.Invoke();
                                     if (control == null) throw new InvalidOperationException("The type [{0}] is not implementing ICompositionSource<{1}>".InvariantCultureFormat(typeof (TFrameworkElement), typeof (TTileData)));
                                     control.Measure(new Size(width, height));
                                     control.Arrange(new Rect(0, 0, width, height));
                                     control.UpdateLayout();
                                     return control;
                                 }, _dispatcher)
                                 .ObserveOn(_dispatcher)
                                 .SelectValue(control => AsyncValue.DeferredStart(() => control, _dispatcher))
                                 .Select(control => new Uri(GenerateTile(control, tileName, width, height), UriKind.RelativeOrAbsolute))
                                 .AsAsyncValue();
        }

        private static string GenerateTile(FrameworkElement element, string tileName, int width, int height)
        {
            // The tile name is inserted into the path as given, so it must form a valid file name;
            // the same path prefixed with "isostore:" is the Uri that is returned.
            var tileFilename = string.Format(CultureInfo.InvariantCulture, "/Shared/ShellContent/{0}.jpg", tileName);
            var tileIsoUri = string.Format(CultureInfo.InvariantCulture, "isostore:{0}", tileFilename);
            using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                var local = new WriteableBitmap(width, height);
                // Layout repeats until the actual size equals the requested size or the counter
                // runs out. The do-while decrements after each pass and stops once the counter
                // drops below zero, so starting at 10 it allows at most 11 passes. The element is
                // then rendered at whatever size it has.
                var loopCount = 10;
                do
                {                    
                    element.Measure(new Size(width, height));
                    element.Arrange(new Rect(0, 0, width, height));
                    element.UpdateLayout();
                    if(element.ActualHeight == height && element.ActualWidth == width)
                        break;
                } while (--loopCount >= 0);

                // An identity TranslateTransform draws the element at the bitmap's origin.
                local.Render(element, new TranslateTransform());

                using (IsolatedStorageFileStream stream = storage.CreateFile(tileFilename))
                {
                    // Invalidate makes the bitmap's pixels reflect the render before SaveJpeg
                    // writes them at the given size with orientation 0 and quality 100. CreateFile
                    // replaces any earlier image with the same tile name.
                    local.Invalidate();
                    local.SaveJpeg(stream, width, height, 0, 100);
                }
            }

            return tileIsoUri;
        }

        private static string CleanTileName(string tileName)
        {
            var reg = new Regex(@"[^A-Za-z0-9]");
            return reg.Replace(tileName, "");
        }
    }
}
