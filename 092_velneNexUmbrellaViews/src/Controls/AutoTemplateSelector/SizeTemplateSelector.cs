/*
 * Accepts an element when its actual size lies within the optional bounds; unset bounds are
 * skipped and set bounds are inclusive.
 */
using System.Windows;

namespace velneNex.Umbrella.Views.Controls.AutoTemplateSelector
{
    public class SizeTemplateSelector : ITemplateSelector
    {
        public DataTemplate Template { get; set; }

        public double? MinWidth { get; set; }

        public double? MaxWidth { get; set; }

        public double? MinHeight { get; set; }

        public double? MaxHeight { get; set; }

        public bool IsValid(FrameworkElement presenter)
        {
            // With MinWidth 300 and MaxWidth 600, widths of 300 and 600 pass, while 299.5 is
            // rejected here.
            if (MinWidth.HasValue && presenter.ActualWidth < MinWidth) return false;
            if (MinHeight.HasValue && presenter.ActualHeight < MinHeight) return false;
            if (MaxWidth.HasValue && presenter.ActualWidth > MaxWidth) return false;
            if (MaxHeight.HasValue && presenter.ActualHeight > MaxHeight) return false;

            return true;
        }
    }
}
