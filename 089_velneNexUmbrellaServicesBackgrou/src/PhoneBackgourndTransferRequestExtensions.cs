using Microsoft.Phone.BackgroundTransfer;
using velneNex.Umbrella.Services.Contract.BackgroundTransfer;

namespace velneNex.Umbrella.Services.BackgroundTransfer
{
    public static class PhoneBackgourndTransferRequestExtensions
    {
        /// <summary>
        /// converts a BackgroundTransferRequest into a BackgroundTransferState
        /// </summary>
        /// <param name="request">the background transfer request to convert</param>
        /// <returns>the converted background transfer state</returns>
        public static BackgroundTransferState ToTransferState(this BackgroundTransferRequest request)
        {
            // A missing request is reported as complete rather than waiting, so callers must not
            // treat null as "not started".
            if (request == null)
            {
                return BackgroundTransferState.CreateComplete(null);
            }

            // A total of zero or below gives a progress of 0 rather than dividing by it. For
            // example, 512 of 2048 bytes sent gives 0.25.
            var uploadProgress = request.TotalBytesToSend > 0
                ? (double)request.BytesSent / (double)request.TotalBytesToSend
                : 0;

            var downloadProgress = request.TotalBytesToReceive > 0
                ? (double)request.BytesReceived / (double)request.TotalBytesToReceive
                : 0;
            var statusCode = request.StatusCode;

            // since WP8 doesn't report whether the transfer is uploading or
            // downloading, we need to determine that indirectly based on
            // whether we're actually reporting non-0 download or upload progress
            if (downloadProgress > 0)
            {
                // the transfer is downloading
                return BackgroundTransferState.CreateDownload(statusCode, downloadProgress);
            }
            // Download progress is checked first, so a request reporting both non-zero download
            // and upload progress is treated as a download.
            if (uploadProgress > 0)
            {
                // the transfer is uploading
                return BackgroundTransferState.CreateUpload(uploadProgress);
            }

            // in all other cases, more complex logic is required to determine the
            // current state of the background transfer
            switch (request.TransferStatus)
            {
                // This switch is reached only when neither direction has made progress.
                case TransferStatus.WaitingForWiFi:
                    return BackgroundTransferState.CreateWaiting(
                        WaitingReason.NetworkConnectSuggested);
                case TransferStatus.WaitingForExternalPowerDueToBatterySaverMode:
                    return BackgroundTransferState.CreateWaiting(
                        WaitingReason.RetryableNetworkingError);
                case TransferStatus.WaitingForNonVoiceBlockingNetwork:
                    return BackgroundTransferState.CreateWaiting(
                        WaitingReason.SufficientStorageRequired);
                case TransferStatus.WaitingForExternalPower:
                    return BackgroundTransferState.CreateWaiting(
                        WaitingReason.RetryableNetworkingError);
                // Every other status becomes waiting with no reason, including transfers that have
                // started but have not yet moved any bytes.
                default:
                    return BackgroundTransferState.CreateWaiting(
                        WaitingReason.None);
            }
        }
    }


}
