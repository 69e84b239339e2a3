/*
 * Drives the page where the user names a commute location and sees its address on a location
 * button. The caller reaches the name box, OK button and location button only through this page's
 * events and properties. UpdateItems is the entry point. With a destination, it stores it, fills
 * the name and address texts and enables OK. Without one, it shows a looking-for-location state
 * with OK disabled. The button image is picked from whether the point is the start or the end and
 * whether it is the current position.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Drive.Controls;
using Drive.Entities;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;

namespace Drive.Pages
{
    public partial class CommuteEditLocationPage : ApplicationPage, ICommuteEditLocationPage
    {
        #region Constants
        private const string CURRENT_POSITION_IMAGE_URI = "MyRoute/create_commute_myposition.png";
        private const string START_POSITION_IMAGE_URI = "MyRoute/create_commute_startflag.png";
        private const string END_POSITION_IMAGE_URI = "MyRoute/create_commute_destflag.png";
        #endregion

        #region Vars
        /// <summary>
        /// Holds the last non-null destination given to UpdateItems; SetupNormalUI reads its
        /// CustomTitle, so it must be assigned first, as UpdateItems does.
        /// </summary>
        private Destination currentDestination;
        #endregion

        #region Events
        public event System.EventHandler<KeyEventArgs> NameTextBoxKeyUp;
        /// <summary>
        /// Subscriptions go straight onto OkButton.Click, so handlers receive the button, not the
        /// page, as sender.
        /// </summary>
        public event RoutedEventHandler OkButtonClick
        {
            add { OkButton.Click += value; }
            remove { OkButton.Click -= value; }
        }
        public event RoutedEventHandler LocationButtonClick
        {
            add { LocationButton.Click += value; }
            remove { LocationButton.Click -= value; }
        }
        #endregion

        #region Properties
        public string NameText
        {
            get { return NameTextBox.Text; }
            set { NameTextBox.Text = value; }
        }
        
        public bool LocationButtonEnabled
        {
            get { return LocationButton.IsEnabled; }
            set { LocationButton.IsEnabled = value; }
        }
        #endregion

        #region Constructor
        public CommuteEditLocationPage()
        {
            InitializeComponent();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Disabling the text box takes focus away from it, which hides the soft keyboard;
        /// re-enabling it at once leaves it usable and keeps its text.
        /// </summary>
        public void CloseSoftwareKeyboard()
        {
            NameTextBox.IsEnabled = false;
            NameTextBox.IsEnabled = true;
        }

        public void UpdateItems(Destination destination, bool isStartPoint, bool isCurrentPosition = false)
        {
            string imageUri;
            bool isDestinationValid = false;

            // On null, currentDestination keeps its earlier value and the name and address texts
            // are left as they were.
            if (destination != null)
            {
                isDestinationValid = true;
                currentDestination = destination;
                SetupNormalUI();
                UpdateTexts(destination);
            }

            // Example: start point, not current position, gives the start flag; end point with
            // isCurrentPosition true gives the current-position image; a null destination always
            // gives the current-position image, whatever the flags.
            if ((isDestinationValid == true) && (isStartPoint == true))
            {
                imageUri = isCurrentPosition == true ? CURRENT_POSITION_IMAGE_URI : START_POSITION_IMAGE_URI;
            }
            else if ((isDestinationValid == true) && (isStartPoint == false))
            {
                imageUri = isCurrentPosition == true ? CURRENT_POSITION_IMAGE_URI : END_POSITION_IMAGE_URI;
            }
            else
            {
                SetupLookingForLocation();
                imageUri = CURRENT_POSITION_IMAGE_URI;
            }

            CommuteLocationButtonImage.Source = FwUtils.GetBitmapImage(imageUri);
        }
        #endregion

        #region Event Handlers

        private void OnNameTextBoxKeyUp(object sender, KeyEventArgs e)
        {
            // Relays the key event with the page as sender rather than the text box; nothing is
            // raised when no one has subscribed.
            if (NameTextBoxKeyUp != null) NameTextBoxKeyUp(this, e);
        }

        #endregion

        #region Private methods
        private void SetupLookingForLocation()
        {
            CommuteLocationButtonTextContainer.Visibility = Visibility.Collapsed;
            CommuteLocationButtonLookingForLocation.Visibility = Visibility.Visible;
            OkButton.IsEnabled = false;
        }

        private void SetupNormalUI()
        {
            // A null, empty or whitespace-only custom title clears the name box, so a name from an
            // earlier destination is not left behind.
            if (!string.IsNullOrWhiteSpace(currentDestination.CustomTitle))
            {
                NameText = currentDestination.CustomTitle;
            }
            else
            {
                NameText = "";
            }

            // Shows the address text and hides the looking-for-location indicator, the reverse of
            // SetupLookingForLocation.
            CommuteLocationButtonTextContainer.Visibility = Visibility.Visible;
            CommuteLocationButtonLookingForLocation.Visibility = Visibility.Collapsed;
            OkButton.IsEnabled = true;
        }

        private void UpdateTexts(Destination destination)
        {
            CommuteLocationButtonTitle.Text = destination.AddressTitle;
            CommuteLocationButtonSubtitle.Text = destination.AddressSubTitle;
        }
        #endregion
    }
}
