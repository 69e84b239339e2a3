using System;
using System.IO;
using System.Threading.Tasks;
using Nokia.CreativeStudio.Model;
using Nokia.CreativeStudio.FiltersPipeline;
using Nokia.CreativeStudio.Model.Contracts;
using SinglePhotoViewerUserControl;
using StbImageSharp;
using Windows.Foundation;
using Xunit;

namespace Tests.NokiaCreativeStudio
{
    /// <summary>The editor's model on a photo file: the edit history and its serialisation, the reframing crop,
    /// overwriting with the edit metadata that 076 reads back, and the launch URI mapping.</summary>
    public class ModelTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "cs-model-" + Guid.NewGuid().ToString("N"));
        private readonly string photo;

        public ModelTests()
        {
            Directory.CreateDirectory(folder);
            photo = Path.Combine(folder, "photo.jpg");
            ImageEditorTests.WritePhoto(photo);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private async Task<(EditingContextFactory, IEditingContext)> OpenAsync()
        {
            EditingContextFactory factory = new EditingContextFactory();
            return (factory, await factory.CreateContextAsync(photo));
        }

        [Fact]
        public async Task EditHistory_UndoesRedoesAndSurvivesSerialisation()
        {
            (EditingContextFactory factory, IEditingContext context) = await OpenAsync();
            EditOperationFactory operations = new EditOperationFactory();
            EditHistoryManager history = new EditHistoryManager { ContextFactory = factory, OperationFactory = operations };
            history.Push(operations.CreateImageAdjustEditingOp(ImageEditingHistoryOperationType.Brightness, 0, 0.5f));
            history.Push(operations.CreateImageEffectEditingOp(ImageEditingHistoryOperationType.VividEffect, ImageEditingHistoryOperationType.NoEffect));
            history.Push(operations.CreateImageAdjustEditingOp(ImageEditingHistoryOperationType.Colortone, 0, 0.25f));
            context.ImageAdjust.ColorTone = 0.25f;

            Assert.True(history.Undo());
            Assert.Equal(0, context.ImageAdjust.ColorTone);
            Assert.Equal("Colortone_0_0.25;VividEffect_NoEffect;Brightness_0_0.5;1", history.Serialize());

            EditHistoryManager restored = new EditHistoryManager { ContextFactory = factory, OperationFactory = operations };
            restored.Deserialize(history.Serialize());
            Assert.True(restored.Redo());
            Assert.Equal(0.25f, context.ImageAdjust.ColorTone);
            Assert.True(restored.Undo());
            Assert.True(restored.Undo());
            Assert.Equal(EffectType.NoEffect, context.ImageAdjust.Effect);
            // A new edit after undoing drops what could have been redone.
            restored.Push(operations.CreateImageAdjustEditingOp(ImageEditingHistoryOperationType.Shadows, 0, 0.1f));
            Assert.False(restored.Redo());
            Assert.Equal("Shadows_0_0.1;Brightness_0_0.5;0", restored.Serialize());

            Assert.Throws<FormatException>(() => restored.Deserialize("Brightness_0_0.5;"));
            Assert.Throws<Exception>(() => operations.TryDeserialize("Brightness_0"));
        }

        [Fact]
        public async Task Reframing_CropsTheRegionOfInterestOfTheMasterImage()
        {
            (EditingContextFactory factory, IEditingContext context) = await OpenAsync();
            // The left half: its centre and size are fractions of the image.
            context.CurrentRegionOfInterest = new RegionOfInterest(new Point(0.25, 0.5), new Size(0.5, 1), 0);
            await context.DoReframingAsync();

            Assert.Equal(new Size(32, 48), context.Photo.ImageSize);
            ImageResult left = ImageResult.FromMemory(context.Photo.ImageData, ColorComponents.RedGreenBlue);
            Assert.Equal(new[] { 32, 48 }, new[] { left.Width, left.Height });
            int[] corner = ImageEditorTests.Pixel(left, 2, 2), edge = ImageEditorTests.Pixel(left, 30, 2);
            Assert.True(corner[0] > 150 && corner[2] < 80 && edge[0] > 150 && edge[2] < 80, string.Join(",", edge));
        }

        [Fact]
        public async Task Overwrite_KeepsTheOriginalBesideAndWritesTheEditMetadata()
        {
            byte[] original = File.ReadAllBytes(photo);
            (EditingContextFactory factory, IEditingContext context) = await OpenAsync();
            Assert.True(context.Photo.IsLocalImage);
            context.ImageAdjust.Brightness = 0.5f;
            context.ImageAdjust.Effect = EffectType.VividEffect;

            await new SavingService(new FileManager()).ReplaceImageAsync(context);

            Assert.Equal(original, File.ReadAllBytes(photo + ".orig"));
            var reopened = new Nokia.CreativeStudio.Model.ImageInfo(photo);
            Assert.Equal(0.5f, reopened.StoredParams.Brightness);
            Assert.Equal(EffectType.VividEffect, reopened.StoredParams.Effect);
        }

        [Fact]
        public async Task ReplacingAFile_WithShorterContent_LeavesNoOldBytes()
        {
            byte[] shorter = { 1, 2, 3 };
            new FileManager().ReplaceFileContent(photo, stream => stream.Write(shorter, 0, shorter.Length));
            Assert.Equal(shorter, File.ReadAllBytes(photo));

            ImageEditorTests.WritePhoto(photo);
            await new FileManager().ReplaceFileContentAsync(await global::Windows.Storage.StorageFile.GetFileFromPathAsync(photo), stream => stream.Write(shorter, 0, shorter.Length));
            Assert.Equal(shorter, File.ReadAllBytes(photo));
        }

        [Theory]
        [InlineData("/MainPage.xaml?token=abc", "/Views/ImageEditorPage.xaml?FileId=abc&Type=EditMode")]
        [InlineData("/MainPage.xaml?Action=EditPhotoContent&FileId=7", "/Views/ImageEditorPage.xaml?FileId=7&Type=PhotoLib")]
        [InlineData("/MainPage.xaml?Action=EditPhotoContent&FileName=C%3A%5CPictures%5Cx.jpg", "/Views/ImageEditorPage.xaml?FilePath=C:\\Pictures\\x.jpg&Type=EditMode")]
        [InlineData("/MainPage.xaml?Action=RichMediaEdit&token=r1", "/Views/ImageEditorPage.xaml?FileId=r1&Type=EditMode")]
        [InlineData("/Views/AboutPage.xaml", "/Views/AboutPage.xaml")]
        public void LaunchUri_MapsToTheEditorPage(string launch, string mapped)
        {
            Assert.Equal(mapped, new CustomUriMapper().MapUri(new Uri(launch, UriKind.Relative)).OriginalString);
        }

        [Fact]
        public void LaunchUri_OfAnotherKind_IsRefused()
        {
            Assert.Throws<ArgumentException>(() => new CustomUriMapper().MapUri(new Uri("/MainPage.xaml?Action=Share&FileId=1", UriKind.Relative)));
        }
    }
}
