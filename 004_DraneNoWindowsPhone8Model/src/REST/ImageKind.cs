namespace DraneNo.WindowsPhone8.Model.REST
{
	/// <summary>
	/// Image Size
	/// </summary>
	public enum ImageKind
	{
		/// <summary>
		/// Photo is 0, so it is the default kind.
		/// </summary>
		Photo, // Image content type
		Thumbnail //Thumbnail content type
	}
}
