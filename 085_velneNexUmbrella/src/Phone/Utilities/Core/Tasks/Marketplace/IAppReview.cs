using System.Reactive;

namespace velneNex.Umbrella.Phone.Utilities.Core.Tasks.Marketplace
{
	/// <summary>
	/// Launches the Market Place to allow an App to be reviewed
	/// 
	/// </summary>
	public interface IAppReview
	{
		/// <summary>
		/// Asynchronously the Marketplce application
		/// </summary>
		IAsyncValue<Unit> ReviewAsync();
	}
}
