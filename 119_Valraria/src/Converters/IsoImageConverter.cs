using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows.Data;
using Microsoft.Phone;
using Valraria.InfraStructure.Utilities;
using System.Diagnostics.CodeAnalysis;

namespace Valraria.Converters
{
	/// <summary>
	/// Converts an image path (relative or absolute) into an image.
	/// </summary>
	public class IsoImageConverter : IValueConverter
	{
		#region IValueConverter Members
		/// <summary>
		/// Converts an image path (relative or absolute) into an image.
		/// </summary>
		/// <param name="value">The image path to convert.</param>
		/// <param name="targetType">The target type of the value parameter.</param>
		/// <param name="parameter">An optional parameter for use by the converter that is not currently used.</param>
		/// <param name="culture">The culture to use for the conversion.</param>
		/// <returns>The image that is represented by the path indicated by the parameter value.</returns>
		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope"), SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// A value that is not a string throws here, outside the try block.
			string image = (string)value;
			
			try
			{
				// The path is resolved inside the application's isolated storage, not the wider
				// file system.
				using (var store = IsolatedStorageFile.GetUserStoreForApplication())
				{
					// Both this store and the opened file stream are disposed by using blocks.
					using (var imageStream = store.OpenFile(image, FileMode.Open, FileAccess.Read))
					{
						// The file must hold JPEG data for this decoder.
						return PictureDecoder.DecodeJpeg(imageStream);
					}
				}
			}
			catch(Exception e)
			{
				// A missing file or failed decode is logged and the binding receives null instead
				// of an exception.
				Logging.Instance.PrintToAppErrorLog(string.Format(System.Globalization.CultureInfo.InvariantCulture, "UploadPage::IsoImageConverter \n> Exception: {0}", e.Message));
			}
			
			return null;
		}

		/// <summary>
		/// The convert back was not implemented.
		/// </summary>
		/// <param name="value">The image that will be converted back.</param>
		/// <param name="targetType">The target type of the value parameter.</param>
		/// <param name="parameter">An optional parameter for use by the converter that is not currently used.</param>
		/// <param name="culture">The culture to use for the conversion.</param>
		/// <returns>No value is being used.</returns>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods"), SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0"), SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
		#endregion  
	}
}
