using System;

namespace velneNex.Umbrella
{
	/// <summary>
	/// Runs the action when disposed, once.
	/// </summary>
	public class DisposableAction : IDisposable
	{
		private Action _action;

		public DisposableAction(Action action)
		{
			_action = action;
		}

		public void Dispose()
		{
			var action = System.Threading.Interlocked.Exchange(ref _action, null);
			if (action != null)
			{
				action();
			}
		}
	}
}
