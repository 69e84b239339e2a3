using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TouchDisplaySettings.Controls
{
    /// <summary>
    /// A brightness slider with its header: its value, range, colour and visibility under the names the brightness
    /// page uses, and the tag that tells the page which level it sets.
    /// </summary>
    public class SliderControl : Slider
    {
        public string SliderTag { get; set; }

        public string HeaderText { get; set; }

        public double SliderValue
        {
            get { return Value; }
            set { Value = value; }
        }

        public double SliderMinimum
        {
            get { return Minimum; }
            set { Minimum = value; }
        }

        public double SliderMaximum
        {
            get { return Maximum; }
            set { Maximum = value; }
        }

        public Brush SliderBrush
        {
            get { return Foreground; }
            set { Foreground = value; }
        }

        public Visibility SliderVisibility
        {
            get { return Visibility; }
            set { Visibility = value; }
        }
    }
}
