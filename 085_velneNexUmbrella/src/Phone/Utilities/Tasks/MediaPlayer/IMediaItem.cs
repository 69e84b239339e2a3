namespace velneNex.Umbrella.Phone.Utilities.Tasks.MediaPlayer
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Reactive;
	using System.Windows;

	/// <summary>
	/// A media to play by the phone
	/// 
	/// </summary>
	public interface IMediaItem
	{
		/// <summary>
		/// Fixed at creation; the other fields can be changed.
		/// </summary>
		Uri Uri { get; }
		string Title { get; set; }
		Stream Image { get; set; }
		IDictionary<string, string> Context { get; }
		Uri ApplicationPageUri { get; set; }

		/// <summary>
		/// Sets the image source from the specified uri.
		/// </summary>
		/// <param name="imageUri">The image URI.</param>
		IAsyncValue<Unit> SetImageSource( Uri imageUri );

		/// <summary>
		/// Sets the image source from the framework element
		/// </summary>
		/// <param name="element">The element.</param>
		IAsyncValue<Unit> SetImageSource( FrameworkElement element );

		/// <summary>
		/// Adds the item to media history.
		/// </summary>
		void AddToMediaHistory();
	}
}
