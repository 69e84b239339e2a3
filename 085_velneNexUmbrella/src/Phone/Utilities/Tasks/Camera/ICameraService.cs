using System;

namespace velneNex.Umbrella.Phone.Utilities.Tasks.Camera
{
	/// <summary>
	/// Service allowing capturing a photo 
	/// 
	/// </summary>
	public interface ICameraService
	{
		/// <summary>
		/// Returns an observable, unlike IPhotoChooserService, which returns a single async value.
		/// </summary>
		IObservable<CameraPicture> GetPhoto();
	}
}
