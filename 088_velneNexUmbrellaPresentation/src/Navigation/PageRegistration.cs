namespace velneNex.Umbrella.Presentation.Navigation
{
	/// <summary>
	/// A page key and the page address it was registered with.
	/// </summary>
	public class PageRegistration<TPage>
	{
		public PageRegistration(TPage page, string pageUri)
		{
			Page = page;
			PageUri = pageUri;
		}

		public TPage Page { get; private set; }

		public string PageUri { get; private set; }
	}
}
