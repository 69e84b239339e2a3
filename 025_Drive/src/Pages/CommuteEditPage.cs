/*
 * Backs the commute create/edit page for its presenter through the ICommuteEditPage members. Click
 * events pass straight through to the page's buttons. UpdateItems turns a CommuteEditInfo snapshot
 * into the start, destination and time fields and decides whether Save is enabled. ApplyEditState
 * and ApplyPinToStartState switch the page into its edit or pin-to-start layouts.
 * ShowCommuteCreationProgress swaps between the progress indicator and the commute fields.
 */
using Drive.Common.Assets.i18n;
using Drive.Entities;
using Drive.Controls;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;
using Microsoft.Phone.Controls;
using System.Windows;
using System.Windows.Controls;
using Drive.Utils;

namespace Drive.Pages
{
    /// <summary>
    ///   Implementation of ICommute interface. See that interface for API contract documentation.
    /// </summary>
    public partial class CommuteEditPage : ApplicationPage, ICommuteEditPage
    {
        #region Constants

        /// <summary>
        /// Icon paths picked by SetupStartButtonImage: the first when the start is the current
        /// position, the second for any other start.
        /// </summary>
        private const string USING_CURRENT_POSITION_IMAGE_URI = "MyRoute/create_commute_myposition.png";
        private const string USING_OTHER_POSITION_IMAGE_URI = "MyRoute/create_commute_startflag.png";

        #endregion

        #region events

        /// <summary>
        /// Each event adds and removes handlers directly on the button's Click event, so handlers
        /// receive the button itself as sender; the same pattern holds for every event below.
        /// </summary>
        public event RoutedEventHandler ToButtonClick
        {
            add { ToButton.Click += value; }
            remove { ToButton.Click -= value; }
        }

        public event RoutedEventHandler FromButtonClick
        {
            add { FromButton.Click += value; }
            remove { FromButton.Click -= value; }
        }

        public event RoutedEventHandler WhenButtonClick
        {
            add { WhenButton.Click += value; }
            remove { WhenButton.Click -= value; }
        }

        public event RoutedEventHandler SaveButtonClick
        {
            add { SaveButton.Click += value; }
            remove { SaveButton.Click -= value; }
        }

        public event RoutedEventHandler DeleteButtonClick
        {
            add { DeleteButton.Click += value; }
            remove { DeleteButton.Click -= value; }
        }

        public event RoutedEventHandler CancelButtonClick
        {
            add { CancelButton.Click += value; }
            remove { CancelButton.Click -= value; }
        }

        /// <summary>
        /// Reads and writes the Save button's live enabled state; UpdateItems also overwrites it on
        /// every call.
        /// </summary>
        public bool IsSaveButtonEnabled
        {
            get { return this.SaveButton.IsEnabled; }
            set { this.SaveButton.IsEnabled = value; }
        }

        public event RoutedEventHandler PinToStartButtonClick
        {
            add { PinToStartButton.Click += value; }
            remove { PinToStartButton.Click -= value; }
        }

        #endregion

        #region properties

        public string PageTitleText
        {
            set
            {
                PageTitle.Text = value;
            }
        }

