/*
 * Shows the app-wide hot deals list and passes a chosen deal to the owning MainPage. setParentPage
 * must be called before any selection, and setItemsSource binds App.m_hotDealsList.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;


namespace SelreNo.View
{
    public partial class HotDealsView : UserControl
    {
        private MainPage    m_ParentPage = null;

        public HotDealsView()
        {
            InitializeComponent();
        }

        public void setParentPage(MainPage parentPage)
        {
            m_ParentPage = parentPage;
        }

        public void setItemsSource()
        {
            this.LayoutRoot.ItemsSource = App.m_hotDealsList;
        }

        public void ScrollIntoView(object o)
        {
            this.LayoutRoot.ScrollIntoView(o);
        }

        private void OnManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            // Clearing the selection at each touch lets the same item be chosen again.
            this.LayoutRoot.SelectedItem = null;
        }

        private void HotDealsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox oldscroll = sender as ListBox;

            // Clearing the selection fires this handler with index -1, and that case is ignored.
            if (oldscroll.SelectedIndex < 0)
                return;

            HotDealsItem item = (HotDealsItem)oldscroll.SelectedItem;
            m_ParentPage.HotDealsItemNavigate(item);

        }
    } // end of class
} // end of namespace
