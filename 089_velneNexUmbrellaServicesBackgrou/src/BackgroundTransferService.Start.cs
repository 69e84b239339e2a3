using System.Linq;
using velneNex.Umbrella.Extensions;
using PhoneBackgroundTransferService = Microsoft.Phone.BackgroundTransfer.BackgroundTransferService;

namespace velneNex.Umbrella.Services.BackgroundTransfer
{
	public partial class BackgroundTransferService
	{
		/// <summary>
		/// Runs once, before the first use: takes the counters of each scope from the stored items,
		/// follows again the requests that the phone still runs for enqueued items, then starts
		/// the next waiting items.
		/// </summary>
		private void InnerStart()
		{
			if (_isStarted)
			{
				return;
			}
			_isStarted = true;

			BackgroundTransferItem[] items;
			using (var dataContext = GetDataContext())
			{
				items = dataContext.Items.ToArray();
			}

			foreach (var item in items)
			{
				item.Service = this;
				var stats = GetInternalStats(item.Scope);
				switch (item.State)
				{
					case BackgroundTransferItem.ItemState.Enqueued:
						stats.InQueueCount += 1;
						break;
					case BackgroundTransferItem.ItemState.Completed:
						stats.CompletedCount += 1;
						break;
					case BackgroundTransferItem.ItemState.Canceled:
						stats.CanceledCount += 1;
						break;
					case BackgroundTransferItem.ItemState.Error:
						stats.ErrorCount += 1;
						break;
				}
			}

			foreach (var item in items.Where(i => i.State == BackgroundTransferItem.ItemState.Enqueued && i.RequestId != null))
			{
				var request = PhoneBackgroundTransferService.Find(item.RequestId);
				if (request != null)
				{
					_subscriptionsByRequestId.Add(request.RequestId, Subscribe(request, item));
				}
				else
				{
					// The phone no longer knows the request, so the transfer cannot finish.
					Complete(item, BackgroundTransferItem.ItemState.Error);
				}
			}

			TryStartNext();
		}
	}
}
