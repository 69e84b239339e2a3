using System;

namespace velneNex.Umbrella.Phone.Utilities.Tasks.MediaPlayer
{
	/// <summary>
	/// Allows, when possible (i.e., on a device), to play a media from the system
	/// 
	/// </summary>
	public interface IMediaPlayer
	{
		/// <summary>
		/// Plays the uri directly; CreateItem lets title and image be set first.
		/// </summary>
		void Play( Uri uri );

		void Play( IMediaItem item );

		IMediaItem CreateItem( Uri uri );
	}
}
