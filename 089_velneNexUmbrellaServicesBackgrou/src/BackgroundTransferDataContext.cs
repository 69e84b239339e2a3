using System.Data.Linq;

namespace velneNex.Umbrella.Services.BackgroundTransfer
{
	/// <summary>
	/// The transfer service's local database of queued and finished items.
	/// </summary>
	public class BackgroundTransferDataContext : DataContext
	{
		public BackgroundTransferDataContext(string connectionString)
			: base(connectionString)
		{
		}

		public Table<BackgroundTransferItem> Items;
	}
}
