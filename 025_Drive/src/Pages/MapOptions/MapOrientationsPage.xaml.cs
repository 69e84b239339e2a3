/*
 * Maps a MapOrientation to one of three radio items and back again. Track-up 3D and track-up 2D
 * each have their own item. Every other value falls to north-up 2D in both directions.
 */
using System;
using Drive.FrameworkExtensions;
using Drive.Pages.MapOptions.Interfaces;
using Microsoft.Phone.Controls;
using System.Windows;

namespace Drive.Pages.MapOptions
{
	public partial class MapOrientationsPage : ApplicationPage, IMapOrientationsPage
	{
		public event EventHandler<EventArgs<MapOrientation>> ItemClick;

		public MapOrientationsPage()
		{
			InitializeComponent();
		}

		public void SetMapOrientation(MapOrientation orientation)
		{
			switch (orientation)
			{
				case MapOrientation.TrackUp3D:
					{
						TrackUp3DRadioItem.IsChecked = true;
						break;
					}
				case MapOrientation.TrackUp2D:
					{
						TrackUp2DRadioItem.IsChecked = true;
						break;
					}
				// Any orientation other than the two track-up values, including undefined enum
				// values, checks the north-up item.
				default:
					{
						NorthUp2DRadioItem.IsChecked = true;
						break;
					}
			}
		}

		/// <summary>
		/// Identifies the clicked item by reference. Any sender other than the two track-up items
		/// is reported as NorthUp2D, and nothing is built when ItemClick has no subscriber.
		/// </summary>
		private void OnItemClicked(object sender, RoutedEventArgs e)
		{
			if (ItemClick != null)
			{
				MapOrientation orientation;
				if (sender == TrackUp3DRadioItem)
				{
					orientation = MapOrientation.TrackUp3D;
				}
				else if (sender == TrackUp2DRadioItem)
				{
					orientation = MapOrientation.TrackUp2D;
				}
				else
				{
					orientation = MapOrientation.NorthUp2D;
				}
				ItemClick(this, new EventArgs<MapOrientation>(orientation));
			}
		}
	}
}
