// Stand-in for the phone's Windows.UI.Xaml.Controls.Primitives.RangeBase (Windows Runtime XAML): a value
// kept between Minimum and Maximum.
namespace Windows.UI.Xaml.Controls.Primitives
{
    public class RangeBase : Control
    {
        private double minimum;
        private double maximum = 1;
        private double value;

        public double Minimum
        {
            get { return minimum; }
            set { minimum = value; if (maximum < minimum) maximum = minimum; Value = this.value; }
        }

        public double Maximum
        {
            get { return maximum; }
            set { maximum = value < minimum ? minimum : value; Value = this.value; }
        }

        public double Value
        {
            get { return value; }
            set { this.value = value < minimum ? minimum : (value > maximum ? maximum : value); }
        }
    }
}
