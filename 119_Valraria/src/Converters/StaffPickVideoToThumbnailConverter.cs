/*
 * Binding converter that shows a channel video's thumbnail by taking the content of the last entry
 * in the item's thumbnail list. It returns null for values that are not a ChannelVideoItem and for
 * a missing or empty list, and converting back throws.
 */
using Valraria.Model.DataContracts.Channel;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Valraria.ViewModel;
using Valraria.Model.DataContracts;


namespace Valraria.Converters
{
	public class StaffPickVideoToThumbnailConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var videoItem = value as ChannelVideoItem;

			if (videoItem != null && 
				videoItem.VideoThumbnails != null && 
				videoItem.VideoThumbnails.Thumbnails != null &&
				videoItem.VideoThumbnails.Thumbnails.Any())
			{
				return videoItem.VideoThumbnails.Thumbnails.Last().Content;
			}
			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
