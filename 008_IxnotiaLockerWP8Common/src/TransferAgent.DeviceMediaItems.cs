/*
 * Decides which version of a device media item (default, edited or selected file) should have an
 * upload request, then creates that request or refreshes an existing one in the transfers data
 * context. HandleDeviceMediaItem looks up a queued upload by the default file. If that upload's
 * DateCreated matches, the edited file replaces it only when user-edited; if the dates differ, the
 * queued request is dropped and the edited file is queued. ProcessDeviceMediaItemFileToQueue then
 * resets a matching queued item whose date changed, or adds a new upload item under a fresh Guid.
 */
using Ixnotia.Locker.WP8.Common.EasyUpload;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Ixnotia.Locker.WP8.Common
{
    public abstract partial class TransferAgent
    {
        async public Task HandleDeviceMediaItem(DeviceMediaItem item, TransfersDataContext transfersDataContext, IEnumerable<UploadItem> queuedUploadFiles)
        {
            UploadItem queuedUploadItem = null;

            // The default file is the lookup key for an existing request, and it is released only
            // after all branches finish, at the end of the method.
            IDeviceMediaItemFile deviceMediaItemFile = item.GetDefaultUploadFile();

            if (IsDeviceMediaItemFileQueued(deviceMediaItemFile, queuedUploadFiles, out queuedUploadItem))
            {
                // we already have a queued upload request

                if (DoesQueuedUploadDateCreatedMatchDeviceMediaItemFile(queuedUploadItem, deviceMediaItemFile))
                {
                    // DateCreated's match, send the request to the Agent to queue the file if it is not already (someone might have already done it for us)

                    IDeviceMediaItemFile selectedDeviceMediaItemFile = item.GetEditedUploadFile();

                    // An edited version replaces the default one: the default's queued request is
                    // removed first, then the edited file is queued or updated under its own
                    // lookup.
                    if (selectedDeviceMediaItemFile.IsUserEditedComparedTo(deviceMediaItemFile))
                    {
                        Log(String.Format("Edited File {0} at {1} is user edited compared Default File {2} at {3}", selectedDeviceMediaItemFile.Name, selectedDeviceMediaItemFile.DateCreated, deviceMediaItemFile.Name, deviceMediaItemFile.DateCreated));
                        RemoveQueuedUploadItem(queuedUploadItem, transfersDataContext);

                        Log(String.Format("Queue or Update Edited File {0} DateCreated {1}", selectedDeviceMediaItemFile.Name, selectedDeviceMediaItemFile.DateCreated));
                        await ProcessDeviceMediaItemFileToQueue(selectedDeviceMediaItemFile, transfersDataContext, queuedUploadFiles).ConfigureAwait(false);
                    }
                    else
                    {
                        Log(String.Format("Queue or Update Default File {0} DateCreated {1}", deviceMediaItemFile.Name, deviceMediaItemFile.DateCreated));
                        await ProcessDeviceMediaItemFileToQueue(deviceMediaItemFile, transfersDataContext, queuedUploadFiles).ConfigureAwait(false);
                    }

                    // The edited file is released in both sub-branches, because it was fetched
                    // before the user-edited test.
                    selectedDeviceMediaItemFile.ReleaseReferences();
                }
                else
                {
                    // DateCreated's do not match, remove the queued upload request
                    RemoveQueuedUploadItem(queuedUploadItem, transfersDataContext);
                    queuedUploadItem = null;

                    IDeviceMediaItemFile selectedDeviceMediaItemFile = item.GetEditedUploadFile();

                    Log(String.Format("Queue or Update Edited File {0} DateCreated {1}", selectedDeviceMediaItemFile.Name, selectedDeviceMediaItemFile.DateCreated));
                    await ProcessDeviceMediaItemFileToQueue(selectedDeviceMediaItemFile, transfersDataContext, queuedUploadFiles).ConfigureAwait(false);

                    selectedDeviceMediaItemFile.ReleaseReferences();
                }
            }
            else
            {
                // Nothing is queued for the default file, so the item itself chooses
                // asynchronously which file to upload.
                IDeviceMediaItemFile selectedDeviceMediaItemFile = await item.GetUploadFileAsync().ConfigureAwait(false);

                Log(String.Format("Queue or Update Selected File {0} DateCreated {1}", selectedDeviceMediaItemFile.Name, selectedDeviceMediaItemFile.DateCreated));
                await ProcessDeviceMediaItemFileToQueue(selectedDeviceMediaItemFile, transfersDataContext, queuedUploadFiles).ConfigureAwait(false);

                selectedDeviceMediaItemFile.ReleaseReferences();
            }

            deviceMediaItemFile.ReleaseReferences();
        }

        async public Task ProcessDeviceMediaItemFileToQueue(IDeviceMediaItemFile deviceMediaItemFile, TransfersDataContext transfersDataContext, IEnumerable<UploadItem> queuedUploadFiles)
        {
            UploadItem queuedUploadItem = null;

            // When a match is found, the out parameter holds the queued request for this file;
            // otherwise a new request is created.
            if (IsDeviceMediaItemFileQueued(deviceMediaItemFile, queuedUploadFiles, out queuedUploadItem))
            {
                // A request for this file to be uploaded was previously queued, update it in case it was user edited
                await UpdateQueuedUploadWithDeviceMediaItemFile(queuedUploadItem, deviceMediaItemFile);
            }
            else
            {
                // No existing queued upload, so create a new one
                await QueueDeviceMediaItemFile(deviceMediaItemFile, transfersDataContext);
            }
        }

        private async Task QueueDeviceMediaItemFile(IDeviceMediaItemFile deviceMediaItemFile, TransfersDataContext transfersDataContext)
        {
            // The size is awaited before the item is built, so Total reflects the file at queue
            // time.
            var uploadItemInfo = new UploadItemInfo(deviceMediaItemFile.Path, deviceMediaItemFile.DateCreated, await deviceMediaItemFile.GetFileSize(), false);
            // The same Guid goes to both CreateUploadItem and AddUploadItem, so the item and its
            // stored entry share one id.
            Guid newUploadId = Guid.NewGuid();
            var uploadItem = CreateUploadItem(uploadItemInfo, newUploadId, false, null, 1, DateTime.Now);
            TransferAgent.AddUploadItem(transfersDataContext, uploadItem, newUploadId, null);
        }

        private async Task UpdateQueuedUploadWithDeviceMediaItemFile(UploadItem uploadItem, IDeviceMediaItemFile deviceMediaItemFile)
        {
            // A queued item is changed only when its DateCreated no longer matches the file;
            // matching dates leave its progress untouched.
            if(!DoesQueuedUploadDateCreatedMatchDeviceMediaItemFile(uploadItem, deviceMediaItemFile))
            {
                Log(String.Format("UpdateQueuedUploadWithDeviceMediaItemFile: DateCreated Mismatch File {0}. Restarting...", deviceMediaItemFile.Name));
                               
                // Clearing the UCM id and token, zeroing Transferred and re-reading Total make the
                // upload start over. For example, a request 40 of 100 bytes in becomes 0 of the
                // new file size.
                uploadItem.UcmId = null;
                uploadItem.UcmToken = null;
                uploadItem.DateCreated = deviceMediaItemFile.DateCreated;
                uploadItem.Total = await deviceMediaItemFile.GetFileSize().ConfigureAwait(false);
                uploadItem.Transferred = 0;
            }
        }
    }
}
