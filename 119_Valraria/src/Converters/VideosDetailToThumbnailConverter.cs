/*
 * Binding converter that picks a thumbnail URL from a Videos item. Convert reads the size from the
 * binding parameter, copies the thumbnails into a list and hands them to
 * GetDesiredSizeThumbnailUrlFromList. That method maps the size and orientation to a width band
 * and lets getDesiredSize return the first thumbnail whose width falls inside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using Valraria.Model.DataContracts;
using Valraria.ViewModel;

namespace Valraria.Converters
{
    public class VideosDetailToThumbnailConverter : IValueConverter
    {    
		private const int smallWidth = 100;

		/// <summary>
		/// Landscape bands: Medium covers widths from 200 up to but not including 640, and Large
		/// from 640 up to but not including 1280.
		/// </summary>
		private const int mediumWidth = 200;

		private const int largeWidth = 640;

		private const int xLargeWidth = 1280;

		/// <summary>
		/// Portrait bands are used the same way: Medium covers 75 to 99 and Large covers 100 to
		/// 299.
		/// </summary>
		private const int portraitSmall = 30;
		private const int portraitMedium = 75;  
		private const int portraitLarge = 100;
		private const int portraitXlarge = 300;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var videoDetail = value as Videos;
            if (videoDetail == null)
                return string.Empty;

			// A null or empty parameter means Small; any other text is parsed case-insensitively
			// as a ThumbnailSize name, so an unknown name throws from Enum.Parse.
			RequestBase.ThumbnailSize size = (parameter == null || string.IsNullOrEmpty(parameter.ToString())) ? RequestBase.ThumbnailSize.Small : (RequestBase.ThumbnailSize)Enum.Parse(typeof(RequestBase.ThumbnailSize), parameter.ToString(), true);
            List <ThumbnailItem> thumbnails = videoDetail.Thumbnails.ToList();

			return GetDesiredSizeThumbnailUrlFromList(size, thumbnails);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

		public string GetDesiredSizeThumbnailUrlFromList(RequestBase.ThumbnailSize size, List<ThumbnailItem> list, RequestBase.ThumbnailOrientation orientation = RequestBase.ThumbnailOrientation.Landscape)
		{
			// An empty list yields an empty string, which also keeps the index lookups below in
			// range.
			if (!list.Any())
				return string.Empty;

			switch (size)
			{
				// Small and XLarge take the first and last entries by position, without checking
				// widths.
				case RequestBase.ThumbnailSize.Small:
					return list.FirstOrDefault().Content;
				case RequestBase.ThumbnailSize.Medium:
					if (orientation == RequestBase.ThumbnailOrientation.Landscape)
						return getDesiredSize(mediumWidth, largeWidth, ref list);
					else
						return getDesiredSize(portraitMedium, portraitLarge, ref list);
				case RequestBase.ThumbnailSize.Large:
					if (orientation == RequestBase.ThumbnailOrientation.Landscape)
						return getDesiredSize(largeWidth, xLargeWidth, ref list);
					else
						return getDesiredSize(portraitLarge, portraitXlarge, ref list);
				case RequestBase.ThumbnailSize.XLarge:
					return list[list.Count - 1].Content;
			}

			// if we have no ability to determine what should be returned, just send back the first image
			return list[0].Content;
		}

		private string getDesiredSize(int min, int max, ref List<ThumbnailItem> list)
		{
			foreach (var size in list)
			{
				// For example, Medium landscape with widths 100, 640 and 200 returns the 200-wide
				// entry; if no width is in range, the first entry is returned.
				if (size.Width >= min && size.Width < max)
				{
					return size.Content;
				}
			}

			// if we have no ability to determine what should be returned, just send back the first image
			return list[0].Content;
		}
	}
}
