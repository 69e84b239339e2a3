namespace velneNex.Umbrella.Phone.Utilities.Tasks.Camera
{
	/// <summary>
	/// Handle the task of selecting a photo from the system
	/// 
	/// </summary>
	public interface IPhotoChooserService
	{
		/// <summary>
		/// Chooses one existing photo.
		/// </summary>
		IAsyncValue<CameraPicture> GetPhoto();
	}
}
