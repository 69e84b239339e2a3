namespace velneNex.Umbrella.Services.Contract.BackgroundTransfer
{
	/// <summary>
	/// Controls whether a transfer may run on a cellular connection or on battery power.
	/// </summary>
	public enum TransferPreference
	{
		AllowCellularAndBattery,
		AllowBattery,
		AllowCellular,
		None,
		// Waits for a network only, neither Wi-Fi nor power: the video app checks Wi-Fi itself before uploading.
		WaitForNetwork = AllowCellularAndBattery
	}
}
