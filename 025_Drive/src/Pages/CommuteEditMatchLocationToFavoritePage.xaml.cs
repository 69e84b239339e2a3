/*
 * Shows one commute location, as a title, subtitle and icon, above a list of favorite
 * destinations, and passes taps and the decline button on as its own events. UpdateItems either
 * fills in the location and enables the decline button, or shows a searching state with the button
 * disabled, and then sets the icon. ItemsSource is write-only and goes straight to the list box.
 */
using Drive.Controls.Toolkit;
using Drive.Entities;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Drive.Pages
{
	public partial class CommuteEditMatchLocationToFavoritePage : ApplicationPage, ICommuteEditMatchLocationToFavoritePage
	{
		private const string CURRENT_POSITION_IMAGE_URI = "MyRoute/create_commute_myposition.png";
		private const string START_POSITION_IMAGE_URI = "MyRoute/create_commute_startflag.png";
		private const string END_POSITION_IMAGE_URI = "MyRoute/create_commute_destflag.png";

		public event EventHandler NoThanksButtonClick;
		public event EventHandler<GestureEventArgs> FavoriteIconTap;
		public event EventHandler<GestureEventArgs> FavoriteDescriptionTap;

		public IEnumerable<Destination> ItemsSource
		{
			set { this.FavoritesItemsListBox.ItemsSource = value; }
		}

		public CommuteEditMatchLocationToFavoritePage()
		{
			this.InitializeComponent();
		}

		public void UpdateItems(Destination location, bool isStartPoint, bool isCurrentPosition = false)
		{
			string imageUri;
			// Picking the icon: start flag or destination flag by isStartPoint, but the
			// current-position image whenever isCurrentPosition is true. For example, a non-null
			// location with isStartPoint false and isCurrentPosition false gives the destination
			// flag.
			if (location != null && isStartPoint == true)
			{
				this.SetupNormalUI();
				this.UpdateTexts(location);
				imageUri = (isCurrentPosition == true ? CURRENT_POSITION_IMAGE_URI : START_POSITION_IMAGE_URI);
			}
			else if (location != null && !isStartPoint)
			{
				this.SetupNormalUI();
				this.UpdateTexts(location);
				imageUri = (isCurrentPosition == true ? CURRENT_POSITION_IMAGE_URI : END_POSITION_IMAGE_URI);
			}
			else
			{
				// A null location always means the searching state with the current-position icon,
				// whatever the two flags say.
				this.SetupLookingForLocation();
				imageUri = CURRENT_POSITION_IMAGE_URI;
			}
			this.CommuteLocationButtonImage.Source = imageUri.GetBitmapImage();
		}

		private void OnFavoriteIconTap(object sender, GestureEventArgs e)
		{
			// The delegate is copied to a local so a subscriber leaving between the null check and
			// the call cannot cause a null invocation.
			EventHandler<GestureEventArgs> handler = FavoriteIconTap;
			if (null != handler) handler(sender, e);
		}

		private void OnFavoriteDescriptionTap(object sender, GestureEventArgs e)
		{
			EventHandler<GestureEventArgs> handler = FavoriteDescriptionTap;
			if (null != handler) handler(sender, e);
		}

		private void OnNoThanksButtonClicked(object sender, System.Windows.RoutedEventArgs e)
		{
			EventHandler handler = NoThanksButtonClick;
			// Unlike the tap events, which forward the original sender, this passes the page
			// itself as sender.
			if (null != handler) handler(this, new EventArgs());
		}

		private void SetupLookingForLocation()
		{
			this.CommuteLocationButtonTextContainer.Visibility = System.Windows.Visibility.Collapsed;
			this.CommuteLocationButtonLookingForLocation.Visibility = System.Windows.Visibility.Visible;
			this.NoThanksButton.IsEnabled = false;
		}

		private void SetupNormalUI()
		{
			this.CommuteLocationButtonTextContainer.Visibility = System.Windows.Visibility.Visible;
			this.CommuteLocationButtonLookingForLocation.Visibility = System.Windows.Visibility.Collapsed;
			this.NoThanksButton.IsEnabled = true;
		}

		private void UpdateTexts(Destination destination)
		{
			this.CommuteLocationButtonTitle.Text = destination.AddressTitle;
			this.CommuteLocationButtonSubtitle.Text = destination.AddressSubTitle;
		}
	}
}