        /// <summary>
        /// The getter looks only at the progress indicator, and the setter always keeps it and the
        /// commute fields opposite, e.g. true shows progress and collapses the fields.
        /// </summary>
        public bool ShowCommuteCreationProgress
        {
            get
            {
                return CreationProgress.Visibility == Visibility.Visible;
            }
            set
            {
                CreationProgress.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                CommuteFields.Visibility = !value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        #endregion

        public CommuteEditPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Apply the page state related to an edition (or deletion) of a commute.
        /// </summary>
        /// <param name="title">
        /// The title for this edit session.
        /// </param>
        /// <remarks>
        /// This API should have no logic embedded (only set UI state), but
        /// there are exceptions where it'd be harder to do in the interface or
        /// viewmodel, eg. the control isn't accessibel from the former or the
        /// state is responsibility of the viewmodel but the control update
        /// cycle isn't under the control of the latter).
        /// </remarks>
        public void ApplyEditState (string title)
        {
            // A 1-star width gives the left button column a proportional share of the row once the
            // Delete button is made visible.
            this.ButtonContainerLeftColumn.Width = new GridLength (1.0, GridUnitType.Star);
            this.DeleteButton.Visibility = Visibility.Visible;
            this.PageTitle.Text = title;
        }

        public void ApplyPinToStartState (MyRouteMenuTileInfo tileInfo)
        {
            this.PageTitle.Text = StringResources.WP_Drive_PinToSart_Title;

            // Hide regular content
            this.CommuteFields.Visibility = Visibility.Collapsed;
            this.CreationProgress.Visibility = Visibility.Collapsed;

            // Expose pin-to-start content
            this.PinToStart.Visibility = Visibility.Visible;
            // The fake tile's content is updated first so its size can settle before the deferred
            // state change below reveals it.
            this.FakeTrafficTileContent.Update (tileInfo);

            // Show the tile content on the next round, to allow the content size to update before we do it - otherwise
            // the tile wouldn't display it properly.
            Deferred.Execute (() =>
            {
                // Transitions are disabled, so the content appears at once rather than animating
                // in.
                VisualStateManager.GoToState (FakeTrafficTile, "ContentVisible", useTransitions: false);
            });
        }

        public void UpdateItems (CommuteEditInfo commuteEditInfo)
        {
            // A known start point takes precedence: its address is shown even if it also came from
            // the current position. If there is no start point and it is not the current position,
            // both containers keep their previous visibility.
            if (commuteEditInfo.HasStartPoint)
            {
                this.CommuteFromButtonTitle.Text         = commuteEditInfo.StartPoint.AddressTitle;
                this.CommuteFromButtonSubtitle.Text      = commuteEditInfo.StartPoint.AddressSubTitle;
                this.StartButtonTextContainer.Visibility = Visibility.Visible;
                this.StartButtonLookingForLocation.Visibility = Visibility.Collapsed;
            }
            else if (commuteEditInfo.IsStartPointCurrentPosition)
            {
                this.StartButtonTextContainer.Visibility = Visibility.Collapsed;
                // A current-position start with no resolved point yet shows the
                // looking-for-location element instead of address text.
                this.StartButtonLookingForLocation.Visibility = Visibility.Visible;
            }

            // The icon depends only on IsStartPointCurrentPosition, independent of which branch
            // above ran.
            SetupStartButtonImage(commuteEditInfo.IsStartPointCurrentPosition);

            if (commuteEditInfo.HasEndPoint)
            {
                this.CommuteToButtonTitle.Text    = commuteEditInfo.EndPoint.AddressTitle;
                this.CommuteToButtonSubtitle.Text = commuteEditInfo.EndPoint.AddressSubTitle;
                // SetupToButton shows the subtitle and applies the filled style, so the subtitle
                // set just above becomes visible.
                SetupToButton(isContentFilled: true);
            }
            else
            {
                SetupToButton(isContentFilled:false);
                // With no destination, the subtitle is hidden by SetupToButton and the title shows
                // the set-destination prompt instead of an address.
                this.CommuteToButtonTitle.Text = StringResources.wp7_drive_set_destination_item;
            }

            if (commuteEditInfo.IsManualCreation)
            {
                // Each time is split into a value and a unit for the two separate text blocks.
                var timeToMeasure = TimeFormatter.GetReadableTimeMeasure(commuteEditInfo.ToTime);
                this.TimeToValueItem.Text = timeToMeasure.Value;
                this.TimeToUnitItem.Text = timeToMeasure.Unit;

                var timeBackMeasure = TimeFormatter.GetReadableTimeMeasure(commuteEditInfo.BackTime);
                this.TimeBackValueItem.Text = timeBackMeasure.Value;
                this.TimeBackUnitItem.Text = timeBackMeasure.Unit;
            }
            else
            {
                this.WhenBlock.Visibility = Visibility.Collapsed;
            }

            // Time only matters for manual creation. For example, manual with start, end and no
            // ToTime gives isTimeOk false and Save disabled, while a non-manual commute with both
            // endpoints enables Save.
            var isTimeOk = commuteEditInfo.HasToTime && commuteEditInfo.IsManualCreation
                           || !commuteEditInfo.IsManualCreation;
            var isEnabled = commuteEditInfo.HasStartPoint && commuteEditInfo.HasEndPoint && isTimeOk;

            this.SaveButton.IsEnabled = isEnabled;
        }

        private void SetupStartButtonImage(bool isStartPointCurrentLocation)
        {
            var iconName = isStartPointCurrentLocation ? USING_CURRENT_POSITION_IMAGE_URI : USING_OTHER_POSITION_IMAGE_URI;
            this.StartButtonImage.Source = FwUtils.GetBitmapImage(iconName);
        }

        void SetupToButton(bool isContentFilled)
        {
            if (isContentFilled)
            {
                CommuteToButtonSubtitle.Visibility = System.Windows.Visibility.Visible;
                // Styles are fetched by key from application resources; the two keys select the
                // filled and empty look of the destination button.
                ToButton.Style = AppResources.Get<Style>("CommuteEditFilledButton");
            }
            else
            {
                CommuteToButtonSubtitle.Visibility = System.Windows.Visibility.Collapsed;
                ToButton.Style = AppResources.Get<Style>("CommuteEditEmptyButton");
            }
        }
    }
}
