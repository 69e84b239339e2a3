using System;
using System.IO;
using System.Linq;
using Nokia.CreativeStudio.Model;
using Nokia.CreativeStudio.ViewModel.AutofacIntegration;
using PhoneHost;
using StbImageSharp;
using StbImageWriteSharp;
using Xunit;

namespace Tests.NokiaCreativeStudio
{
    /// <summary>The photo editor's jobs through PhoneHost: opened by the Photos hub's edit token on a JPEG of the
    /// stand-in's media library (red left half, blue right half, a yellow disc in the middle), which the app opens by its
    /// path in the phone's pictures folder; the results are read from the copies that "Save copy" writes beside it.</summary>
    [Collection("PhoneHost")]
    public class ImageEditorTests : IDisposable
    {
        private const int Width = 64, Height = 48;
        private readonly string library = Path.Combine(Path.GetTempPath(), "cs-library-" + Guid.NewGuid().ToString("N"));
        private readonly Host host = new Host();
        private readonly string cwd = Directory.GetCurrentDirectory();

        public ImageEditorTests()
        {
            Directory.CreateDirectory(library);
            WritePhoto(Path.Combine(library, "photo.jpg"));
            Environment.SetEnvironmentVariable("PHONE_MEDIALIBRARY", library);
            // Where the host runs (the app's data folder): the phone's paths and the app's relative ones land there.
            Directory.SetCurrentDirectory(Path.GetDirectoryName(global::Windows.Storage.ApplicationData.Current.LocalFolder.Path));
            host.Start("Nokia.CreativeStudio", "/MainPage.xaml?token=photo.jpg");
        }

        /// <summary>The test photo: red left half, blue right half, a yellow disc in the middle.</summary>
        internal static void WritePhoto(string path)
        {
            byte[] rgb = new byte[Width * Height * 3];
            for (int y = 0; y < Height; y++)
                for (int x = 0; x < Width; x++)
                {
                    bool disc = (x - 32) * (x - 32) + (y - 24) * (y - 24) < 144;
                    byte[] c = disc ? new byte[] { 230, 220, 40 } : x < 32 ? new byte[] { 200, 30, 30 } : new byte[] { 30, 30, 200 };
                    Array.Copy(c, 0, rgb, (y * Width + x) * 3, 3);
                }
            using (FileStream file = File.Create(path))
                new ImageWriter().WriteJpg(rgb, Width, Height, StbImageWriteSharp.ColorComponents.RedGreenBlue, file, 95);
        }

        public void Dispose()
        {
            // The page's leaving releases the one pipeline of the process; the next test's page makes its own.
            FiltersPipelineFactory.Release();
            Environment.SetEnvironmentVariable("PHONE_MEDIALIBRARY", null);
            Directory.SetCurrentDirectory(cwd);
            Directory.Delete(library, true);
        }

        private ImageResult Original()
        {
            return ImageResult.FromMemory(File.ReadAllBytes(Path.Combine(library, "photo.jpg")), StbImageSharp.ColorComponents.RedGreenBlue);
        }

        private ImageResult SaveCopy()
        {
            Assert.Equal("", host.Execute("appbar Save copy"));
            string copy = Path.Combine(library, "photo (2).jpg");
            return ImageResult.FromMemory(File.ReadAllBytes(copy), StbImageSharp.ColorComponents.RedGreenBlue);
        }

        private static double MeanDifference(ImageResult a, ImageResult b)
        {
            return a.Data.Zip(b.Data, (p, q) => Math.Abs(p - q)).Average();
        }

        internal static int[] Pixel(ImageResult image, int x, int y)
        {
            int i = (y * image.Width + x) * 3;
            return new int[] { image.Data[i], image.Data[i + 1], image.Data[i + 2] };
        }

        [Fact]
        public void Open_ByEditToken_ShowsTheEditorWithItsTools()
        {
            string page = host.Execute("show");
            Assert.Contains("page: Nokia.CreativeStudio.Views.ImageEditorPage", page);
            Assert.Contains("appbar menu: Save copy", page);
            Assert.True(MeanDifference(Original(), SaveCopy()) < 8);
        }

