using System.Windows.Controls;

namespace SelreNo
{
    /// <summary>
    /// The location line of the pages' headers: a text shown in one line.
    /// </summary>
    public class TextBlockTrimming : ContentControl
    {
        public string Text
        {
            get { return Content as string; }
            set { Content = value; }
        }
    }
}
