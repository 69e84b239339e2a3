namespace velneNex.Umbrella.Phone.Utilities.Phone.Tasks.Share
{
	/// <summary>
	/// Sharing links to social network and email services
	/// 
	/// </summary>
	public interface IShareService
	{
		/// <summary>
		/// Share an article link to share on the social networks
		/// </summary>
		void ShareLink( string articleUrl, string title, string message );
	}
}
