using System;
using System.Reactive.Subjects;
using velneNex.Umbrella.Client.Commands;
using velneNex.Umbrella.Concurrency;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Presentation.Light
{
	public static class CommandProvider2Extension
	{
		private const string CommandProviderKey = "ViewModel.CommandProvider";
		private static readonly Subject<CommandProvider2> _createdProviders = new Subject<CommandProvider2>();

		/// <summary>
		/// Each command provider as it is made for a view model.
		/// </summary>
		public static IObservable<CommandProvider2> CreatedProviders { get { return _createdProviders; } }

		/// <summary>
		/// The view model's commands, by name: one provider per view model, on its schedulers,
		/// disposed with it.
		/// </summary>
		public static CommandProvider2 CommandProvider(this ViewModelBase viewModel)
		{
			return (CommandProvider2)viewModel.VolatileStore.FindOrCreate(CommandProviderKey, () =>
			{
				var provider = new CommandProvider2(viewModel.ServiceLocator.GetInstance<ISchedulers>()).DisposeWith(viewModel.Subscriptions);
				_createdProviders.OnNext(provider);
				return provider;
			});
		}
	}
}
