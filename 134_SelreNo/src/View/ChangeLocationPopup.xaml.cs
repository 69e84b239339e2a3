/*
 * A popup where the user types a new location. Each time it opens, it clears the search text,
 * links the input field with the suggestion list and gives the field focus. Done, or Enter in the
 * field, trims the text. Text that isCurrentLocation accepts is never queried: the popup closes
 * and the parent is told only when m_bCurrentLocationContine is set. Any other text goes to
 * locationQuery, and ManualLocationNameCallback acts on the records it receives.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

using System.Windows.Controls.Primitives;
using System.Device.Location;

using SelreNo.Utils;


namespace SelreNo.View
{
    public partial class ChangeLocationPopup : LocationPopupBase
    {
        public ChangeLocationPopup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting true opens the popup and then calls InitPopup, so every opening starts from a
        /// reset, focused field; setting false only closes it.
        /// </summary>
        public bool IsOpen
        {
            get { return LayoutRoot.IsOpen; }
            set
            {
                LayoutRoot.IsOpen = value;

                if (value)
                {
                    InitPopup();
                }
            }
        }

        protected override void PageLayoutUpdated(object sender, EventArgs e)
        {
            base.PageLayoutUpdated(sender, e);
        }

        protected override void InitPopup()
        {
            base.InitPopup();

            // Clears the last query so the field opens empty.
            App.vmInputs.inputSearchLocation.UserInput = "";

            this.locationView.DataContext = App.vmInputs.inputSearchLocation;
            // Suggestions come from the location history and the location dictionary; the next
            // line links the assist view back to this input view.
            this.locationView.setInputAssistView(inputAssistView, App.vmHistories.searchLocationHistory, DictionaryLocations.Sentences);

            this.inputAssistView.setInputView(locationView, true);
            this.locationView.setLocationInputFlag(true);
            this.locationView.setFocus();
        }

        /// <summary>
        /// Done and the query callback reuse this with null arguments, so it must not read sender
        /// or e.
        /// </summary>
        private void OnCancelButtonClicked(object sender, RoutedEventArgs e)
        {
            IsOpen = false;
            m_ParentPage.ShowPage();
        }

        private void OnDoneButtonClicked(object sender, RoutedEventArgs e)
        {
            string userInput = App.vmInputs.inputSearchLocation.UserInput.Trim();

            if (isCurrentLocation(userInput))
            {
                // When the flag is false, nothing happens and the popup stays open.
                if (m_bCurrentLocationContine)
                {
                    OnCancelButtonClicked(null, null);
                    m_ParentPage.UserChangedLocation(false);
                }
            }
            else
            {
                locationQuery(userInput);
            }
        }
        
        protected override void ManualLocationNameCallback(IEnumerable<MultiLocationItem> locationRecords)
        {
            base.ManualLocationNameCallback(locationRecords);
            
            // The base call runs first so that m_newLocation reflects these records before the
            // checks, which run in order: no match, several matches, one address.
            if (m_newLocation.isNoMatch())
            {
                locationView.Focus();
                return;
            }

            if (m_newLocation.isMultiMatch())
            {
                // With several candidates the records go to the suggestion list and the popup
                // stays open for a choice.
                inputAssistView.setItemsSource(locationRecords);
                return;
            }

            if (m_newLocation.isAddressAvailable())
            {
                // Overwrites the typed text with the resolved address, so the saved inputs and the
                // history entry both hold that address.
                App.vmInputs.inputSearchLocation.UserInput = m_newLocation.getAddress();

                App.vmInputs.SaveInputsToStorage();
                App.vmHistories.SaveLocationHistory(App.vmInputs.inputSearchLocation.UserInput.Trim());

                OnCancelButtonClicked(null, null);
                m_ParentPage.UserChangedLocation(false);
            }
        }

        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            base.OnKeyUp(e);

            // Focus moves to the Done button, and then the same path as a click runs.
            if (e.Key == Key.Enter)
            {
                this.locationDone.Focus();
                RoutedEventArgs evtArgs = new RoutedEventArgs();
                OnDoneButtonClicked(sender, evtArgs);
            }
        }

        private void OnInputViewGotFocus(object sender, RoutedEventArgs e)
        {
            // Repeats the two-way link that InitPopup makes, every time the field gets focus.
            inputAssistView.setInputView(locationView, true);
            locationView.setInputAssistView(inputAssistView, App.vmHistories.searchLocationHistory, DictionaryLocations.Sentences);
        }

        private void OnAssistManipulationStarted(object sender, System.Windows.Input.ManipulationStartedEventArgs e)
        {
        }

        private void OnAssistManipulationCompleted(object sender, System.Windows.Input.ManipulationCompletedEventArgs e)
        {
        }
    }
}
