namespace Nokia.FTD.ViewModels
{
	/// <summary>
	/// ToString returns Name, so a list bound to these modes shows the display name.
	/// </summary>
	class NetworkMode
	{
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
