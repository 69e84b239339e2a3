/*
 * Shows the app's business promotion list and passes a tapped promotion's name to the parent page
 * to start a search.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace SelreNo.View
{
    public partial class BusinessPromoView : UserControl
    {
        /// <summary>
        /// Must be set through setParentPage before any selection, because PromoSelectionChanged
        /// calls it directly.
        /// </summary>
        MainPage m_ParentPage = null;

        public BusinessPromoView()
        {
            InitializeComponent();

            LayoutRoot.ItemsSource = App.m_businessPromoList;
        }

        public void setParentPage(MainPage parentPage)
        {
            m_ParentPage = parentPage;
        } 
        
        private void PromoSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox lb = sender as ListBox;
            // Clearing the selection raises this handler again with index -1, and that case is
            // ignored.
            if (lb.SelectedIndex < 0)
                return;

            BusinessPromoItem bpi = (BusinessPromoItem)lb.SelectedItem;

            m_ParentPage.SearchPromoNavigate(bpi.ItemName);
}

        private void OnManipulationStarted(object sender, System.Windows.Input.ManipulationStartedEventArgs e)
        {
            // Dropping the selection when a touch begins means tapping the same promotion again
            // still raises SelectionChanged.
            LayoutRoot.SelectedItem = null;
        }

        private void OnManipulationCompleted(object sender, System.Windows.Input.ManipulationCompletedEventArgs e)
        {
        }
    }
}
