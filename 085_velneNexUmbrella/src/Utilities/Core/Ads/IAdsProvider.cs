/*
 * Declares an asynchronous source that produces one ad definition.
 */
using System.Reactive;
using System.Windows;
using velneNex.Umbrella.Utilities.Core.Ads.Entity;


namespace velneNex.Umbrella.Utilities.Core.Ads
{
	public interface IAdsProvider
	{
		IAsyncValue<AdDefinition> GetAd();
	}
}
