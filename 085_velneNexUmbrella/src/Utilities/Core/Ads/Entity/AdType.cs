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
		Error,
		// The kinds under the names that the ad definitions, providers and reply reader use.
		None = Unknown,
		Literal = Text,
		Web = Xhtml
	}
}
