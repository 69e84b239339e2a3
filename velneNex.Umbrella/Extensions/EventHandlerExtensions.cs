using System;

namespace velneNex.Umbrella.Extensions
{
	public static class EventHandlerExtensions
	{
		/// <summary>
		/// Raises the event when it has handlers.
		/// </summary>
		public static void Raise(this EventHandler handler, object sender, EventArgs args = null)
		{
			if (handler != null)
			{
				handler(sender, args ?? EventArgs.Empty);
			}
		}

		public static void Raise<TEventArgs>(this EventHandler<TEventArgs> handler, object sender, TEventArgs args) where TEventArgs : EventArgs
		{
			if (handler != null)
			{
				handler(sender, args);
			}
		}
	}
}
