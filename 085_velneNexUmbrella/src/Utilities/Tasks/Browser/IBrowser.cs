using System;

namespace velneNex.Umbrella.Utilities.Tasks.Browser
{
	/// <summary>
	/// Service allowing the browsing to be done
	/// </summary>
	public interface IBrowser
	{
		/// <summary>
		/// Navigates to the specified url.
		/// </summary>
		/// <param name="url">The URL.</param>
		[Obsolete( @"Should use the NavigateToAsync method instead" )]
		void NavigateTo( Uri url );

        /// <summary>
        /// Navigates the browser to the specified URL.
        /// </summary>
        /// <param name="url">URL that will be navigated to.</param>
        /// <returns>True if the browser was activated successfully, otherwise false.</returns>
        IAsyncValue<bool> NavigateToAsync( Uri url );
	}
}
