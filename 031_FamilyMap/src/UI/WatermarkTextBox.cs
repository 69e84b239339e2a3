using System.Windows.Controls;

namespace FamilyMap.UI
{
    /// <summary>A text box that shows a hint (its watermark) while it is empty.</summary>
    public class WatermarkTextBox : TextBox
    {
        public string WatermarkText { get; set; }
    }
}
