namespace velneNex.Umbrella.Utilities.Core.Ads.Entity
{
	public enum AdType
	{
		/// <summary>
		/// Unknown comes first, so it is the default value.
		/// </summary>
		Unknown,
		Text,
		Image,
		Xhtml,
		Error
	}
}
