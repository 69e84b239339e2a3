using System.ComponentModel;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

namespace Drive.Presenters.Pages.Interfaces
{
    /// <summary>
    /// Presenter for the recents page; the page forwards back key, navigation and orientation
    /// events here.
    /// </summary>
    public interface IRecentsPagePresenter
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
    }
}
