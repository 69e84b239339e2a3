using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using AlbumUserControlInterface;
using ManagedUtils;
using Windows.Devices.Input;
using Windows.Foundation;
using Windows.Graphics.Display;
using Windows.System;
using Windows.UI.Core;
using Windows.UI.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Xunit;
using Control = global::AlbumStoreUserControl.AlbumStoreUserControl;

namespace Tests.AlbumStoreUserControl
{
    [Collection("PhoneHost")]
    public class AlbumStoreUserControlTests
    {
        [Fact]
        public void ShowsTheItemsAndMovesThroughThem()
        {
            OnUiThread(() =>
            {
                var control = new Control(false, false, true, FlowDirection.LeftToRight);
                var shown = new List<string>();
                control.OnIndexChanged += (sender, e) => shown.Add(e.Index + " " + e.Uri);
                control.SetContentAsync(new Items("beach.jpg=Sunset", "clip.mp4", "cat.png=Tom"), 0).Wait();
                Pump();
                Assert.Equal(new[] { "0 beach.jpg" }, shown);
                Assert.False(IsShown(control, "OverlayPlayButton"));

                Tap(control.Panel, 100);
                Pump();
                Assert.True(IsShown(control, "CaptionText"));
                Assert.Equal("Sunset", ((TextBlock)control.FindName("CaptionText")).Text);

                control.HandleKeyCommand(null, new KeyCommandEventArgs(VirtualKey.Right));
                Pump();
                Assert.Equal("1 clip.mp4", shown.Last());
                Assert.True(IsShown(control, "OverlayPlayButton"));
                Assert.False(IsShown(control, "CaptionText"));

                control.RemoveContentItemAtAsync(1).Wait();
                Pump();
                Assert.Equal("1 cat.png", shown.Last());
                Assert.Equal(2, control.ListCountAsync().Result);
            });
        }

        [Fact]
        public void ContentAndRemovalIndexesMustBeInTheList()
        {
            OnUiThread(() =>
            {
                var control = new Control(false, false, false, FlowDirection.LeftToRight);
                Assert.Throws<ArgumentNullException>(() => control.SetContentAsync(null, 0).GetAwaiter().GetResult());
                Assert.Throws<ArgumentOutOfRangeException>(() => control.SetContentAsync(new Items("a.jpg", "b.jpg"), 2).GetAwaiter().GetResult());
                Assert.Throws<ArgumentOutOfRangeException>(() => control.SetContentAsync(new Items("a.jpg"), -1).GetAwaiter().GetResult());
                control.SetContentAsync(new Items(), 0).Wait();
                Assert.Equal(0, control.ListCountAsync().Result);
                control.SetContentAsync(new Items("a.jpg", "b.jpg"), 1).Wait();
                Assert.Throws<ArgumentOutOfRangeException>(() => control.RemoveContentItemAtAsync(2).GetAwaiter().GetResult());
            });
        }

        [Fact]
        public void OnlyTheViewersKeysAreHandledAndEscapeGoesBack()
        {
            OnUiThread(() =>
            {
                var control = new Control(false, false, false, FlowDirection.LeftToRight);
                int back = 0;
                control.OnBackPressed += (sender, e) => back++;
                foreach (VirtualKey key in new[] { VirtualKey.Left, VirtualKey.Right, VirtualKey.Up, VirtualKey.Down, VirtualKey.Add, VirtualKey.Subtract, (VirtualKey)187, (VirtualKey)189 })
                    Assert.True(control.HandleKeyCommand(null, new KeyCommandEventArgs(key)));
                Assert.False(control.HandleKeyCommand(null, new KeyCommandEventArgs((VirtualKey)65)));
                Assert.Equal(0, back);
                Assert.True(control.HandleKeyCommand(null, new KeyCommandEventArgs(VirtualKey.Escape)));
                Assert.Equal(1, back);
                Assert.True(Control.isCinemagraph("C:/Photos/WP_01_CINEMAGRAPH.MP4.THM"));
                Assert.False(Control.isCinemagraph(null));
            });
        }

        [Fact]
        public void EnablingInteractionWaitsForTheNextPress()
        {
            OnUiThread(() =>
            {
                var control = new Control(false, false, false, FlowDirection.LeftToRight);
                control.SetContentAsync(new Items("a.jpg", "b.jpg", "c.jpg"), 0).Wait();
                Pump();
                control.SetInteractionEnabled(false);
                Swipe(control.Panel);
                Pump();
                Assert.Equal(0, control.CurrentIndex);
                control.SetInteractionEnabled(true);
                Swipe(control.Panel);
                Pump();
                Assert.Equal(1, control.CurrentIndex);
            });
        }

        [Fact]
        public void OrientationIsHeldWhileNewContentSettlesThenApplied()
        {
            OnUiThread(() =>
            {
                var control = new Control(false, false, false, FlowDirection.LeftToRight);
                control.SetContentAsync(new Items("a.jpg"), 0).Wait();
                control.SetOrientation(DisplayOrientations.Landscape);
                Pump();
                var landscape = (UIElement)control.FindName("LandscapeLayout");
                Assert.Equal(Visibility.Collapsed, landscape.Visibility);
                Thread.Sleep(1500);
                Pump();
                Assert.Equal(Visibility.Visible, landscape.Visibility);
            });
        }

