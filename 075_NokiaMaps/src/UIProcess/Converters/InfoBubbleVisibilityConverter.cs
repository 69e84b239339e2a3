using System;
using System.Windows;
using Nokia.Maps.Extensions;
using Nokia.Maps.OneWorld;
using Nokia.Maps.Services;
using Nokia.Maps.UIComponents;

namespace Nokia.Maps.UIProcess.Converters
{
	public class InfoBubbleVisibilityConverter : System.Windows.Data.IValueConverter
	{
		/// <summary>
		/// Changes the visibility of the info bubble given as parameter. While the map control is in the automotive view, 
		/// the bubble is shown only if its location has valid coordinates; otherwise its current visibility is kept. 
		/// </summary>
		/// <param name="value">Type of the converted object</param>
		/// <param name="targetType">Type of the converter control</param>
		/// <param name="parameter">Info bubble whose visibility is determined</param>
		/// <param name="culture">CultureInfo object  of the place control</param>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var bubble = parameter as InfoBubble;
			if (bubble == null)
			{
				// A missing or wrong parameter always hides.
				return Visibility.Collapsed;
			}

			var mapControl = MapService.Current.MapControl;
			if (mapControl == null)
			{
				// Outside automotive view or with incomplete map state, the bubble keeps its
				// current visibility instead of being forced hidden.
				return bubble.Visibility;
			}

			var extension = (ManagedMapExtension)MapExtensions.GetExtension(mapControl); 
			if (extension == null)
			{
				return bubble.Visibility;
			}

			if (extension.ViewType != ManagedViewType.Automotive)
			{
				return bubble.Visibility;
			}

			if (bubble.Location == null)
			{
				return bubble.Visibility;
			}

			// In automotive view, invalid coordinates collapse the bubble.
			return extension.HasValidGeoCoordinates(bubble.Location) ? Visibility.Visible : Visibility.Collapsed;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// One-way converter; binding back yields nothing.
			return null;
		}
	}
}
