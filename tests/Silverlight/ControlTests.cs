using System;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using Xunit;

namespace Tests.Silverlight
{
    [Collection("PhoneHost")]
    public class ControlTests
    {
        [Fact]
        public void ASliderValueSetBeforeItsRange_IsTakenOnceTheRangeAdmitsIt()
        {
            // 066's blur slider: its binding gives the value before the minimum and maximum.
            Slider slider = new Slider { Value = 57.67 };
            Assert.Equal(10.0, slider.Value);

            slider.Maximum = 255;
            slider.Minimum = 1;

            Assert.Equal(57.67, slider.Value);
        }

        [Fact]
        public void ARunsNewText_ShowsInItsTextBlock()
        {
            TextBlock header = new TextBlock();
            Run artist = new Run();
            header.Inlines.Add(new Run { Text = "No artist match found for " });
            header.Inlines.Add(artist);

            artist.Text = "Nobody Known";

            Assert.Equal("No artist match found for Nobody Known", header.Text);
        }

        [Fact]
        public void AMediaElementTakenOutOfTheTree_ClosesItsSource()
        {
            Grid root = new Grid();
            root.RaiseLoaded();
            MediaElement player = new MediaElement { Source = new Uri("http://127.0.0.1/clip.mp4") };
            root.Children.Add(player);
            DispatcherLoop.Current.Pump();
            Assert.Equal(MediaElementState.Playing, player.CurrentState);

            root.Children.Remove(player);

            Assert.Equal(MediaElementState.Closed, player.CurrentState);
        }
    }
}