        [Fact]
        public void ASingleTapIsConfirmedButNotADoubleTapLongPressOrDrag()
        {
            OnUiThread(() =>
            {
                var recognizer = new TapRecognizer();
                int taps = 0;
                recognizer.OnSingleTapConfirmed += (sender, e) => taps++;
                recognizer.OnPress(10, 10, 1, 0);
                recognizer.OnRelease(12, 11, 1, 100);
                Pump();
                Assert.Equal(1, taps);
                recognizer.OnPress(10, 10, 1, 1000);
                recognizer.OnRelease(10, 10, 1, 1050);
                recognizer.OnPress(10, 10, 1, 1100);
                recognizer.OnRelease(10, 10, 1, 1150);
                recognizer.OnPress(10, 10, 1, 2000);
                recognizer.OnRelease(10, 10, 1, 2600);
                recognizer.OnPress(10, 10, 1, 3000);
                recognizer.OnRelease(60, 10, 1, 3100);
                Pump();
                Assert.Equal(1, taps);
            });
        }

        [Fact]
        public void TheContentCacheKeepsTheLastThreeItemsUntilARemoval()
        {
            var items = new Items("a.jpg", "b.jpg", "c.jpg", "d.jpg");
            var list = new CachingContentList(items);
            IMediaContentItem first = list.GetAtAsync(0).AsTask().Result;
            Assert.Same(first, list.GetAtAsync(0).AsTask().Result);
            Assert.Equal("a.jpg", first.GetSource().Uri);
            Assert.Null(list.GetAtAsync(9).AsTask().Result);
            list.GetAtAsync(1).AsTask().Wait();
            list.GetAtAsync(2).AsTask().Wait();
            list.GetAtAsync(3).AsTask().Wait();
            Assert.NotSame(first, list.GetAtAsync(0).AsTask().Result);
            IMediaContentItem second = list.GetAtAsync(1).AsTask().Result;
            list.RemoveAt(0);
            Assert.Equal("b.jpg", list.GetAtAsync(0).AsTask().Result.GetSource().Uri);
            Assert.NotSame(second, list.GetAtAsync(0).AsTask().Result);
            Assert.Equal(3, list.CountAsync().AsTask().Result);
        }

        // The control lives on a UI thread of its own, whose dispatcher work and frames run in Pump.
        private static void OnUiThread(Action body)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                try { body(); }
                catch (Exception e) { error = e; }
            });
            thread.Start();
            thread.Join();
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        private static void Pump()
        {
            for (int i = 0; i < 8; i++)
            {
                CompositionTarget.RaiseRendering();
                CoreWindow.GetForCurrentThread().Dispatcher.ProcessEvents(CoreProcessEventsOption.ProcessAllIfPresent);
                Thread.Sleep(60);
            }
        }

        private static void Tap(UIElement panel, double x)
        {
            Pointer(panel, UIElement.PointerPressedEvent, x, true);
            Pointer(panel, UIElement.PointerReleasedEvent, x, false);
        }

        private static void Swipe(UIElement panel)
        {
            Pointer(panel, UIElement.PointerPressedEvent, 400, true);
            Pointer(panel, UIElement.PointerReleasedEvent, 100, false);
        }

        private static void Pointer(UIElement panel, RoutedEvent routedEvent, double x, bool inContact)
        {
            var point = new PointerPoint(1, new Point(x, 300), (ulong)Environment.TickCount64 * 1000, inContact, null);
            panel.RaisePointerEvent(routedEvent, new PointerRoutedEventArgs(new Pointer(1, PointerDeviceType.Touch, inContact), point, null));
        }

        private static bool IsShown(Control control, string name)
        {
            for (var element = (FrameworkElement)control.FindName(name); element != null; element = element.Parent as FrameworkElement)
                if (element.Visibility != Visibility.Visible)
                    return false;
            return true;
        }

        // URI=caption; a .mp4 is a video.
        private sealed class Items : IMediaContentList
        {
            private readonly List<IMediaContentItem> items;

            public Items(params string[] uris)
            {
                items = uris.Select(u => (IMediaContentItem)new Item(u)).ToList();
            }

            public IAsyncOperation<int> CountAsync()
            {
                return Task.FromResult(items.Count).AsAsyncOperation();
            }

            public IAsyncOperation<IMediaContentItem> GetAtAsync(int index)
            {
                return Task.FromResult(index < items.Count ? items[index] : null).AsAsyncOperation();
            }

            public void RemoveAt(int index)
            {
                items.RemoveAt(index);
            }
        }

        private sealed class Item : IMediaContentItem, IMediaContentSource, IMediaContentPlayableSource
        {
            public Item(string text)
            {
                Uri = text.Split('=')[0];
                CaptionText = text.Contains('=') ? text.Split('=')[1] : null;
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
}
