namespace velneNex.Umbrella.Utilities.LockScreen
{
	/// <summary>
	/// An interface to help build the configuration
	/// </summary>
	public interface ILockScreenServiceConfigurationBuilder
	{
		/// <summary>
		/// Registers the extension.
		/// </summary>
		/// <param name="extension">The extension.</param>
		void RegisterExtension( IServiceExtension<ILockScreenService> extension );

		/// <summary>
        /// Finishes the building process and returns the configuration to be used.
		/// </summary>
        /// <returns>The configuration</returns>
		LockScreenServiceConfiguration Build();
	}
}
