using System;
using System.Windows;
using System.Windows.Interactivity;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Views.Behaviors
{
	///<remarks>
	/// Warning!
	/// 
	/// As Detach is often not called, this cause a memory leak!
	/// Use AutoDisposableLoadBehaviorBase which will auto attach / detach on load / unload.
	///</remarks>
#pragma warning disable 618
	[Obsolete("As Detach is often not called, this cause a memory leak! Use AutoDisposableLoadBehaviorBase which will auto attach / detach on load / unload.")]
	public abstract class AutoDisposableBehaviorBase<T> : Behavior<T> where T : DependencyObject
	{
		IDisposable subscription;

		/// <summary>
		/// Subclasses create their subscriptions here, once per attach; whatever it returns is
		/// disposed when the behavior detaches.
		/// </summary>
		protected abstract IDisposable Attach();

		protected override void OnAttached()
		{
			base.OnAttached();

			subscription = Attach();
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();

			subscription
				.Maybe(s => s.Dispose());
		}
	}
#pragma warning restore 618
}