        [Fact]
        public void Filter_Vivid_IsAppliedToTheSavedCopy()
        {
            host.Execute("appbar filters");
            host.Execute("tap VividBtn");
            Assert.Contains("SelectedToolNameTextBlock (TextBlock) text=\"Vivid\"", host.Execute("show"));
            Assert.True(MeanDifference(Original(), SaveCopy()) > 3);
        }

        [Fact]
        public void Save_OverwritesThePhotoKeepingTheOriginal_AndReopeningItShowsTheEdit()
        {
            host.Execute("appbar filters");
            host.Execute("tap VividBtn");
            host.Execute("back");
            ImageResult original = Original();
            Assert.Equal("", host.Execute("appbar Save"));
            Assert.True(MeanDifference(original, Original()) > 3);
            Assert.True(File.Exists(Path.Combine(library, "photo.jpg.orig")));

            FiltersPipelineFactory.Release();
            Host reopened = new Host();
            reopened.Start("Nokia.CreativeStudio", "/MainPage.xaml?token=photo.jpg");
            reopened.Execute("appbar filters");
            Assert.Contains("VividBtn (IconToggleButton) checked=True", reopened.Execute("show"));
        }

        [Fact]
        public void Adjust_BrightnessAndVibrance_ShowTheirValuesAndChangeTheCopy_AndUndoRestoresTheValue()
        {
            host.Execute("appbar adjust");
            host.Execute("tap AdjustmentOneBtn");
            host.Execute("text AdjustValueSliderHorizontal 0.4");
            host.Execute("tap AdjustmentFiveBtn");
            host.Execute("text AdjustValueSliderHorizontal -0.3");
            string page = host.Execute("show");
            Assert.Contains("AdjustmentOneValue (TextBlock) text=\"\u200E+40\"", page);
            Assert.Contains("AdjustmentFiveValue (TextBlock) text=\"\u200E-30\"", page);
            Assert.Contains("SelectedToolNameTextBlock (TextBlock) text=\"Vibrance\"", page);
            Assert.Contains("SliderValueTextBlock (TextBlock) text=\"\u200E-30\"", page);

            ImageResult original = Original(), copy = SaveCopy();
            Assert.True(copy.Data.Average(b => b) > original.Data.Average(b => b) + 5);
            int[] red = Pixel(original, 4, 4), redNow = Pixel(copy, 4, 4);
            Assert.True(redNow[0] - redNow[2] < red[0] - red[2]);

            AutofacContainer container = ((IAutofacContainerProvider)host.App).AutofacContainer;
            var context = container.Resolve<EditingContextFactory>().CurrentContext;
            Assert.Equal(-0.3, context.ImageAdjust.VibranceAndDesaturation, 3);
            Assert.True(container.Resolve<EditHistoryManager>().Undo());
            Assert.Equal(0, context.ImageAdjust.VibranceAndDesaturation, 3);
            Assert.Equal(0.4, context.ImageAdjust.Brightness, 3);
        }

        [Fact]
        public void Reframe_SquareAspectAndAQuarterTurn_CropAndTurnTheCopy()
        {
            host.Execute("appbar reframe");
            host.Execute("tap ReframeBtn");
            Assert.Contains("text=\"1:1\"", host.Execute("show"));
            host.Execute("tap RotateBtn");
            ImageResult turned = SaveCopy();
            Assert.Equal(new[] { 48, 48 }, new[] { turned.Width, turned.Height });
            // A quarter turn: the right half's blue is now at the top, the left half's red at the bottom.
            int[] top = Pixel(turned, 24, 2), bottom = Pixel(turned, 24, 45);
            Assert.True(top[2] > 150 && top[0] < 80, string.Join(",", top));
            Assert.True(bottom[0] > 150 && bottom[2] < 80, string.Join(",", bottom));
        }

        [Fact]
        public void Blur_RadialArea_BlursOutsideTheFocusAndKeepsTheCentre()
        {
            host.Execute("appbar blur");
            host.Execute("tap RadialBtn");
            Assert.Contains("CircularBlurArea (Ellipse)\n", host.Execute("show").Replace("\r", ""));
            ImageResult original = Original(), copy = SaveCopy();
            Assert.True(MeanDifference(original, copy) > 15);
            int[] centre = Pixel(copy, 32, 24), was = Pixel(original, 32, 24);
            Assert.True(Math.Abs(centre[0] - was[0]) + Math.Abs(centre[2] - was[2]) < 20);
        }

