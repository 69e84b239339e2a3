/*
 * Declares a query that yields observable UI views for an ad container.
 */
using System;
using System.Windows;

namespace velneNex.Umbrella.Utilities.Core.Ads
{
	public interface IAdsServiceInfo
	{
		IObservable<DependencyObject> GetViews( AdContainerInfo container );
	}
}
