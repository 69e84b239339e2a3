using System.Windows;
using System.Windows.Controls;

namespace dorledex
{
    /// <summary>
    /// A set of pages (its children) of which one, Page, is shown.
    /// </summary>
    public class PageView : Grid
    {
        private int page;

        public int Page
        {
            get { return page; }
            set
            {
                page = value;
                for (int i = 0; i < Children.Count; i++) Children[i].Visibility = i == page ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
}
