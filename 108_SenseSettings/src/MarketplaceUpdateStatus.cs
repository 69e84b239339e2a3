namespace SenseSettings
{
	/// <summary>
	/// Holds whether an update was installed and whether the app must restart; both start false
	/// until set.
	/// </summary>
	public class MarketplaceUpdateStatus
	{
		public MarketplaceUpdateStatus()
		{
			// Initialize the current status of application
			IsUpdated = false;
			IsRestartRequired = false;
		}

		public bool IsUpdated { get; set; }

		public bool IsRestartRequired { get; set; }
	}
}
