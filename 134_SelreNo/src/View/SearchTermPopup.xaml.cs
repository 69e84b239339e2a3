/*
 * Runs the search popup: opening it resets the search term, binds the term and location inputs to
 * shared view models and focuses the term box. A search first settles the location by accepting
 * the current address, handling the current-location case, or otherwise calling locationQuery.
 * ManualLocationNameCallback reacts to a set of location records and continues the search once a
 * single address is known. The search then validates the term, saves inputs and history, closes
 * the popup and hands the term to the parent page. Focus changes move the shared input-assist view
 * between the two input boxes, each with its own history and suggestion lists.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace SelreNo.View
{
    public partial class SearchTermPopup : LocationPopupBase
    {
        public SearchTermPopup()
        {
	        InitializeComponent();
        }

        public bool IsOpen
        {
	        get { return this.LayoutRoot.IsOpen; }
	        set 
	        { 
		        this.LayoutRoot.IsOpen = value;
		        // Only opening runs InitPopup; closing just hides the popup.
		        if(value == true){
			        InitPopup();			 
		        }
	        }
        }
        protected override void PageLayoutUpdated(object sender, EventArgs e)
        {
	        base.PageLayoutUpdated(sender, e);
        }

        protected override void InitPopup ()
        {
	        base.InitPopup();

	        App.vmHistories.GetSearchTermHistory(null);

	        // The term box is cleared on every open, while this method leaves the location input's
	        // text untouched.
	        App.vmInputs.inputSearchTerm.UserInput = "";
	        this.searchTermView.DataContext = App.vmInputs.inputSearchTerm;
	        this.locationView.DataContext = App.vmInputs.inputSearchLocation;
	        this.locationView.setLocationInputFlag(true);

            this.searchTermView.setFocus();
        }
        private void OnCancelButtonClicked(object sender, RoutedEventArgs e)
        {
            this.IsOpen = false;
            m_ParentPage.ShowPage();
        }

        private void OnSearchButtonClicked(object sender, RoutedEventArgs e)
        {
	        string strLocation = App.vmInputs.inputSearchLocation.UserInput.Trim();

	        // There are three cases. Text matching the current display address, ignoring case,
	        // continues at once. Text naming the current location continues only when
	        // m_bCurrentLocationContine is set. Anything else goes to locationQuery.
	        if (App.m_location != null && 
                strLocation.Equals(App.m_location.getDisplayAddress(), StringComparison.OrdinalIgnoreCase))
	        {
		        // User input unchanged
		        SearchButtonContinue();
	        }
	        else if ( isCurrentLocation ( strLocation ) == true )
	        {
                if (m_bCurrentLocationContine == true)
                {
                    SearchButtonContinue();
                }
	        }
	        else
	        {
		        locationQuery(strLocation);
	        }
        }

        override protected void ManualLocationNameCallback ( IEnumerable<MultiLocationItem> locationRecords  )
        {
	        base.ManualLocationNameCallback ( locationRecords );
	        // The rest assumes the base call left m_newLocation valid, as the assert states.
	        Debug.Assert ( m_newLocation.isValid() == true );

	        // No match returns focus to the location box, and several matches become the assist
	        // list's items. Only a single usable address is written back into the input, recorded
	        // in history, and used to continue the search.
	        if ( m_newLocation.isNoMatch() == true )
	        {
		        this.locationView.Focus();
	        }
	        else if ( m_newLocation.isMultiMatch() == true )
	        {
                this.inputAssistView.setItemsSource( locationRecords );
	        }
	        else if ( m_newLocation.isAddressAvailable() == true )
	        {
		        App.vmInputs.inputSearchLocation.UserInput = m_newLocation.getAddress();
		        App.vmHistories.SaveLocationHistory(App.vmInputs.inputSearchLocation.UserInput.Trim());

		        SearchButtonContinue();
	        }
        }

        private void SearchButtonContinue()
        {
	        string strSearchParameter = App.vmInputs.inputSearchTerm.UserInput.Trim();

	        // A blank or whitespace-only term stops here with a message, before anything is saved
	        // or the popup closes.
	        if (strSearchParameter.Length == 0)
	        {
		        MessageBox.Show("Input Error.\r\n" + "Please enter a search query.",
                    "SelreNo", 
                    MessageBoxButton.OK);
		        this.searchTermView.Focus();
		        return;
	        }

	        App.vmInputs.SaveInputsToStorage();
	        App.vmHistories.SaveSearchTermHistory(strSearchParameter);

	        // Cancel the popup
	        this.OnCancelButtonClicked(null, null);
	        // The parent is told about the location change before SearchGo receives the term, and
	        // both run after the popup has closed and the page is shown again.
	        m_ParentPage.UserChangedLocation(true);
	        m_ParentPage.SearchGo(strSearchParameter);
        }

        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            base.OnKeyUp(e);
	        // Enter behaves like the search button and goes through the same three-way location
	        // check.
	        if( e.Key == Key.Enter)
	        {
		        RoutedEventArgs e0 = new RoutedEventArgs();
		        this.OnSearchButtonClicked(sender, e0);
	        }
        }

        private void OnInputViewLostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void OnInputViewGotFocus(object sender, RoutedEventArgs e)
        {
            InputView inputView = sender as InputView;
            string strUserInput = inputView.inputText.Text.Trim();

            bool bIsLocationView = false;
            ICollection<InputAssistItem> inputHistory = null;
            ICollection<InputAssistItem> inputSentences = null;
            // Focusing one box calls removeInputAssistView on the other before the single shared
            // assist view is attached to the focused input, together with that input's history and
            // sentences.
            if (inputView == this.searchTermView)
            {
                this.locationView.removeInputAssistView();

                inputHistory = App.vmHistories.searchTermHistory;
                inputSentences = DictionaryBusinesses.Sentences;
            }
            else if (inputView == this.locationView)
            {
                this.searchTermView.removeInputAssistView();

                bIsLocationView = true;

                inputHistory = App.vmHistories.searchLocationHistory;
                inputSentences = DictionaryLocations.Sentences;
            }
            this.inputAssistView.setInputView(inputView, bIsLocationView);
            inputView.setInputAssistView(this.inputAssistView, inputHistory, inputSentences);
        }

        private void BindSearchTermData()
        {
	        this.searchTermView.setInputAssistView( 
		        this.inputAssistView, DictionaryBusinesses.Sentences, 
                App.vmHistories.searchTermHistory);
        }
        private void SignalSearchTermHistoryLoaded(object obj)
        {
        }

        private void SignalLocationHistoryLoaded(object obj)
        {
        }
    }
}
