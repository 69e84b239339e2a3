using System;
using System.Reactive.Disposables;

namespace velneNex.Umbrella.Presentation.Light
{
	/// <summary>
	/// What an extended view model offers its extensions: its view changes and its subscriptions.
	/// </summary>
	public sealed class ViewModelExtensionPoint : IExtensionPoint<ViewModelBase>
	{
		public ViewModelExtensionPoint(ViewModelBase viewModel)
		{
			ExtendedValue = viewModel;
		}

		public ViewModelBase ExtendedValue { get; private set; }

		Type IExtensionPoint.ExtendedType { get { return typeof(ViewModelBase); } }

		object IExtensionPoint.ExtendedValue { get { return ExtendedValue; } }

		public CompositeDisposable Subscriptions
		{
			get { return ExtendedValue.Subscriptions; }
		}

		/// <summary>
		/// Runs the action with the view once it is set.
		/// </summary>
		public IDisposable ViewChanged(Action<IView> onChanged)
		{
			return ((IViewModelExtensionSource)ExtendedValue).ObserveView().Subscribe(onChanged);
		}
	}
}
