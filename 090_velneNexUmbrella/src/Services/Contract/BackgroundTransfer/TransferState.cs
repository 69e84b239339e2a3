using System;

namespace velneNex.Umbrella.Services.Contract.BackgroundTransfer
{
	public enum TransferState
	{
		Waiting,
		Paused,
		Transferring,
		Complete,
		// Complete under the name that the tile image download reads.
		Completed = Complete
	}
	
	/// <summary>
	/// The reasons are bit flags and can be combined, for example WaitingForWifi | WaitingForPower
	/// is 6.
	/// </summary>
	[Flags]
	public enum WaitingReason : byte
	{
		Unknown = 0,
		WaitingForBeingEnqueue = 1 << 0,
		WaitingForWifi = 1 << 1,
		WaitingForPower = 1 << 2,
		BatteryTooLow = 1 << 3,
		WaitingForNetwork = 1 << 4,
		// The reasons under the names that the phone transfer service maps its statuses to.
		None = Unknown,
		NetworkConnectSuggested = WaitingForWifi,
		RetryableNetworkingError = WaitingForPower,
		SufficientStorageRequired = WaitingForNetwork
	}

}
