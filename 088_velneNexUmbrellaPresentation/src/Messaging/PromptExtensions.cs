/*
 * Shows a PromptViewModel through the asynchronous messaging service and turns the dialog outcome
 * into the entered text.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Security;

using velneNex.Umbrella.Presentation.Messaging.Prompt;
using velneNex.Umbrella.Services.Messaging;
using Microsoft.Practices.ServiceLocation;

namespace velneNex.Umbrella.Presentation.Messaging
{
	public static class PromptExtensions
	{
		public static IAsyncValue<string> Prompt(this IAsyncMessagingService service, IServiceLocator serviceLocator, string caption, string text, IScheduler scheduler, PromptViewModel.PromptType type = PromptViewModel.PromptType.Default, string defaultValue = null)
		{
			var vm = new PromptViewModel(defaultValue)
			{
				ServiceLocator = serviceLocator,
				Caption = caption,
				Text = text,
				Type = type
			};
			
			return ((IObservable<MessagingResult>)service.ShowAsync(vm))
				.SelectMany(result => result != MessagingResult.Yes ? Observable.Empty<string>(scheduler) : vm.Value.Value)
				.AsAsyncValue();
		}
	}
}
