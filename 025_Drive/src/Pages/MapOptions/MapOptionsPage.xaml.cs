/*
 * Exposes the map options screen to a presenter through events and setter methods. Most public
 * click events forward their add and remove straight to a XAML control, so handlers attach to that
 * control directly. Manage maps is the exception: the page re-raises it from its own handler. The
 * setters push subtitles, images, checked state and visibility into the controls. Navigation
 * handlers save the scroll container's state into State on every departure and reload it only when
 * the page returns from tombstoning.
 */
using System;
using Drive.Common.Assets.i18n;
using Drive.FrameworkExtensions;
using Drive.Pages.MapOptions.Interfaces;
using Drive.Utils;
using Microsoft.Phone.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;

namespace Drive.Pages.MapOptions
{
	public partial class MapOptionsPage : ApplicationPage, IMapOptionsPage
	{
		/// <summary>
		/// A real event rather than a forwarding one: subscribers are called from OnManageMapsClick
		/// with the page, not the list item, as sender.
		/// </summary>
		public event RoutedEventHandler ManageMapsClick;

		/// <summary>
		/// Forwarding accessor with no backing field: the handler lives on TrafficFlowsItem, so the
		/// sender it receives is the control. The events below follow the same pattern.
		/// </summary>
		public event RoutedEventHandler TrafficFlowsClick
		{
			add { TrafficFlowsItem.Click += value; }
			remove { TrafficFlowsItem.Click -= value; }
		}

		public event RoutedEventHandler LandmarksClick
		{
			add { LandmarksCheckBox.Click += value; }
			remove { LandmarksCheckBox.Click -= value; }
		}

		public event RoutedEventHandler MapColorsClick
		{
			add { MapColorsItem.Click += value; }
			remove { MapColorsItem.Click -= value; }
		}

		public event RoutedEventHandler MapOrientationClick
		{
			add { MapOrientationItem.Click += value; }
			remove { MapOrientationItem.Click -= value; }
		}

		public event RoutedEventHandler FavoritesOnMapClick
		{
			add { FavoritesOnMapCheckBox.Click += value; }
			remove { FavoritesOnMapCheckBox.Click -= value; }
		}

		public event RoutedEventHandler AutoZoomClick
		{
			add { AutoZoomCheckBox.Click += value; }
			remove { AutoZoomCheckBox.Click -= value; }
		}

		public event RoutedEventHandler PoiCategoriesClick
		{
			add { PoiCategoriesItem.Click += value; }
			remove { PoiCategoriesItem.Click -= value; }
		}

		/// <summary>
		/// Cleared to false on every arrival at the page in OnNavigatedTo.
		/// </summary>
		public bool IsOpeningManageMaps { get; set; }

		public MapOptionsPage()
		{
			InitializeComponent();
			// Hooked in the constructor, so the handlers are in place before the first navigation
			// reaches the page.
			NavigatedTo += OnNavigatedTo;
			NavigatedFrom += OnNavigatedFrom;
			ManageMapsItem.Click += OnManageMapsClick;
		}

		private void OnManageMapsClick(object sender, RoutedEventArgs e)
		{
			// With no subscriber the event is null, and invoking it would throw
			// NullReferenceException.
			if (ManageMapsClick != null)
			{
				ManageMapsClick(this, e);
			}
		}

		/// <summary>
		/// The check-box setters all follow the same three steps: subtitle, then IsChecked, then
		/// UpdateToggle last, after both values are assigned.
		/// </summary>
		public void SetLandmarksCheckBox(bool isChecked, string subtitle)
		{
			LandmarksCheckBox.SubTitle = subtitle;
			LandmarksCheckBox.IsChecked = isChecked;
			LandmarksCheckBox.UpdateToggle();
		}

		public void SetMapColorsItem(string subtitle, ImageSource bitmapImage)
		{
			MapColorsItem.SubTitle = subtitle;
			MapColorsItem.ImageSource = bitmapImage;
		}

		public void SetMapOrientationItem(string subtitle, ImageSource bitmapImage)
		{
			MapOrientationItem.SubTitle = subtitle;
			MapOrientationItem.ImageSource = bitmapImage;
		}

		public void SetFavoritesOnMapCheckBox(bool isChecked, string subtitle)
		{
			FavoritesOnMapCheckBox.SubTitle = subtitle;
			FavoritesOnMapCheckBox.IsChecked = isChecked;
			FavoritesOnMapCheckBox.UpdateToggle();
		}

		public void SetTrafficFlowsItemSubtitle(string subtitle)
		{
			TrafficFlowsItem.SubTitle = subtitle;
		}

		public void SetAutoZoomCheckBox(bool isChecked, string subtitle)
		{
			AutoZoomCheckBox.SubTitle = subtitle;
			AutoZoomCheckBox.IsChecked = isChecked;
			AutoZoomCheckBox.UpdateToggle();
		}

		public void SetPoiCategoriesItem(string subtitle)
		{
			PoiCategoriesItem.SubTitle = subtitle;
		}

		public void SetLandmarksCheckBoxVisible(bool visible)
		{
			// Collapsed removes the item from layout, so the list closes the gap; Hidden would
			// still reserve its space.
			LandmarksCheckBox.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
		}

		public void SetPoiCategoryItemVisible(bool visible)
		{
			PoiCategoriesItem.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
		}

		public void ShowGoOnlineDialog(Action action)
		{
			// The page is passed as the third argument beside the localized message and the
			// callback the caller supplies.
			CommonDialogHelper.ShowGoOnlineDialog(StringResources.wp7_drive_dgl_GoOnline_1, action, this);
		}

		private void OnNavigatedTo(object sender, NavigationEventArgs e)
		{
			// State is read back only after tombstoning. Otherwise the same page instance, with
			// its controls and scroll position, is still in memory.
			if (ComingBackFromTombstoning)
			{
				ScrollableContainer.LoadStateFrom(State);
			}
			IsOpeningManageMaps = false;
		}

		private void OnNavigatedFrom(object sender, NavigationEventArgs e)
		{
			// Saved on every navigation away, forward or back, so a later tombstone restore always
			// has the latest position.
			ScrollableContainer.SaveStateTo(State);
		}

		private void OnOrientationChanged(object sender, OrientationChangedEventArgs e)
		{
			// Keeps the scroll container's orientation in step with the page's current
			// orientation.
			ScrollableContainer.Orientation = e.Orientation;
		}
	}
}
