/*
 * Picks the next transfer item for this agent and records which agent owns it, using error strings
 * of the form "code: message". GetCurrentItem opens a TransferQueue context with the acquisition
 * timeout, gathers eligible items, takes the first after sorting, and claims it by setting AgentId
 * and LastActivity. ReleaseOwnership clears AgentId in a fresh context and copies the stored state
 * back onto the caller's object.
 */
using Ixnotia.Locker.Api;
using Ixnotia.Locker.Api.Errors;
using Ixnotia.Locker.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using TransferQueue = Ixnotia.Locker.WP8.Common.TransfersDataContext;
using Microsoft.Phone.Info;

namespace Ixnotia.Locker.WP8.Common
{
	public abstract partial class TransferAgent
	{

		/// <summary>
		/// Returns the text before the first colon, or null for an empty string or one without a
		/// colon; "42: Not found" gives "42".
		/// </summary>
		public static string GetTransferItemErrorCode(string transferItemErrorString)
		{
			if (String.IsNullOrEmpty(transferItemErrorString)) {
				return null;
			}
			string[] parts = transferItemErrorString.Split (new char[]{ ':' });
			if (parts.Length < 2) {
				return null;
			}
			return parts [0];
		}

		/// <summary>
		/// Produces the format parsed by GetTransferItemErrorCode; colons inside Message do not
		/// change the code returned.
		/// </summary>
		public static string GetTransferItemErrorString(Error error) {
			return string.Format ("{0}: {1}", error.Code, error.Message);
		}

		TransferItem GetCurrentItem()
		{
			TransferItem currentItem = null;
			TransferQueue.Using(this.AcquisitionTimeoutMilliseconds, context =>
			{
                currentItem = GetCurrentItem(context);
			}, String.Format("{0}TransferAgent.GetCurrentItem", this.AgentType));
			return currentItem;
		}

        List<TransferItem> GetCurrentItems(int agentId, IEnumerable<TransferItem> items, TransferQueue context)
		{
            List<TransferItem> ready = new List<TransferItem>();
            foreach (TransferItem transferItem in items)
            {
                // Items claimed by a different agent are skipped, while unclaimed items (null
                // AgentId) stay eligible.
                if (transferItem.AgentId.HasValue)
                {
                    if (transferItem.AgentId != agentId)
                        continue;
                }

                // Transferred == 0 counts as untransferred even when Total is also 0.
                var untransferred = transferItem.Transferred == 0 || transferItem.Transferred < transferItem.Total;
                if (
                    untransferred
                    && !transferItem.Cancelled && String.IsNullOrEmpty(transferItem.Error)
                    ) {
                    if (transferItem is DownloadItem) {
                        ready.Add (transferItem);
                    } else {
                        // Any item that is not a DownloadItem is treated as an upload and must
                        // pass the network check.
                        var item = (transferItem as UploadItem);
                        if (CanTransferItemOnCurrentNetwork (item)) {
                            ready.Add (item);
                        }
                    }
                }                
            }
            // Newest UserRequestDate first; ties are ordered by ascending BatchItemIndex.
            ready = ready.OrderByDescending(x => x.UserRequestDate).ThenBy(x => x.BatchItemIndex).ToList();
            return ready;
		}

        bool CanTransferItemOnCurrentNetwork( UploadItem item )
        {
            bool canTransfer = false;
            if (item.IsUserRequest)
            {
                // User-requested uploads use the item's own cellular flag, and other uploads use
                // the global EasyUpload setting.
                canTransfer = IsWiFiConnected || item.IsUserRequestAllowCellular;
            } 
            else
            {
                canTransfer = IsWiFiConnected || UserSettings.EasyUploadAllowCellular;
            }
            return canTransfer;
        }

        TransferItem GetCurrentItem(TransferQueue context)
        {
            // When the upload quota is exceeded, only downloads are considered.
            List<TransferItem> items = GetCurrentItems((int)this.AgentType, UploadQuotaExceeded ? context.DownloadItems : context.UploadItems.Union<TransferItem>(context.DownloadItems), context);
            TransferItem transferItem = items.FirstOrDefault();
            if (transferItem != null)
            {
                transferItem.ResolveBatchItems(context);
                // Ownership is saved in the same context that selected the item, so later queries
                // by other agents see the AgentId.
                TakeOwnership(context, transferItem);
            }
            return transferItem;
        }

		void TakeOwnership(TransferQueue context, TransferItem transferItem)
		{
			var agent = GetAgent(context);
			transferItem.AgentId = agent.Id;
			transferItem.LastActivity = DateTime.Now;
			context.SubmitChanges();
		}

		void ReleaseOwnership(TransferItem transferItem)
		{
			TransferQueue.Using(AcquisitionTimeoutMilliseconds, context =>
			{
				var attachedTransferItem = transferItem.GetAttached(context);
				// An item no longer in the store is left unchanged.
				if (attachedTransferItem == null) { return; }
				attachedTransferItem.AgentId = null;
				context.SubmitChanges();
				attachedTransferItem.CloneTo(transferItem);
			}, String.Format("{0}TransferAgent.ReleaseOwnership", this.AgentType));
		}

	}
}
