/*
 * Drives a resumable multi-part file upload through the client, saving progress in an
 * UploadStateManager keyed by file name so an interrupted upload can continue. StartUpload must
 * run first: it either starts a new source on the server and stores it serialized, or restores the
 * stored one, and it sets the shared startSource field. UploadFileForeground then initiates the
 * upload once, sends each remaining part with limited retries, and records the next part index
 * after each confirmed part. It then confirms the whole upload and deletes the stored item. A part
 * that fails all its attempts stops the loop and returns false, leaving the stored state for a
 * later call.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Telnezo.Api.Model;
using Telnezo.Api.Response;
using Windows.Storage;
using Windows.Storage.FileProperties;
using FileAccess = Windows.Storage.FileAccessMode;

namespace Telnezo.Api
{
    public class UploadManager
    {
        private TelnezoClient client;
        private BasicProperties basicProperties;
        private StartSource startSource;
        /// <summary>
        /// Attempts per part, counting the first send, so each part is sent at most three times.
        /// </summary>
        private const int MAXTRETRIES = 3;
        private UploadStateManager stateManager;


        public UploadManager(TelnezoClient client)
        {
            this.client = client;
            stateManager = new UploadStateManager();
        }

        public double Longitude { get; set; }

        public double Latitude { get; set; }

        public bool IsLocationAvailable { get; set; }

        public async Task<StartSourceResponse> StartUpload(string name, DateTime originalDateTime, double latitude, double longitude)
        {
            StartSourceResponse result = null;
            // A stored item means this file was started earlier, so its saved source is reused
            // instead of asking the server again.
            var storedItem = await stateManager.GetItem(name);
            if (storedItem == null)
            {
                float timezoneHours = 1;
                this.Latitude = latitude;
                this.Longitude = longitude;
                result = await client.StartSource(originalDateTime, (float)Latitude, (float)Longitude, timezoneHours);
                if (result != null && result.IsSuccess)
                {
                    startSource = result.Value;
                    // State is saved only after the server accepts the source, so a failed start
                    // stores nothing and the next call tries again.
                    var item = await stateManager.AddUpload(name);
                    item.StartSource = ObjectFactory.SerializeObject(result.Value);
                    await stateManager.UpdateItem(item);
                }
            }
            else
            {
                startSource = ObjectFactory.DeserializeJObject<Telnezo.Api.Model.StartSource>(storedItem.StartSource);
                // Builds a success response with no query, so callers handle a restored source the
                // same way as a new one.
                result = new StartSourceResponse(null, startSource);
                result.IsSuccess = true;
            }

            return result;
        }

        /// <summary>
        /// Upload a file to the corresponding server.
        /// </summary>
        /// <param name="storageFile">The file that should be uploaded</param>
        /// <returns>True if the upload was successful.</returns>
        public async Task<bool> UploadFileForeground(StorageFile storageFile, string comments, IEnumerable<string> tags, PrivacyLevel privacyLevel, IEnumerable<string> filterCodes,
            CancellationTokenSource cancelToken = null)
        {
            if (storageFile == null)
            {
                throw new ArgumentNullException("file", "file can't be null");
            }

            bool result = true;
            int tries = 0;
            this.basicProperties = await storageFile.GetBasicPropertiesAsync();

            // Expects the item that StartUpload stored under the same file name.
            var item = await stateManager.GetItem(storageFile.Name);
            var initiateUpload = item.InitiateUpload;

            // Initiates only once per file; a stored InitiateUpload reuses the parts list from an
            // earlier run.
            if (initiateUpload == null)
            {
                //Initiate new upload.
                var initiateUploadResponse = await client.InitiateUpload(startSource, basicProperties.Size);
                result = initiateUploadResponse.IsSuccess;

                if (result)
                {
                    item.InitiateUpload = initiateUploadResponse.Value;
                    initiateUpload = initiateUploadResponse.Value;
                    await stateManager.UpdateItem(item);
                }
            }

            if (result)
            {
                //Chopping the file into pieces and uploading
                for (var i = item.CurrentPart; i < initiateUpload.Parts.Count; i++)
                {
                    System.Diagnostics.Debug.WriteLine(string.Format("Uploading part {0} from {1}", i, initiateUpload.Parts.Count));
                    var part = await client.NewResumeUpload(initiateUpload, i);
                    // Resetting here gives every part its own MAXTRETRIES attempts.
                    tries = 0;
                    bool uploaded = false;

                    do
                    {
                        var uploadResponse = await client.UploadPart(part, storageFile, cancelToken);

                        // After uploading a part we check if the Task should be cancelled
                        if (cancelToken != null && cancelToken.Token.IsCancellationRequested)
                        {
                            // Leaves the method by throwing, while progress already saved stays in
                            // the state manager for a later resume.
                            cancelToken.Token.ThrowIfCancellationRequested();
                        }


                        if (uploadResponse.IsSuccess)
                        {
                            uploaded = await client.ConfirmUploadPart(part, uploadResponse.Etag);
                            if (uploaded)
                            {
                                // Stores the index of the next part, which is where a resumed call
                                // restarts.
                                item.CurrentPart = i + 1;
                                await stateManager.UpdateItem(item);
                            }
                            else
                            {
                                ++tries;
                            }
                        }
                        else
                        {
                            uploaded = false;
                            ++tries;
                        }
                    } while (!uploaded && tries < MAXTRETRIES);

                    // A part that ran out of attempts ends the upload; the final confirmation is
                    // skipped and the stored item is kept.
                    if (!uploaded)
                    {
                        result = false;
                        break;
                    }
                }
            }

            if (result)
            {
                var response = await client.ConfirmUpload(startSource, tags, comments, privacyLevel, filterCodes);
                result = response.IsSuccess;
                if (result)
                {
                    // State is removed only after the final confirmation, so a later StartUpload
                    // with this name starts a new source.
                    await this.stateManager.DeleteItem(item);
                }
            }

            return result;
        }
    }
}
