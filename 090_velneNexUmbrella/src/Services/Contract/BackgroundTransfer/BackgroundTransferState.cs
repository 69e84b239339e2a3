/*
 * Immutable snapshot of a transfer's progress. It is built only through the static factories,
 * because the constructor and all setters are private. Progress uses 1.0 for a finished phase.
 * Fields a factory leaves unset keep their defaults: 0 progress, null StatusCode and the Unknown
 * reason.
 */
using System;

namespace velneNex.Umbrella.Services.Contract.BackgroundTransfer
{
    public class BackgroundTransferState
    {
        /// <summary>
        /// Waiting carries zero progress and the Unknown reason unless one is given. WaitingReason
        /// is a flags enum, so reasons can be combined.
        /// </summary>
        public static BackgroundTransferState CreateWaiting(WaitingReason reason = WaitingReason.Unknown)
        {
            return new BackgroundTransferState { State = TransferState.Waiting, WaitingReason = reason };
        }

        public static BackgroundTransferState CreateUpload(Double uploadPercentage)
        {
            return new BackgroundTransferState { State = TransferState.Transferring, UploadPercentage = uploadPercentage };
        }

        /// <summary>
        /// Downloading means the upload phase is over, so UploadPercentage is fixed at 1.0.
        /// </summary>
        public static BackgroundTransferState CreateDownload(Int64? statusCode, Double downloadPercentage)
        {
            return new BackgroundTransferState
            {
                State = TransferState.Transferring,
                UploadPercentage = 1.0,
                DownloadPercentage = downloadPercentage,
                StatusCode = statusCode
            };
        }

        public static BackgroundTransferState CreateComplete(Int64? statusCode)
        {
            return new BackgroundTransferState
            {
                State = TransferState.Complete,
                StatusCode = statusCode,
                UploadPercentage = 1.0,
                DownloadPercentage = 1.0
            };
        }

        private BackgroundTransferState()
        {

        }

        public Double UploadPercentage { get; private set; }
        public Double DownloadPercentage { get; private set; }
        public Int64? StatusCode { get; private set; }
        public TransferState State { get; private set; }
        public WaitingReason WaitingReason { get; private set; }
    }
}
