using System;
using System.Reactive;

namespace velneNex.Umbrella.Utilities.LockScreen
{
	/// <summary>
	/// Service to Set/Get the Lock Screen 
	/// </summary>
	public interface ILockScreenService
	{
		/// <summary>
		/// Gets whether or the lock screen is the provider
		/// </summary>
		IAsyncValue<bool> GetApplicationIsLockScreenProvider();
      
      /// <summary>
      /// Registers the specified application as a lock screen provider. Only one provider may be
      /// registered at any given point in time,
      /// and the first one to request to be the provider for a given application wins.
      /// </summary>
      /// <returns> An IAsyncValue with the result of setting this application as lockscreen provider</returns>
      IAsyncValue<bool> SetApplicationAsLockScreenProvider();

      /// <summary>
      /// Sets the specified application local image as lockscreen provider (application needs to be the provider first)
      /// </summary>
      /// <param name="imageUriProvider">An asynchronous provider for the lockscreen image source</param>
      /// <returns>An IAsyncValue of whether or not the setting of this lockscreen image succeded</returns>
      IAsyncValue<bool> SetLockScreenImage( Func<IAsyncValue<Uri>> imageUriProvider );

		/// <summary>
      /// Updates the specified lockscreen image 
		/// </summary>
      /// <param name="imageUriProvider">An asynchronous provider for the lockscreen image source</param>
      /// <returns>An IAsyncValue of whether or not the setting of this lockscreen image succeded</returns>
		IAsyncValue<Unit> UpdateLockScreenImage( Func<IAsyncValue<Uri>> imageUriProvider );

		/// <summary>
		/// Gets the current lock screen image URI.
		/// </summary>
		IAsyncValue<Uri> GetCurrentLockscreenImageUri();

        /// <summary>
        /// Configures the specified configuration.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
		void Configure( LockScreenServiceConfiguration configuration );
	}
}
