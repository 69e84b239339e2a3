/*
 * Makes its layout list the base class's list, binds that list to the base's data collection, and
 * subscribes to the list's scroll notifications.
 */
using System.Windows.Controls;
using Microsoft.Phone.Controls;

namespace dorledex 
{
    public partial class HorizontalListBox : BaseListBox
    {
        public HorizontalListBox()
        {
            InitializeComponent();
            listbox = LayoutRoot;
            LayoutRoot.ItemsSource = data;
            LayoutRoot.OnScrollEvent += new ListBoxExt.ScrollingEventHandler(this.ScrollingEventHandler);
        }

        public void ScrollingEventHandler(bool stopped) {
        }

    }
}
