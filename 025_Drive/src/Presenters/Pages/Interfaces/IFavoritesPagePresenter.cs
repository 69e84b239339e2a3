using System.ComponentModel;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

namespace Drive.Presenters.Pages.Interfaces
{
    /// <summary>
    /// Presenter for the favourites page; the page forwards its lifecycle events here, including
    /// journal removal, which the recents presenter does not receive.
    /// </summary>
    public interface IFavoritesPagePresenter
    {
        /// <summary>
        /// This method should be point in the lifetime cycle when a hardware back button was pressed
        /// </summary>
        void OnBackKeyPress( CancelEventArgs e );
        
        /// <summary>
        /// This method should be registered to the page navigated to event
        /// </summary>
        void OnNavigatedTo( NavigationEventArgs e );

        /// <summary>
        /// This method should be point in the lifetime cycle when orientation was changed
        /// </summary>
        void OnOrientationChanged( OrientationChangedEventArgs e );

        /// <summary>
        /// This method should be registered to the RemovedFromJournal event
        /// </summary>
        void OnRemovedFromJournal( JournalEntryRemovedEventArgs e );
    }
}
