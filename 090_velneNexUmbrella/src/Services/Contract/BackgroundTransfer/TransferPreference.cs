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
		None
	}
}
