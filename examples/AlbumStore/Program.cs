// The album control (001) as an app's page hosts it: `dotnet run --project examples/AlbumStore -- beach.jpg=Sunset
// clip.mp4 cat.png=Tom` shows the items (URI=caption; .mp4 is a video) from the first, then reads commands, one a
// line: `right` / `left` (the arrow keys: next / previous item), `tap` (a tap on the view: shows or hides the
// caption), `remove` (removes the shown item), `quit`. After each it prints what the control shows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using AlbumUserControlInterface;
using Windows.Devices.Input;
using Windows.Foundation;
using Windows.System;
using Windows.UI.Core;
using Windows.UI.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Control = AlbumStoreUserControl.AlbumStoreUserControl;

namespace AlbumStore.Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var control = new Control(false, false, true, FlowDirection.LeftToRight);
            string shown = null;
            control.OnIndexChanged += (sender, e) => shown = (e.Index + 1) + " of {0}: " + e.Uri;
            control.SetContentAsync(new MediaList(args), 0).Wait();
            for (string command = "show"; command != null && command != "quit"; command = Console.ReadLine())
            {
                if (command == "right" || command == "left")
                    control.HandleKeyCommand(null, new ManagedUtils.KeyCommandEventArgs(command == "right" ? VirtualKey.Right : VirtualKey.Left));
                else if (command == "tap")
                    Tap(control.Panel);
                else if (command == "remove")
                    control.RemoveContentItemAtAsync(control.CurrentIndex).Wait();
                Pump();
                int count = control.ListCountAsync().Result;
                Console.WriteLine(count == 0 ? "nothing to show" : "shows " + string.Format(shown, count));
                var caption = (TextBlock)control.FindName("CaptionText");
                if (IsShown(caption) && caption.Text.Length > 0)
                    Console.WriteLine("caption: " + caption.Text);
                if (IsShown((FrameworkElement)control.FindName("OverlayPlayButton")))
                    Console.WriteLine("play button");
            }
        }

        // The page's frames and the dispatcher's work until the control is idle (a tap is confirmed after 0.3 s).
        public static void Pump()
        {
            for (int i = 0; i < 8; i++)
            {
                CompositionTarget.RaiseRendering();
                CoreWindow.GetForCurrentThread().Dispatcher.ProcessEvents(CoreProcessEventsOption.ProcessAllIfPresent);
                Thread.Sleep(60);
            }
        }

        public static void Tap(UIElement panel)
        {
            Touch(panel, UIElement.PointerPressedEvent, 240);
            Touch(panel, UIElement.PointerReleasedEvent, 240);
        }

        // A finger on the view at (x, 300), pressed or lifted.
        public static void Touch(UIElement panel, RoutedEvent routedEvent, double x)
        {
            bool pressed = routedEvent == UIElement.PointerPressedEvent;
            var point = new PointerPoint(1, new Point(x, 300), (ulong)Environment.TickCount64 * 1000, pressed, null);
            panel.RaisePointerEvent(routedEvent, new PointerRoutedEventArgs(new Pointer(1, PointerDeviceType.Touch, pressed), point, null));
        }

        public static bool IsShown(FrameworkElement element)
        {
            for (; element != null; element = element.Parent as FrameworkElement)
                if (element.Visibility != Visibility.Visible || element.Opacity == 0)
                    return false;
            return true;
        }
    }

    public sealed class MediaList : IMediaContentList
    {
        private readonly List<IMediaContentItem> items;

        public MediaList(IEnumerable<string> uris)
        {
            items = uris.Select(u => (IMediaContentItem)new MediaItem(u)).ToList();
        }

        public IAsyncOperation<int> CountAsync()
        {
            return Task.FromResult(items.Count).AsAsyncOperation();
        }

        public IAsyncOperation<IMediaContentItem> GetAtAsync(int index)
        {
            return Task.FromResult(index >= 0 && index < items.Count ? items[index] : null).AsAsyncOperation();
        }

        public void RemoveAt(int index)
        {
            items.RemoveAt(index);
        }
    }

    // URI=caption; a .mp4 is a video, which plays.
    public sealed class MediaItem : IMediaContentItem, IMediaContentSource, IMediaContentPlayableSource
    {
        public MediaItem(string text)
        {
            string[] parts = text.Split('=');
            Uri = parts[0];
            CaptionText = parts.Length > 1 ? parts[1] : null;
            MimeType = Uri.EndsWith(".mp4") ? "video/mp4" : "image/jpeg";
        }

        public string Uri { get; private set; }
        public string MimeType { get; private set; }
        public string CaptionText { get; private set; }
        public bool CaptionEditingAllowed { get { return false; } }
        public DateTimeOffset CaptureTime { get { return default(DateTimeOffset); } }
        public DominantColorData DominantColor { get; set; }
        public bool LoopVideoPlayback { get { return false; } }
        public bool ShowPlayButton { get { return MimeType == "video/mp4"; } }
        public bool IsProcessing { get { return false; } }

        public void DisposeSources() { }
        public IMediaContentSource GetSource() { return this; }
        public IMediaContentSource GetRichContentSource() { return this; }
        public IMediaContentSource GetPreviewSource() { return this; }
        public IMediaContentPlayableSource GetMediaContentPlayableSource() { return ShowPlayButton ? this : null; }
        public IRelatedVideoItem GetRelatedVideoItem() { return null; }
    }
}
