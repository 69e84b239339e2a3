namespace velneNex.Umbrella.Utilities.LockScreen
{
	/// <summary>
	/// Service Extensions
	/// </summary>
	/// <typeparam name="TService">The type of the service.</typeparam>
	public interface IServiceExtension<TService>
	{
		/// <summary>
		/// Applies to.
		/// </summary>
		/// <param name="service">The service.</param>
		void ApplyTo( TService service );
	}
}
