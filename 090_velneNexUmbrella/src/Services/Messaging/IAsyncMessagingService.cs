/*
 * Shows a messaging view model asynchronously and streams show and close events, optionally
 * filtered by a view model predicate.
 */
using System;
using System.Reactive;

namespace velneNex.Umbrella.Services.Messaging
{
	public interface IAsyncMessagingService
	{
		IAsyncValue<MessagingResult> ShowAsync<TViewModel>(TViewModel viewModel) where TViewModel : IMessagingViewModel;
		IObservable<Unit> ObserveShown(Func<IMessagingViewModel, bool> predicate = null);
		IObservable<Unit> ObserveClosed(Func<IMessagingViewModel, bool> predicate = null);
	}

}
