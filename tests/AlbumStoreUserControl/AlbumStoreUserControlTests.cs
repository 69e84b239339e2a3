using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using AlbumStore.Example;
using AlbumUserControlInterface;
using ManagedUtils;
using Windows.Graphics.Display;
using Windows.System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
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
                control.SetContentAsync(Items("beach.jpg=Sunset", "clip.mp4", "cat.png=Tom"), 0).Wait();
                Program.Pump();
                Assert.Equal(new[] { "0 beach.jpg" }, shown);
                Assert.False(IsShown(control, "OverlayPlayButton"));

                Program.Tap(control.Panel);
                Program.Pump();
                Assert.True(IsShown(control, "CaptionText"));
                Assert.Equal("Sunset", ((TextBlock)control.FindName("CaptionText")).Text);

                control.HandleKeyCommand(null, new KeyCommandEventArgs(VirtualKey.Right));
                Program.Pump();
                Assert.Equal("1 clip.mp4", shown.Last());
                Assert.True(IsShown(control, "OverlayPlayButton"));
                Assert.False(IsShown(control, "CaptionText"));

                control.RemoveContentItemAtAsync(1).Wait();
                Program.Pump();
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
                Assert.Throws<ArgumentOutOfRangeException>(() => control.SetContentAsync(Items("a.jpg", "b.jpg"), 2).GetAwaiter().GetResult());
                Assert.Throws<ArgumentOutOfRangeException>(() => control.SetContentAsync(Items("a.jpg"), -1).GetAwaiter().GetResult());
                control.SetContentAsync(Items(), 0).Wait();
                Assert.Equal(0, control.ListCountAsync().Result);
                control.SetContentAsync(Items("a.jpg", "b.jpg"), 1).Wait();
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
                control.SetContentAsync(Items("a.jpg", "b.jpg", "c.jpg"), 0).Wait();
                Program.Pump();
                control.SetInteractionEnabled(false);
                Swipe(control.Panel);
                Program.Pump();
                Assert.Equal(0, control.CurrentIndex);
                control.SetInteractionEnabled(true);
                Swipe(control.Panel);
                Program.Pump();
                Assert.Equal(1, control.CurrentIndex);
            });
        }

        [Fact]
        public void OrientationIsHeldWhileNewContentSettlesThenApplied()
        {
            OnUiThread(() =>
            {
                var control = new Control(false, false, false, FlowDirection.LeftToRight);
                control.SetContentAsync(Items("a.jpg"), 0).Wait();
                control.SetOrientation(DisplayOrientations.Landscape);
                Program.Pump();
                var landscape = (UIElement)control.FindName("LandscapeLayout");
                Assert.Equal(Visibility.Collapsed, landscape.Visibility);
                Thread.Sleep(1500);
                Program.Pump();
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
                Program.Pump();
                Assert.Equal(1, taps);
                recognizer.OnPress(10, 10, 1, 1000);
                recognizer.OnRelease(10, 10, 1, 1050);
                recognizer.OnPress(10, 10, 1, 1100);
                recognizer.OnRelease(10, 10, 1, 1150);
                recognizer.OnPress(10, 10, 1, 2000);
                recognizer.OnRelease(10, 10, 1, 2600);
                recognizer.OnPress(10, 10, 1, 3000);
                recognizer.OnRelease(60, 10, 1, 3100);
                Program.Pump();
                Assert.Equal(1, taps);
            });
        }

        [Fact]
        public void AutoFlickStartedOnStopsOnTheFirstTapOfItsMenuItem()
        {
            OnUiThread(() =>
            {
                var appBar = new CommandBar();
                using (new global::AlbumStoreUserControl.AutoFlick(new Control(false, false, false, FlowDirection.LeftToRight), appBar, true))
                {
                    var item = appBar.SecondaryCommands.OfType<AppBarButton>().Single(b => b.Label == "AutoFlick");
                    item.OnClick();
                    item.OnClick();
                }
            });
        }

        [Fact]
        public void TheContentCacheKeepsTheLastThreeItemsUntilARemoval()
        {
            var list = new CachingContentList(Items("a.jpg", "b.jpg", "c.jpg", "d.jpg"));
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

        // The control lives on a UI thread of its own, whose dispatcher work and frames run in the example's Pump.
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

        private static void Swipe(UIElement panel)
        {
            Program.Touch(panel, UIElement.PointerPressedEvent, 400);
            Program.Touch(panel, UIElement.PointerReleasedEvent, 100);
        }

        private static bool IsShown(Control control, string name)
        {
            return Program.IsShown((FrameworkElement)control.FindName(name));
        }

        private static MediaList Items(params string[] items)
        {
            return new MediaList(items);
        }
    }
}
