namespace Nokia.FTD.ViewModels
{
	/// <summary>
	/// ToString returns Name, so a list bound to these modes shows the display name.
	/// </summary>
	class NetworkMode
	{
		/// <summary>
		/// The network modes as masks of the radios' bits, as the band pickers combine them.
		/// </summary>
		public enum NetworkModeMask : uint
		{
			MaskModeGsm = 2,
			MaskModeWcdma = 4,
			MaskModeGsmWcdma = 6,
			MaskModeLte = 8,
			MaskModeGsmLte = 10,
			MaskModeWcdmaLte = 12
		}

		public FtdNetworkMode Mode { get; private set; }
		public string Name { get; private set; }

		public NetworkMode(FtdNetworkMode mode, string name)
		{
			Mode = mode;
			Name = name;
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