        [Fact]
        public void Blur_SwitchingFromRadialToTilt_ShowsOnlyTheBand()
        {
            host.Execute("appbar blur");
            host.Execute("tap RadialBtn");
            host.Execute("tap TiltBtn");
            string screen = host.Execute("show").Replace("\r", "");
            Assert.Contains("RectangularBlurArea (", screen);
            Assert.DoesNotContain("CircularBlurArea (Ellipse)\n", screen);
        }

        [Fact]
        public void ColorPop_FirstDominantColour_KeepsOneRegionAndGreysTheRest()
        {
            host.Execute("appbar Color pop");
            host.Execute("tap ColorBox1Btn");
            Assert.Contains("ColorBox1Btn (IconToggleButton) checked=True", host.Execute("show"));
            ImageResult copy = SaveCopy();
            int[][] pixels = { Pixel(copy, 4, 4), Pixel(copy, 60, 44), Pixel(copy, 32, 24) };
            int grey = pixels.Count(p => p.Max() - p.Min() < 20), coloured = pixels.Count(p => p.Max() - p.Min() > 100);
            Assert.Equal(2, grey);
            Assert.Equal(1, coloured);
        }

        [Fact]
        public void Revert_AfterAFilter_SavesTheOriginalAgain()
        {
            host.Execute("appbar filters");
            host.Execute("tap VividBtn");
            host.Execute("back");
            host.Execute("appbar Revert");
            Assert.True(MeanDifference(Original(), SaveCopy()) < 8);
        }

        [Fact]
        public void APassThatFailsOnABrokenPicture_LeavesThePipelineShowingTheNextEdits()
        {
            var pipeline = FiltersPipelineFactory.Current;
            // The photo with 12-bit samples in its frame header: its size reads, its pixels do not decode.
            byte[] broken = File.ReadAllBytes(Path.Combine(library, "photo.jpg"));
            broken[Enumerable.Range(0, broken.Length - 1).First(i => broken[i] == 0xFF && broken[i + 1] == 0xC0) + 4] = 12;
            pipeline.LoadAsync(broken).Wait();

            var failing = new System.Threading.ManualResetEventSlim();
            var shown = new System.Threading.ManualResetEventSlim();
            pipeline.ProcessingIsReady += (s, e) =>
            {
                if (failing.IsSet)
                {
                    shown.Set();
                    return;
                }
                // Asked while a frame is shown, both come in the next pass, whose blur renders the broken picture.
                pipeline.SetBlurEffect(new Nokia.CreativeStudio.FiltersPipeline.BlurEffectInfo());
                pipeline.SetAutoEnhance(false, 0, 0, 0, 0, 0);
                failing.Set();
            };
            pipeline.Adjust(0, 0, 0, 0, 0);
            Assert.True(failing.Wait(5000));
            for (DateTime end = DateTime.UtcNow.AddSeconds(5); !shown.IsSet && DateTime.UtcNow < end; System.Threading.Thread.Sleep(100))
                pipeline.Adjust(0.2, 0, 0, 0, 0);
            Assert.True(shown.IsSet);
        }

        [Fact]
        public void Tombstone_AndResume_KeepTheEditsAndTheHistory()
        {
            host.Execute("appbar filters");
            host.Execute("tap VividBtn");
            host.Execute("back");
            host.Execute("appbar adjust");
            host.Execute("tap AdjustmentOneBtn");
            host.Execute("text AdjustValueSliderHorizontal 0.4");
            host.Execute("back");
            string history = ((IAutofacContainerProvider)host.App).AutofacContainer.Resolve<EditHistoryManager>().Serialize();
            try
            {
                Assert.Contains("[app] tombstoned", host.Execute("tombstone"));
                EditHistoryManager resumed = ((IAutofacContainerProvider)host.App).AutofacContainer.Resolve<EditHistoryManager>();
                Assert.Equal(history, resumed.Serialize());
                Assert.Contains("page: Nokia.CreativeStudio.Views.ImageEditorPage", host.Execute("show"));
                SaveCopy();
            }
            finally
            {
                System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Clear();
                System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Save();
            }
        }
    }
}
